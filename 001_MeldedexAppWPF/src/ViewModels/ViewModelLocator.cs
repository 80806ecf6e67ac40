using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Sound;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// The App resource "Locator": gives the views that bind to it their view models.
/// </summary>
public class ViewModelLocator
{
    public TestResultsViewModel TestResultsView => new(
        new BreathTestService(new QualityControlService(), MeldedexService.sdk, MeldedexService.Db),
        new QualityControlService(),
        SoundService.Instance,
        Services.Navigation.NavigationService.Instance,
        MeldedexService.sdk,
        ScoreService.Score);

    public QualityControlSettingsViewModel UsersView => new(new QualityControlService());

    public QualityControlSettingsViewModel TestsView => new(new QualityControlService());
}
