/*
 * One quality-control test, linked by id to a user and a device, with its type, time, score, pass
 * or fail result and link type.
 */
using Meldedex.Common.Enums;
using Meldedex.Device.Enums;

namespace Meldedex.Common.Domain;

public class QCUserTest
{
    public int Id { get; set; }

    public int UserId { get; set; }

    public int DeviceId { get; set; }

    public QualityControlTestType TestType { get; set; }

    public DateTime TestDateTime { get; set; }

    public int Score { get; set; }

    public TestResult Result { get; set; }

    public DeviceType DeviceType { get; set; }
}
