/*
 * Shows the stop-exhaling screen and calls its view model's Initialize each time the page loads,
 * not at construction.
 */
using Meldedex.Logging;
using System.Windows;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Interaction logic for StopExhalingView.xaml
/// </summary>
public partial class StopExhalingView
{
    public StopExhalingView()
    {
        InitializeComponent();

        DataContext = new ViewModels.StopExhalingViewModel();

        LoggerService.LogDebug("StopExhalingView initialized.");
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
    (DataContext as ViewModels.StopExhalingViewModel)?.Initialize();
    }
}
