/*
 * The two platforms the code distinguishes: Windows and Android.
 */
namespace Meldedex.Common.Enums
{
    public enum PlatformType
    {
        Windows,
        Android
    }
}
