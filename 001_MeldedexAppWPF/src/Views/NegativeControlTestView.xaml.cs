/*
 * Page for the negative control test, whose view model gets the shared SDK, a new
 * QualityControlService and the navigation singleton.
 */
using System.Windows.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.Logging;
using Meldedex.App.WPF.ViewModels;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;

namespace Meldedex.App.WPF.Views;

public partial class NegativeControlTestView : Page
{
    public NegativeControlTestView()
    {
        InitializeComponent();
        DataContext = new NegativeControlTestViewModel(MeldedexService.sdk, new QualityControlService(), Services.Navigation.NavigationService.Instance);
        // Started as soon as the page is built, with the view model already set.
        GrowingMarigold.Start();
        LoggerService.LogDebug("NegativeControlTestView initialized.");
    }
}
