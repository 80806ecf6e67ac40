/*
 * Maps each playable sound to a fixed bare name string; red_low, green_mid and green_high cover
 * the three tones.
 */
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Enums
{
    public static class SoundsEnumExtensions
    {
        public static string ToFileName(this SoundsEnum sounds)
        {
            switch (sounds)
            {
                case SoundsEnum.Low:
                    return "red_low";
                case SoundsEnum.High:
                    return "green_high";
                case SoundsEnum.Mid:
                    return "green_mid";
                case SoundsEnum.TestFailure:
                    return "test_failure";
                case SoundsEnum.TestSuccess:
                    return "test_success";
                // None has no file and shares the default branch, so asking for it throws
                // ArgumentOutOfRangeException just as an undefined value does; callers must check
                // for None first.
                case SoundsEnum.None:
                default:
                    throw new ArgumentOutOfRangeException(nameof(sounds), sounds, null);
            }
        }
    }
}
