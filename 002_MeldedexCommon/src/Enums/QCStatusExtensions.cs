/*
 * Gives each QCStatus its localised label by passing a fixed QCStatus_ key to I18N.LocalString.
 */
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Enums
{
    public static class QCStatusExtensions
    {
        public static string ToResourceString(this QCStatus status)
        {
            switch (status)
            {
                case QCStatus.Disabled:
                    return I18N.LocalString("QCStatus_Disabled");

                case QCStatus.Valid:
                    return I18N.LocalString("QCStatus_Valid");

                case QCStatus.Expired:
                    return I18N.LocalString("QCStatus_Expired");

                case QCStatus.Failed:
                    return I18N.LocalString("QCStatus_Failed");

                default:
                    // A value cast from an integer outside the four members reaches this branch
                    // and throws ArgumentOutOfRangeException instead of returning text.
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
