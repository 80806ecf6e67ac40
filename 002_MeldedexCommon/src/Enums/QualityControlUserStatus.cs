/*
 * QC user qualification states; ConditionallyQualified is the default value.
 */
namespace Meldedex.Common.Enums
{
    public enum QualityControlUserStatus
    {
        ConditionallyQualified,
        Qualified,
        Disqualified
    }
}
