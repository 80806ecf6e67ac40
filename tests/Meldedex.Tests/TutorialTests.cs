/*
 * Drives the tutorial view model over a connected device and checks which steps are active, when
 * breath training starts and stops, and where Exit navigates.
 */
using Meldedex.App.WPF.Services.Sound;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class TutorialTests
{
    private static (TutorialViewModel, ConnectedStandIn, RecordingScreens) NewTutorial()
    {
        var screens = new RecordingScreens();
        // Sounds the tutorial plays go to the recorder instead of a media player.
        SoundService.Instance = screens;
        var standIn = new ConnectedStandIn();
        return (new TutorialViewModel(standIn.Sdk, screens), standIn, screens);
    }

    [Fact]
    public void Step5_StartsTrainingAndExitStopsIt()
    {
        var (tutorial, standIn, screens) = NewTutorial();

        // Four Next calls move from the first step to step 5, and before each one the gauge must
        // stay hidden and the training command unsent.
        for (var i = 0; i < 4; i++)
        {
            Assert.False(tutorial.ShowBreathGauge);
            Assert.False(standIn.Received(0, 0, 3, 0, 4));
            tutorial.NextCommand.Execute(null);
        }
        // The training state arrives by notification, so Settle must run before the state is read.
        standIn.Settle();

        Assert.Equal(5, tutorial.TutorialIndex);
        Assert.True(tutorial.ShowBreathGauge);
        Assert.True(standIn.Received(0, 0, 3, 0, 4));
        Assert.Equal(MeldedexState.Training, standIn.Meldedex.State);
        Assert.Equal(10, tutorial.BreathGauge.TestDuration);

        // The six-second option changes the gauge duration from 10 to 6.
        tutorial.TrainOnSixSecondTest = true;
        Assert.Equal(6, tutorial.BreathGauge.TestDuration);

        tutorial.ExitCommand.Execute(null);
        standIn.Settle();

        Assert.True(standIn.Received(0, 0, 3, 0, 0));
        Assert.Equal(MeldedexState.Idle, standIn.Meldedex.State);
        Assert.Equal(new[] { "DashboardPage" }, screens.Pages);
    }

    [Fact]
    public void BackAndNext_MoveTheActiveSteps()
    {
        var (tutorial, standIn, _) = NewTutorial();
        // Steps are active up to and including the current one, so Back deactivates only the last
        // active step.
        Assert.Equal(new[] { true, false, false, false, false }, tutorial.Steps.Select(s => s.IsActive));
        Assert.False(tutorial.ShowBack);

        tutorial.NextCommand.Execute(null);
        tutorial.NextCommand.Execute(null);
        Assert.Equal(new[] { true, true, true, false, false }, tutorial.Steps.Select(s => s.IsActive));
        Assert.EndsWith("TutStep3.png", tutorial.IllustrationSource);
        Assert.True(tutorial.ShowBack && tutorial.ShowNext);

        tutorial.BackCommand.Execute(null);
        Assert.Equal(new[] { true, true, false, false, false }, tutorial.Steps.Select(s => s.IsActive));
        // Moving among the first steps must send no command of the training shape.
        Assert.DoesNotContain(standIn.Device.Commands, c => c.Length == 5 && c[2] == 3);
    }
}
