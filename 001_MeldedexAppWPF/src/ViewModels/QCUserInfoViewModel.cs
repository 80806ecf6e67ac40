/*
 * Row for one quality-control user together with that user's newest test. Only UserName raises
 * change notifications, which lets a rename appear at once; the other values are filled in once
 * when the row is created.
 */
using System;
using System.Runtime.CompilerServices;
using Meldedex.Common.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using Meldedex.App.WPF.Services.QualityControl;

namespace Meldedex.App.WPF.ViewModels;

public class QCUserInfoViewModel : ViewModelBase
{
    private string _userName;
    public string UserName
    {
        get { return _userName; }
        set { SetProperty(ref _userName, value); }
    }
    public string UserStatus { get; set; }
    public string DeviceSerialNumber { get; set; }
    public int? LastPositiveTestScoreInPpb { get; set; }
    public TestResult? LastPositiveTestResult { get; set; }
    public DateTime? LastPositiveTestDateTime { get; set; }
    public int UserId { get; internal set; }
}
