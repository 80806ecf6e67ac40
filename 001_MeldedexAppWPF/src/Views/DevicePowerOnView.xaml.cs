/*
 * Page that gets its own DevicePowerOnViewModel per instance and calls its Stop once the page is
 * unloaded.
 */
using System.Windows.Controls;
using System.Windows;
using Meldedex.Logging;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

public partial class DevicePowerOnView : Page
{
    public DevicePowerOnView()
    {
        InitializeComponent();
        LoggerService.LogInfo("DevicePowerOn loaded");
        DataContext = new DevicePowerOnViewModel();

        Unloaded += OnDevicePowerOnViewUnloaded;
    }

    private void OnDevicePowerOnViewUnloaded(object sender, RoutedEventArgs e)
    {
        // The as cast gives null if DataContext holds another type, and then nothing is stopped.
        var viewModel = DataContext as DevicePowerOnViewModel;
        viewModel?.Stop();
    }
}
