/*
 * Decodes the device-information payload into nullable fields for identity, firmware, expiry, QC
 * and test count. It uses the same walk as the other decoders: skip the header byte, then read an
 * id, a length and the value for each item, checking the size of fixed-size items. The serial
 * number is the exception; it is read as ASCII of whatever length the item declares. Fields the
 * device leaves out stay null, so null means not reported rather than zero or false.
 */
using System.Text;
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class DeviceInformation : DeviceCharacteristicsBase
{
    public string? SerialNumber { get; private set; }
    public byte? FirmwareVersionMajor { get; private set; }
    public byte? FirmwareVersionMinor { get; private set; }
    public short? DeviceDaysUntilExpiration { get; private set; }
    public short? SensorDaysUntilExpiration { get; private set; }
    public byte? QCStatus { get; private set; }
    public bool? IsQCEnabled { get; private set; }
    public byte? PcbaVersion { get; private set; }
    public short? QCHoursUntilExpiration { get; private set; }
    public short? TotalTestCount { get; private set; }

    private DeviceInformation()
    {
    }

    public override string ToString()
    {
        return $"DeviceInfo: SN: {SerialNumber} FW: {FirmwareVersionMajor}.{FirmwareVersionMinor} Device days: {DeviceDaysUntilExpiration} Sensor days: {SensorDaysUntilExpiration} QC: {QCStatus} enabled: {IsQCEnabled}";
    }

    public const int COMM_SERIAL_NUMBER_ID = 0x01;
    /// <summary>
    /// This is only a budget for the overall length check; Decode does not enforce it on the item,
    /// so a longer serial just uses more of the allowed total.
    /// </summary>
    public const int COMM_SERIAL_NUMBER_MAX_SIZE = 16;

    public const int COMM_FIRMWARE_VERSION_ID = 0x02;
    public const int COMM_FIRMWARE_VERSION_SIZE = 2;

    public const int COMM_DEVICE_DAYS_ID = 0x03;
    public const int COMM_SENSOR_DAYS_ID = 0x04;
    /// <summary>
    /// The 2-byte size is shared with QC hours and total test count, which are checked against it
    /// below.
    /// </summary>
    public const int COMM_DAYS_SIZE = 2;

    public const int COMM_QC_STATUS_ID = 0x05;
    public const int COMM_QC_ENABLED_ID = 0x06;
    public const int COMM_PCBA_VERSION_ID = 0x07;
    /// <summary>
    /// The 1-byte size is shared by QC status, QC enabled and PCBA version.
    /// </summary>
    public const int COMM_BYTE_SIZE = 1;

    public const int COMM_QC_HOURS_ID = 0x08;
    public const int COMM_TOTAL_TEST_COUNT_ID = 0x09;

    public const int COMM_DEVICE_INFO_MAX_ITEMS = 9;
    /// <summary>
    /// 16 + 2 + 4*2 + 3*1 = 29 value bytes, so with the header and 9 id and length pairs, at most 1
    /// + 18 + 29 = 48 bytes are accepted.
    /// </summary>
    public const int COMM_DEVICE_INFO_PAYLOAD_SIZE = COMM_SERIAL_NUMBER_MAX_SIZE + COMM_FIRMWARE_VERSION_SIZE + 4 * COMM_DAYS_SIZE + 3 * COMM_BYTE_SIZE;

    public static DeviceInformation Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_DEVICE_INFO_MAX_ITEMS, COMM_DEVICE_INFO_PAYLOAD_SIZE);
        LoggerService.LogDebug("Decoding DeviceInformation data.");

        var info = new DeviceInformation();
        // A payload of just the header byte skips the loop and returns an object with every field
        // null.
        var index = 1;

        while (index < data.Length)
        {
            var id = data[index++];
            var length = data[index++];

            switch (id)
            {
                case COMM_SERIAL_NUMBER_ID:
                    // With no size check here, a declared length that runs past the end of the
                    // data makes GetString throw.
                    info.SerialNumber = Encoding.ASCII.GetString(data, index, length);
                    break;
                case COMM_FIRMWARE_VERSION_ID:
                    ValidateItemSize(COMM_FIRMWARE_VERSION_SIZE, length, id);
                    // Major byte first, then minor; for example, bytes 2 and 5 print as 2.5 in
                    // ToString.
                    info.FirmwareVersionMajor = data[index];
                    info.FirmwareVersionMinor = data[index + 1];
                    break;
                case COMM_DEVICE_DAYS_ID:
                    ValidateItemSize(COMM_DAYS_SIZE, length, id);
                    info.DeviceDaysUntilExpiration = BitConverter.ToInt16(data, index);
                    break;
                case COMM_SENSOR_DAYS_ID:
                    ValidateItemSize(COMM_DAYS_SIZE, length, id);
                    info.SensorDaysUntilExpiration = BitConverter.ToInt16(data, index);
                    break;
                case COMM_QC_STATUS_ID:
                    ValidateItemSize(COMM_BYTE_SIZE, length, id);
                    // Kept as the raw byte; no mapping to a status enum happens here.
                    info.QCStatus = data[index];
                    break;
                case COMM_QC_ENABLED_ID:
                    ValidateItemSize(COMM_BYTE_SIZE, length, id);
                    // Any non-zero byte counts as enabled, so both 0x01 and 0xFF give true.
                    info.IsQCEnabled = data[index] != 0;
                    break;
                case COMM_PCBA_VERSION_ID:
                    ValidateItemSize(COMM_BYTE_SIZE, length, id);
                    info.PcbaVersion = data[index];
                    break;
                case COMM_QC_HOURS_ID:
                    ValidateItemSize(COMM_DAYS_SIZE, length, id);
                    info.QCHoursUntilExpiration = BitConverter.ToInt16(data, index);
                    break;
                case COMM_TOTAL_TEST_COUNT_ID:
                    ValidateItemSize(COMM_DAYS_SIZE, length, id);
                    info.TotalTestCount = BitConverter.ToInt16(data, index);
                    break;
                default:
                    LoggerService.LogDebug($"Decoding unexpected DeviceInformation item type: {id}");
                    break;
            }

            // Stepping by the declared length is what moves past a serial of any length and past
            // unknown ids.
            index += length;
        }

        LoggerService.LogInfo($"DeviceInformation decoded successfully: {info}");
        return info;
    }
}
