using Meldedex.Common.Enums;

namespace Meldedex.App.WPF.Models;

/// <summary>
/// A QC user as the screens show it: the stored user, its device's serial number and its tests.
/// </summary>
public class QualityControlUser
{
    public int UserId { get; set; }
    public string DeviceSerialNumber { get; set; }
    public string QualityControlUserName { get; set; }
    public QualityControlUserStatus? LastUserStatus { get; set; }
    public DateTime LastTestDateTime { get; set; }
    public List<QualityControlUserTest> QualityControlUserTests { get; set; }
}
