using System.Windows.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views
{
    public partial class Tutorial : Page
    {
        public Tutorial()
        {
            InitializeComponent();

            // The XAML sets no DataContext, so each Tutorial page gets its own view model here.
            DataContext = new TutorialViewModel(MeldedexService.sdk, Services.Navigation.NavigationService.Instance);
            // A gauge left subscribed would react to the flow of a later test.
            Unloaded += (_, _) => ((TutorialViewModel)DataContext).BreathGauge.Reset();

            LoggerService.LogDebug("Tutorial page initialized.");
        }
    }
}
