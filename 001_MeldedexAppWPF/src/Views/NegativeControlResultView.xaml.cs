/*
 * Page that binds to a new NegativeControlResultViewModel per instance and logs a debug line once
 * set up.
 */
using System.Windows.Controls;
using Meldedex.Logging;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

public partial class NegativeControlResultView : Page
{
    public NegativeControlResultView()
    {
        InitializeComponent();
        DataContext = new NegativeControlResultViewModel();
        LoggerService.LogDebug("NegativeControlResultView initialized.");
    }
}
