/*
 * QC states; Disabled is listed first, so it is the default value.
 */
namespace Meldedex.Common.Enums
{
    public enum QCStatus
    {
        Disabled,
        Valid,
        Expired,
        Failed
    }
}
