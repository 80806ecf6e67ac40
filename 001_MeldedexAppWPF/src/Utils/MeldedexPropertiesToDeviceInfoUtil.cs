/*
 * Extension methods turn a possibly null MeldedexProperties into display strings and status view
 * models; a null instance yields empty strings or view models built from null values, so callers
 * can show a disconnected device without their own null checks.
 */
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common;

namespace Meldedex.App.WPF.Utils;

public static class MeldedexPropertiesToDeviceInfoUtil
{
    public static string GetFirmwareVersion(this MeldedexProperties properties)
    {
        if (properties == null)
        {
            return string.Empty;
        }
        // For example, major 2 and minor 7 give "2.7".
        return $"{properties.FirmwareVersionMajor}.{properties.FirmwareVersionMinor}";
    }

    public static string GetSerialNumber(this MeldedexProperties properties)
    {
        if (properties == null)
        {
            return string.Empty;
        }
        return properties.SerialNumber ?? "";
    }

    public static DeviceViewModel GetDeviceViewModel(this MeldedexProperties properties)
    {
        // With null properties the ?. operators pass null for both values, so the view model
        // receives no data rather than zeros.
        return new DeviceViewModel(properties?.DeviceDaysUntilExpiration, properties?.CreditsRemaining);
    }

    /// <summary>
    /// NOSensorStatusValid is passed through unchanged and is true when the caller omits it.
    /// </summary>
    public static SensorViewModel GetSensorViewModel(this MeldedexProperties properties, bool NOSensorStatusValid = true)
    {
        return new SensorViewModel(properties?.SensorDaysUntilExpiration, NOSensorStatusValid);
    }

    public static QualityControlViewModel GetQualityControlViewModel(this MeldedexProperties properties)
    {
        return new QualityControlViewModel(properties?.QCStatus);
    }

    public static BluetoothViewModel GetBluetoothViewModel(this MeldedexProperties properties)
    {
        // Bluetooth state is inferred only from whether properties exist: present means true,
        // absent means unknown.
        if (properties != null)
        {
            return new BluetoothViewModel(true);
        }

        // The cast gives the null literal the type bool?.
        return new BluetoothViewModel((bool?)null);
    }

    public static PressureViewModel GetPressureViewModel(this MeldedexProperties properties)
    {
        return new PressureViewModel(properties?.Pressure);
    }

    public static TemperatureViewModel GetTemperatureViewModel(this MeldedexProperties properties)
    {
        return new TemperatureViewModel(properties?.Temperature);
    }

    public static HumidityViewModel GetHumidityViewModel(this MeldedexProperties properties)
    {
        return new HumidityViewModel(properties?.Humidity);
    }

    public static BatteryViewModel GetBatteryViewModel(this MeldedexProperties properties)
    {
        return new BatteryViewModel(properties?.BatteryLevel, properties?.IsCharging);
    }

    public static CreditsViewModel GetCreditsViewModel(this MeldedexProperties properties)
    {
        // Credits pair the remaining credits with the licence expiry days, a different expiry from
        // the device and sensor ones used above.
        return new CreditsViewModel(properties?.CreditsRemaining, properties?.LicenseDaysUntilExpiration);
    }
}
