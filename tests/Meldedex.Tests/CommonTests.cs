/*
 * Checks three shared helpers: how ErrorCodeService turns device codes into display codes and
 * English messages, how enum values map to display texts, and LangMgr's default language.
 */
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Common.Helpers;
using System.Globalization;

namespace Meldedex.Tests;

public class CommonTests
{
    /// <summary>
    /// 0x21 and 0xA3 give three characters after "E-". 0x0C, whose high hex digit is zero, gives
    /// only "E-C".
    /// </summary>
    [Theory]
    [InlineData(0x21, "E-201")]
    [InlineData(0xA3, "E-A03")]
    [InlineData(0x0C, "E-C")]
    public void ErrorCodeService_ShowsDisplayCode(int code, string display)
    {
        Assert.Equal(display, ErrorCodeService.GetErrorInfo(code).ErrorCode);
    }

    [Fact]
    public void ErrorCodeService_GivesEnglishMessages()
    {
        Assert.Equal("Exhalation lasted too long.", ErrorCodeService.GetErrorInfo(0x36).ErrorMessage);
        // A code with no message of its own falls back to "Unknown error" followed by the enum
        // member name.
        Assert.Equal("Unknown error Code02Ready.", ErrorCodeService.GetErrorInfo(0x02).ErrorMessage);
    }

    [Fact]
    public void ToResourceString_GivesTextsAndThrowsOutsideTheEnum()
    {
        Assert.Equal("Valid", QCStatus.Valid.ToResourceString());
        Assert.Equal("Fail", TestResult.Fail.ToResourceString());
        Assert.Equal("Conditionally qualified", QualityControlUserStatus.ConditionallyQualified.ToResourceString());
        Assert.Throws<ArgumentOutOfRangeException>(() => ((QCStatus)9).ToResourceString());
        Assert.Throws<ArgumentOutOfRangeException>(() => ((TestResult)9).ToResourceString());
        Assert.Throws<ArgumentOutOfRangeException>(() => ((QualityControlUserStatus)9).ToResourceString());
    }

    [Fact]
    public void LangMgr_TakesTheDefaultLanguageOnTheInvariantCulture()
    {
        // The current culture is saved here and restored in finally, so the invariant culture does
        // not leak into later tests.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Setting an empty name under the invariant culture makes LangMgr fall back to
            // "en-US".
            LangMgr.CurrentCultureName = string.Empty;
            Assert.Equal("en-US", LangMgr.CurrentCultureName);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
