/*
 * Gives each QC user status its localised label by passing a fixed resource key to
 * I18N.LocalString.
 */
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Enums
{
    public static class QualityControlUserStatusExtensions
    {
        public static string ToResourceString(this QualityControlUserStatus status)
        {
            switch (status)
            {
                case QualityControlUserStatus.ConditionallyQualified:
                    return I18N.LocalString("UserConditionallyQualified");
                case QualityControlUserStatus.Qualified:
                    return I18N.LocalString("UserQualified");
                case QualityControlUserStatus.Disqualified:
                    return I18N.LocalString("UserDisqualified");
                // Only an integer cast outside the three members reaches this branch; it throws
                // ArgumentOutOfRangeException rather than returning text.
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
