/*
 * Page that loads its XAML, logs its creation and binds to a new ErrorLogViewModel per instance.
 */
using System.Windows.Controls;
using Meldedex.Logging;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

public partial class ErrorLogView : Page
{
    public ErrorLogView()
    {
        InitializeComponent();
        LoggerService.LogDebug("ErrorLogView initialized.");
        DataContext = new ErrorLogViewModel();
    }
}
