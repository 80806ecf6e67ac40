/*
 * Negative or positive QC test; Negative is the default value.
 */
namespace Meldedex.Common.Enums
{
    public enum QualityControlTestType
    {
        Negative,
        Positive
    }
}
