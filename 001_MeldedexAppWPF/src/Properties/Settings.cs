/*
 * Typed properties over ApplicationSettingsBase. It stores each value under the property's name
 * and returns the DefaultSettingValue until a value has been set. Callers assign a property and
 * then call Save to keep it for the next run, as SettingsViewModel does after each change. Default
 * is a single synchronized instance, so every reader shares the same values.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Meldedex.App.WPF.Properties;

/// <summary>
/// The user's settings, kept between runs: the in-band sound, the units, and the column order of
/// each list (named as in GridColumnOrder).
/// </summary>
internal sealed class Settings : ApplicationSettingsBase
{
    /// <summary>
    /// XML of an empty string array, so each column-order setting starts as an empty
    /// StringCollection rather than null.
    /// </summary>
    private const string EmptyColumnOrder = "<ArrayOfString />";

    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool PlayGreenSound
    {
        // The indexer returns object, so the stored value must already be a bool or this cast
        // throws.
        get => (bool)this[nameof(PlayGreenSound)];
        set => this[nameof(PlayGreenSound)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("SI")]
    public string PressureUnit
    {
        // Holds a unit code string; the codes offered come from SettingsUtil through
        // SettingsViewModel.
        get => (string)this[nameof(PressureUnit)];
        set => this[nameof(PressureUnit)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("CELSIUS")]
    public string TemperatureUnit
    {
        get => (string)this[nameof(TemperatureUnit)];
        set => this[nameof(TemperatureUnit)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue(EmptyColumnOrder)]
    public StringCollection QualityControlUsersColumns
    {
        // Each list has its own key, so saving one list's column order leaves the others
        // unchanged.
        get => (StringCollection)this[nameof(QualityControlUsersColumns)];
        set => this[nameof(QualityControlUsersColumns)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue(EmptyColumnOrder)]
    public StringCollection QualityControlDevicesColumns
    {
        get => (StringCollection)this[nameof(QualityControlDevicesColumns)];
        set => this[nameof(QualityControlDevicesColumns)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue(EmptyColumnOrder)]
    public StringCollection QualityControlTestsColumns
    {
        get => (StringCollection)this[nameof(QualityControlTestsColumns)];
        set => this[nameof(QualityControlTestsColumns)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue(EmptyColumnOrder)]
    public StringCollection PastResultsColumns
    {
        get => (StringCollection)this[nameof(PastResultsColumns)];
        set => this[nameof(PastResultsColumns)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue(EmptyColumnOrder)]
    public StringCollection ErrorLogColumns
    {
        get => (StringCollection)this[nameof(ErrorLogColumns)];
        set => this[nameof(ErrorLogColumns)] = value;
    }
}
