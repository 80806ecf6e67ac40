/*
 * Sound choices; None is listed first and is the default value.
 */
namespace Meldedex.Common.Enums
{
    public enum SoundsEnum
    {
        None,
        Low,
        Mid,
        High,
        TestFailure,
        TestSuccess
    }
}
