using System.Windows;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF;

/// <summary>
/// The header with the status icons, the page frame, and the menu opened by the slide tab.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Built before the header, whose status icons read MainViewModel.DeviceInfo.
        var viewModel = new MainViewModel(new MainToolbarViewModel(), new DeviceInfoViewModel(MeldedexService.sdk));
        InitializeComponent();
        DataContext = viewModel;
        viewModel.MainToolbar.NavigationItemClicked += (_, _) => SlidePanelToggle.IsChecked = false;
    }
}
