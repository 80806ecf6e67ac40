using System.Windows.Threading;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// Shows the stop prompt when the breath ends, then moves on to the page that waits for the
/// result, so that page listens before the device reports the score.
/// </summary>
public class StopExhalingViewModel : ViewModelBase
{
    private static readonly TimeSpan PromptDuration = TimeSpan.FromMilliseconds(800);

    public string StopText => I18N.LocalString("StopExhaling");

    public void Initialize()
    {
        var timer = new DispatcherTimer { Interval = PromptDuration };
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            NavigationService.Instance.GoTo(ViewPageTypes.PreparingTestResultView);
        };
        timer.Start();
    }
}
