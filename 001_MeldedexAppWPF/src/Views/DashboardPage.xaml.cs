/*
 * Builds the dashboard's view model from the shared Bluetooth service, SDK and navigation service,
 * and calls its OnViewUnloaded when the page unloads.
 */
using System.Windows;
using System.Windows.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Device.Windows;

namespace Meldedex.App.WPF.Views;

public partial class DashboardPage : Page
{
    public DashboardPage()
    {
        InitializeComponent();
        DataContext = new DashboardViewModel(WindowsBluetoothService.Instance, MeldedexService.sdk, Services.Navigation.NavigationService.Instance);
    }

    private void DashboardPage_Unloaded(object sender, RoutedEventArgs e)
    {
        (DataContext as DashboardViewModel)?.OnViewUnloaded();
    }
}
