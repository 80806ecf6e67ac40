namespace Meldedex.Device.DeviceCharacteristics;

/// <summary>
/// Checks shared by the characteristic decoders. A payload is a header byte followed by items of
/// [id][length][value bytes].
/// </summary>
public abstract class DeviceCharacteristicsBase
{
    /// <summary>
    /// Throws for null or empty data, or a length beyond the header, an id and a length byte per
    /// item and the payload; with exact, for any length other than that.
    /// </summary>
    protected static void ValidateDataBeforeDecode(byte[] data, int maxItems, int payloadSize, bool exact = false)
    {
        if (data == null || data.Length == 0)
        {
            throw new ArgumentException("No data to decode.", nameof(data));
        }

        var expectedLength = 1 + 2 * maxItems + payloadSize;
        if (exact ? data.Length != expectedLength : data.Length > expectedLength)
        {
            throw new ArgumentException($"Data length {data.Length} does not match the expected length {expectedLength}.", nameof(data));
        }
    }

    protected static void ValidateItemSize(int expectedSize, int length, int id)
    {
        if (expectedSize != length)
        {
            throw new ArgumentException($"Item 0x{id:x2} has length {length}, expected {expectedSize}.");
        }
    }
}
