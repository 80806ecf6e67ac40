/*
 * Hosts a BreathGaugeViewModel for a standalone test, starts that test as soon as it is built, and
 * picks the background artwork from the test length. Exit detaches the gauge, stops the device
 * test and returns to the page that started it.
 */
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.Logging;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.ViewModels;

public class BreathManeuverFeedbackViewModel
{
    #region Properties

    public BreathGaugeViewModel BreathGauge { get; }

    /// <summary>
    /// Any duration other than 10 seconds uses the 6-second artwork.
    /// </summary>
    public string BackgroundImage => BreathGauge.TestDuration == 10
        ? "../Resources/Images/10s.png"
        : "../Resources/Images/6s.png";
    #endregion

    #region Construction

    public BreathManeuverFeedbackViewModel(TestType testType)
    {
        BreathGauge = new BreathGaugeViewModel(testType, MeldedexService.sdk);
        BreathGauge.StartTest();
    }

    #endregion

    #region Commands

    private RelayCommand _exitCommand;

    public IRelayCommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

    /// <summary>
    /// A null or empty QC user name means the test came from the dashboard, because the dashboard
    /// clears that name, so the user returns there.
    /// </summary>
    private void Exit()
    {

        BreathGauge.Reset();
        MeldedexService.sdk.Meldedex?.StopTest();
        if (string.IsNullOrEmpty(NavigationServiceContext.QCUserName))
        {
            NavigationService.Instance.GoTo(ViewPageTypes.DashboardPage);
        }
        else
        {
            NavigationService.Instance.GoTo(ViewPageTypes.QualityControlPage);
        }
    }

    #endregion
}
