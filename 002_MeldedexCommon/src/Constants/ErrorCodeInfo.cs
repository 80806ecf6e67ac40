/*
 * Holds a formatted error code string and its display message together.
 */
namespace Meldedex.Common.Constants
{
    public struct ErrorCodeInfo
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
