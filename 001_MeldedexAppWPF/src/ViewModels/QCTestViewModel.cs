/*
 * Plain row for one quality-control test; it raises no change notifications, so values are set
 * once when the row is built.
 */
using System;
using Meldedex.Common.Enums;
using Meldedex.Device.Enums;

namespace Meldedex.App.WPF.ViewModels;

public class QCTestViewModel
{
    public int TestId {  get; set; }
    public string DeviceSerialNumber { get; set; }
    public string UserName { get; set; }
    public string TestType { get; set; }
    public DateTime TestDateTime {  get; set; }
    public int? Score { get; set; }
    public TestResult Result { get; set; }
    public DeviceType ConnectionType { get; set; }
}
