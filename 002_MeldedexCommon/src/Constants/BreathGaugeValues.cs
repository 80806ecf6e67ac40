namespace Meldedex.Common.Constants;

/// <summary>
/// Gauge band edges in breath-flow units, read from bottom to top.
/// </summary>
public static class BreathGaugeValues
{
    // Very Low Band - 0 to 1
    public const float LowWhiteBottom = 0;
    public const float LowWhiteTop = 1;
    
    // Low Band - 2.3 to 2.4
    public const float LowRedBottom = 2.3f;
    public const float LowRedTop = 2.4f;
        
    // Normal Band - 2.8 to 3.2
    public const float GreenBottom = 2.8f;
    /// <summary>
    /// The star band, 2.9 to 3.1, sits inside the green band, with 3 as the ideal value.
    /// </summary>
    public const float StarBottom = 2.9f;
    public const float StarPerfect = 3;
    public const float StarTop = 3.1f;
    public const float GreenTop = 3.2f;
        
    // High Band - 3.6 to 3.7
    public const float HighYellowBottom = 3.6f;
    public const float HighYellowTop = 3.7f;
        
    // High Red Band - up to 5
    public const float HighRedTop = 5;

    // Very High Band - up to 6
    public const float White2Top = 6;
}
