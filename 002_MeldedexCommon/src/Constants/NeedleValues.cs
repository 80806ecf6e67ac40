/*
 * Fixed needle angle constants, each a multiple of 22.5, rising from 22.5 to 337.5 with a gap
 * between 135 and 225.
 */
namespace Meldedex.Common.Constants
{
    public static class NeedleValues
    {
        public const float White1Angle = 22.5f;
        public const float Red1BottomAngle = 67.5f;
        public const float Red1TopAngle = 90;
        public const float Yellow1BottomAngle = 112.5f;
        public const float Yellow1TopAngle = 135;
        public const float Yellow2BottomAngle = 225;
        public const float Red2BottomAngle = 247.5f;
        public const float Red2TopAngle = 270;
        public const float White2Angle = 337.5f;
    }
}
