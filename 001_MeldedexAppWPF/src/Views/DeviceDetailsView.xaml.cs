/*
 * Code-behind for a device details window: the close button closes it, and hyperlinks open outside
 * the app through the system's default handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views;

public partial class DeviceDetailsView
{
    public DeviceDetailsView()
    {
        InitializeComponent();
        LoggerService.LogDebug("DeviceDetailsView initialized.");
    }

    private void DeviceDetailWindowButton_Click(object sender, RoutedEventArgs e)
    {
        LoggerService.LogInfo("DeviceDetailsView - Close button clicked.");
        Close();
    }

    private void DeviceDetailWindowHyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        LoggerService.LogInfo("DeviceDetailsView - Navigating to external link: " + e.Uri.AbsoluteUri);
        // UseShellExecute makes Windows open the URL with its registered handler, such as the
        // default browser, instead of starting it as an executable.
        var psi = new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true };
        var process = new Process() { StartInfo = psi };
        try
        {
            process.Start();               
        }
        catch (Exception ex)
        {
            LoggerService.LogError("DeviceDetailsView - Failed to open external link: " + ex.Message);
        }
        // Marked handled even when launching fails, so the failure is only logged and no in-app
        // navigation follows.
        e.Handled = true;
    }
}
