/*
 * Parses a device-status payload of id–length–value items into one status code byte, running the
 * base-class validation helpers first; the item id and size limits are public constants beside the
 * parser.
 */
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class DeviceStatusInfo : DeviceCharacteristicsBase
{
    public byte StatusCode { get; private set; }

    public const int STATUS_BATTERY_NOT_CHARGING = 74; // ASCII value for 'J'
    public const int STATUS_BATTERY_CHARGING = 75; // ASCII value for 'K'

    private DeviceStatusInfo()
    {
    }

    public override string ToString()
    {
        return $"Device Status: {StatusCode}";
    }
    
    public const int COMM_STATUS_CODE_ID = 0x10;
    public const int COMM_STATUS_CODE_SIZE = 1;
    
    public const int COMM_STATUS_MAX_ITEMS = 4;
    public const int COMM_STATUS_PAYLOAD_SIZE = 4;

    public static DeviceStatusInfo Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_STATUS_MAX_ITEMS, COMM_STATUS_PAYLOAD_SIZE);
        LoggerService.LogDebug("Decoding DeviceStatusInfo data.");

        var idx = 1;
        var deviceStatusInfo = new DeviceStatusInfo();

        // Byte 0 is skipped, and each item is an id byte, a length byte, then that many value
        // bytes, so {x, 0x10, 1, 75} yields StatusCode 75 and ends with idx at 4.
        while (idx < data.Length)
        {
            var id = data[idx++];
            var length = data[idx++];

            if (id == COMM_STATUS_CODE_ID)
            {
                ValidateItemSize(COMM_STATUS_CODE_SIZE, length, id);
                deviceStatusInfo.StatusCode = data[idx];
                LoggerService.LogInfo($"Status Code decoded: {deviceStatusInfo.StatusCode}");
            }

            // Advancing by length for every id skips unknown items, and a repeated status id
            // overwrites the earlier code.
            idx += length;
        }

        LoggerService.LogDebug("DeviceStatusInfo decoded successfully.");
        return deviceStatusInfo;
    }
}
