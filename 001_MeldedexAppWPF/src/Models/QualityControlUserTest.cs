/*
 * One QC test of a user as the screens show it; every field except Id and TestDateTime may be
 * null.
 */
using Meldedex.Common.Enums;
using Meldedex.Device.Enums;

namespace Meldedex.App.WPF.Models;

public class QualityControlUserTest
{
    public int Id { get; set; }
    public int? Score { get; set; }
    public TestResult? TestStatus { get; set; }
    public DateTime TestDateTime { get; set; }
    public QualityControlTestType? TestType { get; set; }
    public DeviceType? DeviceType { get; set; }
}
