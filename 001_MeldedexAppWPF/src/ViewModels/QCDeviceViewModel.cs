/*
 * Bindable row for one quality-control device, holding its id, serial number and QC status. Each
 * setter goes through SetProperty, so bound views refresh when a value changes.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Meldedex.Common.Enums;
using QCUser = Meldedex.Common.Domain.QCUser;

namespace Meldedex.App.WPF.ViewModels;

public class QCDeviceViewModel : ViewModelBase
{
    private string _deviceSerialNumber;
    private QCStatus _deviceCurrentStatus;
    private int _deviceId;

    public string DeviceSerialNumber
    {
        get { return _deviceSerialNumber; }
        set { SetProperty(ref _deviceSerialNumber, value); }
    }
    public QCStatus DeviceCurrentStatus
    {
        get { return _deviceCurrentStatus; }
        set { SetProperty(ref _deviceCurrentStatus, value); }
    }

    public int DeviceId 
    {
        get { return _deviceId; } 
        set { SetProperty(ref _deviceId, value); } 
    }
}
