/*
 * The unit and sound setters write straight to Settings.Default and save immediately, so there is
 * no separate save step; Language goes through LangMgr instead. Quality control is the device's
 * state rather than a stored setting. IsQualityControlEnabled reads it from the connected device's
 * properties, and the toggle command asks the QC service to change it. Change notifications then
 * make the view re-read the flag, both after the command and on each device update.
 */
using Meldedex.App.WPF.Properties;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Utils;
using Meldedex.Common.Helpers;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// Edits the settings the rest of the program reads: the language, the units, the in-band sound,
/// and quality control on the connected device.
/// </summary>
public partial class SettingsViewModel : ViewModelBase
{
    private readonly INavigationService _navigationService;
    private readonly IMeldedexSdk _meldedexSdk;
    private readonly IErrorPopUpService _errorPopUpService;
    /// <summary>
    /// This service carries out the QC switch; the SDK is only read here to see whether a device is
    /// connected and what it reports.
    /// </summary>
    private readonly IQualityControl _qualityControlService;

    public SettingsViewModel(INavigationService navigationService, IMeldedexSdk meldedexSdk, IErrorPopUpService errorPopUpService, IQualityControl qualityControlService)
    {
        _navigationService = navigationService;
        _meldedexSdk = meldedexSdk;
        _errorPopUpService = errorPopUpService;
        _qualityControlService = qualityControlService;
        // The device's answer to a quality control switch arrives as an update after the command.
        _meldedexSdk.CurrentMeldedexUpdated += (_, _) => OnPropertyChanged(nameof(IsQualityControlEnabled));
    }

    public List<string> Languages { get; } = new()
    {
        SettingsUtil.LANGUAGE_US_ENGLISH_CODE,
        SettingsUtil.LANGUAGE_UK_ENGLISH_CODE,
        SettingsUtil.LANGUAGE_GERMAN_CODE,
        SettingsUtil.LANGUAGE_FRENCH_CODE,
        SettingsUtil.LANGUAGE_ITALIAN_CODE,
        SettingsUtil.LANGUAGE_SPANISH_CODE,
        SettingsUtil.LANGUAGE_DUTCH_CODE,
        SettingsUtil.LANGUAGE_POLISH_CODE
    };

    /// <summary>
    /// These codes are the values that TemperatureUnit and PressureUnit store in Settings.
    /// </summary>
    public List<string> TemperatureUnits { get; } = new() { SettingsUtil.TEMPERATURE_CODE_CELSIUS, SettingsUtil.TEMPERATURE_CODE_FAHRENHEIT };

    public List<string> PressureUnits { get; } = new() { SettingsUtil.PRESSURE_CODE_SI, SettingsUtil.PRESSURE_CODE_SIH, SettingsUtil.PRESSURE_CODE_METRIC };

    /// <summary>
    /// A language without resources falls back to en-US inside LangMgr.
    /// </summary>
    public string Language
    {
        get => LangMgr.CurrentCultureName;
        set
        {
            // The language is changed before notifying, so the view re-reads CurrentCultureName,
            // which can differ from the value that was set.
            LangMgr.ChangeLanguage(value);
            OnPropertyChanged();
        }
    }

    public string TemperatureUnit
    {
        get => Settings.Default.TemperatureUnit;
        set
        {
            Settings.Default.TemperatureUnit = value;
            // Saved on every change, so the choice is kept even if the app closes right
            // afterwards.
            Settings.Default.Save();
            OnPropertyChanged();
        }
    }

    public string PressureUnit
    {
        get => Settings.Default.PressureUnit;
        set
        {
            Settings.Default.PressureUnit = value;
            Settings.Default.Save();
            OnPropertyChanged();
        }
    }

    public bool PlayGreenSound
    {
        get => Settings.Default.PlayGreenSound;
        set
        {
            Settings.Default.PlayGreenSound = value;
            Settings.Default.Save();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// False when no device is connected or it does not report the flag, so the switch then shows
    /// off.
    /// </summary>
    public bool IsQualityControlEnabled => _meldedexSdk.Meldedex?.Properties.IsQCEnabled ?? false;

    [RelayCommand]
    private async Task ToggleQualityControl(bool enable)
    {
        // With no device there is nothing to switch, so the service is not called.
        if (_meldedexSdk.Meldedex is null)
        {
            _errorPopUpService.ShowError(I18N.LocalString("DeviceNotConnected"));
        }
        else if (!await _qualityControlService.ToggleQCStatus(enable))
        {
            LoggerService.LogError($"Settings - Quality control could not be turned {(enable ? "on" : "off")}.");
            _errorPopUpService.ShowError(I18N.LocalString("ErrorContactSupport"));
        }
        // Raised on every path, so a switch the user flipped goes back to the device's reported
        // state, for example off when no device is connected or the toggle failed.
        OnPropertyChanged(nameof(IsQualityControlEnabled));
    }

    [RelayCommand]
    private void Exit()
    {
        _navigationService.GoTo(ViewPageTypes.DashboardPage);
    }
}
