/*
 * Decodes the credits payload into a 4-byte credit count and a 2-byte licence day count, using the
 * same header-skipping id and length walk as the other decoders. Each field stays null when its
 * item is missing, and a later item with the same id overwrites the earlier one.
 */
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class CreditsInfo : DeviceCharacteristicsBase
{
    /// <summary>
    /// -1 marks a time licence rather than a count.
    /// </summary>
    public int? Credits { get; private set; }
    public short? LicenseDaysUntilExpiration { get; private set; }

    private CreditsInfo()
    {
    }

    public override string ToString()
    {
        return $"Credits: {Credits} Licence days: {LicenseDaysUntilExpiration}";
    }

    public const int COMM_CREDITS_ID = 0x40;
    public const int COMM_CREDITS_SIZE = 4;

    public const int COMM_LICENSE_DAYS_ID = 0x41;
    public const int COMM_LICENSE_DAYS_SIZE = 2;

    public const int COMM_CREDITS_MAX_ITEMS = 2;
    /// <summary>
    /// 6 value bytes, so at most 1 + 2*2 + 6 = 11 bytes pass the length check.
    /// </summary>
    public const int COMM_CREDITS_PAYLOAD_SIZE = COMM_CREDITS_SIZE + COMM_LICENSE_DAYS_SIZE;

    public static CreditsInfo Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_CREDITS_MAX_ITEMS, COMM_CREDITS_PAYLOAD_SIZE);
        LoggerService.LogDebug("Decoding CreditsInfo data.");

        var creditsInfo = new CreditsInfo();
        var index = 1;

        while (index < data.Length)
        {
            var id = data[index++];
            var length = data[index++];

            switch (id)
            {
                case COMM_CREDITS_ID:
                    ValidateItemSize(COMM_CREDITS_SIZE, length, id);
                    // Read in the machine's byte order; a cut-off item makes BitConverter throw.
                    creditsInfo.Credits = BitConverter.ToInt32(data, index);
                    break;
                case COMM_LICENSE_DAYS_ID:
                    ValidateItemSize(COMM_LICENSE_DAYS_SIZE, length, id);
                    creditsInfo.LicenseDaysUntilExpiration = BitConverter.ToInt16(data, index);
                    break;
                default:
                    // An unknown id is only logged, and the index step below then skips its
                    // declared length.
                    LoggerService.LogDebug($"Decoding unexpected CreditsInfo item type: {id}");
                    break;
            }

            index += length;
        }

        LoggerService.LogInfo($"CreditsInfo decoded successfully: {creditsInfo}");
        return creditsInfo;
    }
}
