/*
 * Gives a test type's localised name, looked up under the key TestType_ followed by the enum
 * member name.
 */
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Sdk;

public static class TestTypeExtensions
{
    public static string ToResourceString(this TestType testType)
    {
        return I18N.LocalString($"TestType_{testType}");
    }
}
