using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Services.ExternalProcesses;
using Meldedex.App.WPF.Services.SoftwareVersion;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// About and help, licensing, and the firmware and device-log tab.
/// </summary>
public partial class AboutWindow : WindowBase
{
    public AboutWindow()
    {
        AboutViewModel = new AboutViewModel(SoftwareVersionService.Instance, ExternalProcessesService.Instance);
        InitializeComponent();
    }

    public AboutViewModel AboutViewModel { get; }
}
