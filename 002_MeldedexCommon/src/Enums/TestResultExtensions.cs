/*
 * Gives localised labels for Pass and Fail only.
 */
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Enums
{
    public static class TestResultExtensions
    {
        public static string ToResourceString(this TestResult result)
        {
            switch (result)
            {
                case TestResult.Pass:
                    return I18N.LocalString("TestResult_Pass");
                case TestResult.Fail:
                    return I18N.LocalString("TestResult_Fail");
                // None has no label and, like an undefined value, throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }
    }
}
