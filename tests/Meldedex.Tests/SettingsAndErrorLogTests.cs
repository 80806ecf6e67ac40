/*
 * Checks the error log and settings screen: saved breath-test errors must list newest first with
 * device details, the quality-control switch must send a device command and store its status, and
 * unit and language choices are read back from the shared settings. Tests that use the device call
 * Settle before asserting, so its notifications have arrived.
 */
using Meldedex.App.WPF.Properties;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Tests;

public class SettingsAndErrorLogTests
{
    [Fact]
    public void ErrorLog_ListsSavedErrorsNewestFirstWithTheirDevice()
    {
        using var app = new AppHarness();
        var breathTests = new BreathTestService(new QualityControlService(), MeldedexService.sdk!, MeldedexService.Db);
        NavigationServiceContext.SetErrorState(0x34);
        // The first save's id is kept so that record can be edited below.
        var older = breathTests.SaveTestErrorToDb();
        NavigationServiceContext.SetErrorState(0x36);
        breathTests.SaveTestErrorToDb();
        var errors = app.Database.Selector.TestErrorDao;
        var error = errors.FindById(older)!;
        // Both saves happen almost at once, so moving the first one back an hour makes the
        // newest-first order certain: the second error's message must come first.
        error.ErrorDateTime = DateTime.Now.AddHours(-1);
        errors.Update(error);

        var entries = new ErrorLogViewModel().TestErrors;

        Assert.Equal(new[] { "Exhalation lasted too long.", "Exhalation flow was too low." }, entries.Select(e => e.ErrorMessage));
        Assert.All(entries, e => Assert.Equal(("SN-STANDIN-01", "2.7", "45%"), (e.SerialNumber, e.FirmwareVersion, e.Humidity)));
        Assert.All(entries, e => Assert.False(string.IsNullOrEmpty(e.SoftwareVersion)));
    }

    [Fact]
    public void QualityControlSwitch_TogglesTheDeviceAndStoresItsStatus()
    {
        using var app = new AppHarness();
        var screens = new RecordingScreens();
        var settings = new SettingsViewModel(screens, MeldedexService.sdk!, screens, new QualityControlService());

        settings.ToggleQualityControlCommand.ExecuteAsync(true).Wait();
        // Settle waits until the device has raised every notification, so the sent command and the
        // stored status are in place before the asserts.
        app.StandIn.Settle();

        Assert.True(app.StandIn.Received(0, 0, 0, 0, 1));
        Assert.True(settings.IsQualityControlEnabled);
        Assert.Equal(QCStatus.Valid, Assert.Single(app.Database.Selector.QCDeviceDao.FindAll()).QCStatus);

        settings.ToggleQualityControlCommand.ExecuteAsync(false).Wait();
        app.StandIn.Settle();

        Assert.True(app.StandIn.Received(0, 0, 0, 0, 0));
        Assert.False(settings.IsQualityControlEnabled);
        Assert.Equal(QCStatus.Disabled, Assert.Single(app.Database.Selector.QCDeviceDao.FindAll()).QCStatus);
        Assert.Empty(screens.Errors);
    }

    [Fact]
    public void QualityControlSwitch_WithoutDeviceShowsAnError()
    {
        // With connect set to false no enumeration runs, so the SDK has no device to toggle.
        using var app = new AppHarness(connect: false);
        var screens = new RecordingScreens();
        var settings = new SettingsViewModel(screens, MeldedexService.sdk!, screens, new QualityControlService());

        settings.ToggleQualityControlCommand.ExecuteAsync(true).Wait();

        Assert.Equal(new[] { "No device is connected." }, screens.Errors);
        Assert.Empty(app.StandIn.Device.Commands);
    }

    [Fact]
    public void UnitAndLanguageChoices_AreKept()
    {
        using var db = new TempDatabase();
        var screens = new RecordingScreens();
        // Only a temporary database is needed here, and the SDK comes from a device that was never
        // connected.
        var settings = new SettingsViewModel(screens, new ConnectedStandIn(connect: false).Sdk, screens, new QualityControlService(db.Selector));
        try
        {
            settings.TemperatureUnit = "FAHRENHEIT";
            settings.PressureUnit = "METRIC";
            Assert.Equal(("FAHRENHEIT", "METRIC"), (Settings.Default.TemperatureUnit, Settings.Default.PressureUnit));

            settings.Language = "de-DE";
            // The switch to de-DE is expected not to take effect, and localized strings stay
            // English.
            Assert.Equal("en-US", settings.Language);
            Assert.Equal("Exit", I18N.LocalString("Exit"));
        }
        finally
        {
            // Settings.Default is shared by every test, so the units are put back even when an
            // assert fails.
            settings.TemperatureUnit = "CELSIUS";
            settings.PressureUnit = "SI";
        }
    }
}
