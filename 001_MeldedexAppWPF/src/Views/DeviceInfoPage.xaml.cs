/*
 * Binds the page to the shared MainViewModel.DeviceInfo and refreshes that data each time a page
 * is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

public partial class DeviceInfoPage
{
    public DeviceInfoPage()
    {
        InitializeComponent();
        DataContext = MainViewModel.DeviceInfo;
        MainViewModel.DeviceInfo.UpdateDeviceInfo();
    }
}
