/*
 * Maps each QC test type to a localised label through a fixed resource key. Any value other than
 * Negative or Positive, such as an integer cast to the enum, throws ArgumentOutOfRangeException.
 */
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Enums
{
    public static class QualityControlTestTypeExtensions
    {
        public static string ToResourceString(this QualityControlTestType testType)
        {
            switch (testType)
            {
                case QualityControlTestType.Negative:
                    return I18N.LocalString("QualityControlTestType_Negative");
                case QualityControlTestType.Positive:
                    return I18N.LocalString("QualityControlTestType_Positive");
                default:
                    throw new ArgumentOutOfRangeException(nameof(testType), testType, null);
            }
        }
    }
}
