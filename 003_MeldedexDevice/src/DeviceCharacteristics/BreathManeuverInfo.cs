/*
 * Decodes a breath-maneuver payload into nullable status, flow, time-remaining and score fields.
 * Decode first checks the total length. It then walks the items after the header byte, reading
 * each id and length, checking the length of each known id, and reading the value in the machine's
 * byte order with BitConverter. An item missing from the payload leaves its field null.
 */
using Meldedex.Logging;

namespace Meldedex.Device.DeviceCharacteristics;

public class BreathManeuverInfo : DeviceCharacteristicsBase
{
    /// <summary>
    /// An ErrorCode value such as 0x03 (breath begins) or 0x07 (calculated).
    /// </summary>
    public byte? Status { get; private set; }
    public float? Flow { get; private set; }
    public byte? TimeRemaining { get; private set; }
    public short? Score { get; private set; }

    private BreathManeuverInfo()
    {
    }

    public override string ToString()
    {
        return $"BreathManeuver: Status: {Status:x} Flow: {Flow} Time: {TimeRemaining} Score: {Score}";
    }

    public const int COMM_BREATH_STATUS_ID = 0x30;
    public const int COMM_BREATH_STATUS_SIZE = 1;

    public const int COMM_BREATH_FLOW_ID = 0x31;
    public const int COMM_BREATH_FLOW_SIZE = 4;

    public const int COMM_BREATH_TIME_ID = 0x32;
    public const int COMM_BREATH_TIME_SIZE = 1;

    public const int COMM_BREATH_SCORE_ID = 0x33;
    public const int COMM_BREATH_SCORE_SIZE = 2;

    public const int COMM_BREATH_MAX_ITEMS = 4;
    /// <summary>
    /// 8 value bytes, so with the header and an id and length byte for each of 4 items, at most 1 +
    /// 8 + 8 = 17 bytes are accepted.
    /// </summary>
    public const int COMM_BREATH_PAYLOAD_SIZE = COMM_BREATH_STATUS_SIZE + COMM_BREATH_FLOW_SIZE + COMM_BREATH_TIME_SIZE + COMM_BREATH_SCORE_SIZE;

    public static BreathManeuverInfo Decode(byte[] data)
    {
        ValidateDataBeforeDecode(data, COMM_BREATH_MAX_ITEMS, COMM_BREATH_PAYLOAD_SIZE);
        LoggerService.LogDebug("Decoding BreathManeuverInfo data.");

        var breathInfo = new BreathManeuverInfo();
        // Starts at 1 to skip the header byte, which is never read.
        var index = 1;

        // A known item cut off at the end throws when its bytes are read past the array; a
        // header-only payload leaves every field null.
        while (index < data.Length)
        {
            var id = data[index++];
            var length = data[index++];

            // A repeated id overwrites the earlier value.
            switch (id)
            {
                case COMM_BREATH_STATUS_ID:
                    ValidateItemSize(COMM_BREATH_STATUS_SIZE, length, id);
                    breathInfo.Status = data[index];
                    break;
                case COMM_BREATH_FLOW_ID:
                    ValidateItemSize(COMM_BREATH_FLOW_SIZE, length, id);
                    breathInfo.Flow = BitConverter.ToSingle(data, index);
                    break;
                case COMM_BREATH_TIME_ID:
                    ValidateItemSize(COMM_BREATH_TIME_SIZE, length, id);
                    breathInfo.TimeRemaining = data[index];
                    break;
                case COMM_BREATH_SCORE_ID:
                    ValidateItemSize(COMM_BREATH_SCORE_SIZE, length, id);
                    breathInfo.Score = BitConverter.ToInt16(data, index);
                    break;
                default:
                    LoggerService.LogDebug($"Decoding unexpected BreathManeuver item type: {id}");
                    break;
            }

            // Advancing by the declared length, not the expected size, is what lets unknown items
            // be skipped.
            index += length;
        }

        LoggerService.LogDebug($"BreathManeuverInfo decoded: {breathInfo}");
        return breathInfo;
    }
}
