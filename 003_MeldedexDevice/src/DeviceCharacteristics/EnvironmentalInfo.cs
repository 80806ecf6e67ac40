/*
 * Turns an environmental payload into temperature, pressure, humidity and battery readings by
 * walking id–length–value items after byte 0 and reading each known item as a 4-byte float.
 * Temperature and battery stay null when their item is absent, which ToString shows as N/A, while
 * pressure and humidity default to 0.
 */
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class EnvironmentalInfo : DeviceCharacteristicsBase
{
    public float? Temperature { get; private set; }
    public float Pressure { get; private set; }
    public float Humidity { get; private set; }
    public float? BatteryLevel { get; private set; }

    private EnvironmentalInfo()
    {
    }

    public override string ToString()
    {
        return
            $"EnvInfo: TEMP: {Temperature?.ToString() ?? "N/A":+3}°C P: {Pressure:N2} kPa H: {Humidity:N2}% Battery: {BatteryLevel?.ToString() ?? "N/A"}%";
    }

    public const int COMM_AMBIENT_TEMPERATURE_ID = 0x20;
    public const int COMM_AMBIENT_TEMPERATURE_SIZE = 4;

    public const int COMM_AMBIENT_PRESSURE_ID = 0x21;
    public const int COMM_AMBIENT_PRESSURE_SIZE = 4;

    public const int COMM_AMBIENT_HUMIDITY_ID = 0x22;
    public const int COMM_AMBIENT_HUMIDITY_SIZE = 4;

    public const int COMM_BATTERY_LEVEL_ID = 0x23;
    public const int COMM_BATTERY_LEVEL_SIZE = 4;

    public const int COMM_ENVIRONMENTAL_ITEMS = 4;
    public const int COMM_ENVIRONMENTAL_PAYLOAD_SIZE = 16;
    
    public static EnvironmentalInfo Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_ENVIRONMENTAL_ITEMS, COMM_ENVIRONMENTAL_PAYLOAD_SIZE, true);
        
        LoggerService.LogDebug("Decoding EnvironmentalInfo data.");

        var envInfo = new EnvironmentalInfo();
        var index = 1;

        while (index < data.Length)
        {
            var id = data[index++];
            var length = data[index++];

            try
            {
                switch (id)
                {
                    case COMM_AMBIENT_TEMPERATURE_ID:
                        ValidateItemSize(COMM_AMBIENT_TEMPERATURE_SIZE, length, id);
                        // BitConverter reads the float in the machine's byte order, starting at
                        // the first value byte of the item.
                        envInfo.Temperature = BitConverter.ToSingle(data, index);
                        LoggerService.LogDebug($"Ambient Temperature processed: {envInfo.Temperature}");
                        break;
                    case COMM_AMBIENT_PRESSURE_ID:
                        ValidateItemSize(COMM_AMBIENT_PRESSURE_SIZE, length, id);
                        // The raw float is divided by 1000, so 101325.0 becomes 101.325, the
                        // figure ToString labels kPa.
                        envInfo.Pressure = BitConverter.ToSingle(data, index) / 1000.0f;
                        break;
                    case COMM_AMBIENT_HUMIDITY_ID:
                        ValidateItemSize(COMM_AMBIENT_HUMIDITY_SIZE, length, id);
                        envInfo.Humidity = BitConverter.ToSingle(data, index);
                        break;
                    case COMM_BATTERY_LEVEL_ID:
                        ValidateItemSize(COMM_BATTERY_LEVEL_SIZE, length, id);
                        envInfo.BatteryLevel = BitConverter.ToSingle(data, index);
                        // Out-of-range readings are clamped, so 104.5 becomes 100 and -2 becomes
                        // 0.
                        if (envInfo.BatteryLevel < 0) envInfo.BatteryLevel = 0;
                        if (envInfo.BatteryLevel > 100) envInfo.BatteryLevel = 100;

                        break;
                    default:
                        // Unknown ids are only logged here, and the index advance below steps over
                        // them so the rest of the payload is still decoded.
                        LoggerService.LogDebug($"Decoding unexpected EnvironmentalInformation item type: {id}");
                        break;
                }
            }
            catch (ArgumentException ex)
            {
                LoggerService.LogError("Error processing EnvironmentalInfo data: " + ex.Message);
                // The bare throw passes the logged ArgumentException up with its original stack
                // trace intact.
                throw;
            }

            // Every item, known or not, advances by its declared length, so a later duplicate id
            // overwrites the earlier value.
            index += length;
        }

        LoggerService.LogInfo("EnvironmentalInfo decoded successfully.");
        return envInfo;
    }
}
