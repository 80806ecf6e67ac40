/*
 * Extracts a one-byte error code from an id–length–value payload after base-class validation,
 * skipping byte 0 and every other item.
 */
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class ErrorInfo : DeviceCharacteristicsBase
{
    public byte ErrorCode { get; private set; }

    public override string ToString()
    {
        // Hex formatting prints code 0x2A as "Error Code = 2a".
        return $"Error Code = {ErrorCode:x}";
    }

    public const int COMM_ERROR_CODE_ID = 0x90;
    public const int COMM_ERROR_CODE_SIZE = 1;

    public const int COMM_ERROR_MAX_ITEMS = 4;
    public const int COMM_ERROR_PAYLOAD_SIZE = 4;

    private ErrorInfo()
    {
    }

    public static ErrorInfo Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_ERROR_MAX_ITEMS, COMM_ERROR_PAYLOAD_SIZE);
        LoggerService.LogDebug("Decoding ErrorStatusInfo data.");

        var idx = 1;
        var errorInfo = new ErrorInfo();

        while (idx < data.Length)
        {
            var id = data[idx++];
            var length = data[idx++];

            // A mismatched length is not reported: such an item is passed over like any other, and
            // ErrorCode keeps its default of 0.
            if (id == COMM_ERROR_CODE_ID && length == COMM_ERROR_CODE_SIZE)
            {
                errorInfo.ErrorCode = data[idx];
                LoggerService.LogInfo($"Error code decoded: {errorInfo.ErrorCode:x}");
            }

            idx += length;
        }

        LoggerService.LogDebug("ErrorStatusInfo decoded successfully.");
        return errorInfo;
    }
}
