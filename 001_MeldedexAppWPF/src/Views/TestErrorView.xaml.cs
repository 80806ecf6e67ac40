/*
 * Shows a failed breath test screen and offers a retry. The view model is built on every Loaded,
 * using the SDK, the sound service, a new BreathTestService and this view's own navigation
 * service. It is told to unsubscribe on Unloaded, so each visit starts with fresh subscriptions.
 * Retry starts another breath test of the type held in NavigationServiceContext.TestType.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Logging;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Interaction logic for TestErrorView.xaml
/// </summary>
public partial class TestErrorView
{
    /// <summary>
    /// One instance per view, shared by the view model and the retry button.
    /// </summary>
    private readonly INavigationService _navService = new NavigationService();

    public TestErrorView()
    {
        InitializeComponent();

        Loaded += TestErrorView_Loaded;
        Unloaded += TestErrorView_Unloaded;

        LoggerService.LogDebug("TestErrorView initialized.");
    }

    private void TestErrorView_Loaded(object sender, RoutedEventArgs e)
    {
        var vm = new ViewModels.TestErrorViewModel(MeldedexService.sdk, SoundService.Instance, new BreathTestService(new QualityControlService(), MeldedexService.sdk, MeldedexService.Db), _navService);
        DataContext = vm;
        vm.Initialize();
    }

    private void TestErrorView_Unloaded(object sender, RoutedEventArgs e)
    {
        /* Ensure we unsubscribe once we leave */
        (DataContext as ViewModels.TestErrorViewModel)?.Unsubscribe();
    }

    private void RETRY_Click(object sender, RoutedEventArgs e)
    {
        LoggerService.LogInfo($"Retry button clicked");
        _navService.GoToBreathTest(NavigationServiceContext.TestType);
    }
}
