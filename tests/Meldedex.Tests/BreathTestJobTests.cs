using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Results;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common.Enums;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class BreathTestJobTests
{
    /// <summary>
    /// Reads MeldedexService's static SDK and database at the moment it is called, so the tests
    /// build it only after their AppHarness exists.
    /// </summary>
    private static BreathTestService NewBreathTestService() => new(new QualityControlService(), MeldedexService.sdk!, MeldedexService.Db);

    [Fact]
    public void TenSecondTest_IsSavedAndListedWithItsDevice()
    {
        using var app = new AppHarness();
        // Credits are loaded into the device and then pulled into the SDK with UpdateCredit,
        // because CanPerformTests below requires them.
        app.StandIn.Device.SetCredits(5);
        var meldedex = app.StandIn.Meldedex;
        meldedex.UpdateCredit().Wait();
        var breathTests = NewBreathTestService();
        // Clearing the QC user and resetting ScoreService keeps scores from earlier tests out of
        // Scores and NumbersOfRepeatsLeft.
        NavigationServiceContext.QCUserName = null;
        NavigationServiceContext.TestType = TestType.TenSecond;
        ScoreService.ResetForTest();
        // As the result screens do: the score goes to ScoreService, then the result is saved.
        meldedex.TestCompleted += (_, e) =>
        {
            ScoreService.OnTestCompleted(e.Score);
            breathTests.SaveBreathTestInDb(ScoreService.Score, NavigationServiceContext.TestType);
        };

        // 24 and 26 differ by 2, which is within 3 ppb, so both scores are kept and the second
        // attempt is allowed.
        foreach (var score in new short[] { 24, 26 })
        {
            Assert.True(meldedex.CanPerformTests());
            meldedex.StartTestAsync(TestType.TenSecond).Wait();
            // The first Settle delivers the start response before the breath samples are sent. The
            // second Settle delivers the score and fires TestCompleted.
            app.StandIn.Settle();
            app.StandIn.Device.Breathe(new[] { 3.0f, 3.0f, 3.0f }, score);
            app.StandIn.Settle();
        }

        Assert.Equal(new short[] { 24, 26 }, ScoreService.Scores);
        // After two completed tests, one repeat remains.
        Assert.Equal(1, ScoreService.NumbersOfRepeatsLeft);
        var results = new ResultsService(MeldedexService.Db).GetPastResults().OrderBy(r => r.Score).ToList();
        Assert.Equal(new[] { 24, 26 }, results.Select(r => r.Score));
        Assert.All(results, r =>
        {
            Assert.Equal("SN-STANDIN-01", r.SerialNumber);
            // Ten-second results are listed under the "Standard test" label.
            Assert.Equal("Standard test", r.TestType);
            Assert.Equal(QCStatus.Valid, r.QCStatus);
        });
        Assert.Single(app.Database.Selector.DeviceDao.FindAll());
    }

    [Fact]
    public void DeviceError_SetsTheErrorStateAndIsSavedWithTheReadings()
    {
        using var app = new AppHarness();
        // Subscribed the way the screens do, so the breath status reported below becomes the error
        // state.
        app.StandIn.Meldedex.MeldedexError += (_, e) => NavigationServiceContext.SetErrorState(e.ErrorCode);
        NavigationServiceContext.IsErrorOccurred = false;

        app.StandIn.Device.ReportBreathStatus(0x33);
        app.StandIn.Settle();
        NewBreathTestService().SaveTestErrorToDb();

        Assert.True(NavigationServiceContext.IsErrorOccurred);
        Assert.Equal("E-303", NavigationServiceContext.Error_code);
        var error = Assert.Single(app.Database.Selector.TestErrorDao.FindAll());
        Assert.Equal("Exhalation flow was too high.", error.ErrorMessage);
        Assert.Equal((45f, 101.325f, 22.5f), (error.Humidity, error.Pressure, error.Temperature));
    }

    [Fact]
    public void ErrorPage_LoadsWithoutADevice()
    {
        // Without a connection the page must still initialize and unsubscribe, report that it is
        // not ready, and store no error.
        using var app = new AppHarness(connect: false);
        var screens = new RecordingScreens();
        var errorPage = new TestErrorViewModel(MeldedexService.sdk!, screens, NewBreathTestService(), screens);

        errorPage.Initialize();
        errorPage.Unsubscribe();

        Assert.False(errorPage.ReadyForTest);
        Assert.Empty(app.Database.Selector.TestErrorDao.FindAll());
    }

    [Fact]
    public void SavingWithoutADevice_Throws()
    {
        using var app = new AppHarness(connect: false);
        // Saving needs a connected device; without one it throws ArgumentException and writes no
        // row.
        Assert.Throws<ArgumentException>(() => NewBreathTestService().SaveBreathTestInDb(20, TestType.SixSecond));
    }

    [Fact]
    public void EverySound_IsAnEmbeddedWave()
    {
        var names = typeof(ScoreService).Assembly.GetManifestResourceNames();
        // Apart from None, every enum value must map through ToFileName to an embedded .wav
        // resource.
        foreach (var sound in Enum.GetValues<SoundsEnum>().Where(s => s != SoundsEnum.None))
        {
            Assert.Contains($"Meldedex.App.WPF.Resources.Waves.{sound.ToFileName()}.wav", names);
        }
    }

    /// <summary>
    /// The cases pin both bounds. At 30, a gap of 3 passes and a gap of 4 fails; at 100, a gap of
    /// 10 passes and 11 fails. A gap of 11 is under 10% of 111, so here the percentage is not taken
    /// of the larger score.
    /// </summary>
    [Theory]
    [InlineData(27, 30, true)]
    [InlineData(26, 30, false)]
    [InlineData(30, 33, true)]
    [InlineData(100, 110, true)]
    [InlineData(100, 111, false)]
    public void AreWithin10PercentOr3ppb_AtItsBounds(int a, int b, bool expected)
    {
        Assert.Equal(expected, ScoreService.AreWithin10PercentOr3ppb(a, b));
    }

    [Fact]
    public void ValidScores_GivesTheAgreeingScoresOrTheirIndexes()
    {
        // 20 and 22 are within 3 of each other and 40 agrees with neither. The call returns the
        // agreeing pair, or with true their positions 0 and 2.
        ScoreService.Scores = new List<short> { 20, 40, 22 };
        Assert.Equal(new[] { 20, 22 }, ScoreService.ValidScores());
        Assert.Equal(new[] { 0, 2 }, ScoreService.ValidScores(true));
    }

    [Fact]
    public void CanRetry_FollowsScoresRepeatsAndTime()
    {
        // CanRetry reads the QC user and the test type, so both are set before the scores are
        // reset.
        NavigationServiceContext.QCUserName = null;
        NavigationServiceContext.TestType = TestType.SixSecond;
        ScoreService.ResetForTest();
        // With no scores there is nothing to retry.
        Assert.False(ScoreService.CanRetry());

        ScoreService.OnTestCompleted(20);
        ScoreService.OnTestCompleted(40);
        // 20 and 40 disagree, so another attempt is allowed.
        Assert.True(ScoreService.CanRetry());

        // Moving the last test time five minutes back turns retry off, even though 20 and 40 still
        // disagree.
        ScoreService.LastTestTime = DateTime.Now.AddMinutes(-5);
        Assert.False(ScoreService.CanRetry());

        // A third test ends retries, even though 40 and 41 would now agree.
        ScoreService.OnTestCompleted(41);
        Assert.False(ScoreService.CanRetry());

        ScoreService.ResetForTest();
        ScoreService.OnTestCompleted(20);
        ScoreService.OnTestCompleted(22);
        // 20 and 22 agree, so no retry is offered.
        Assert.False(ScoreService.CanRetry());

        NavigationServiceContext.QCUserName = "qc";
        // With a QC user set, CanRetry returns true even when the scores agree.
        Assert.True(ScoreService.CanRetry());
    }

    /// <summary>
    /// Only six- and ten-second tests run without a QC user count as real. Training, QC tests and
    /// any test with a QC user do not.
    /// </summary>
    [Theory]
    [InlineData(TestType.SixSecond, null, true)]
    [InlineData(TestType.TenSecond, null, true)]
    [InlineData(TestType.TenSecond, "qc", false)]
    [InlineData(TestType.Training, null, false)]
    [InlineData(TestType.QualityControl, null, false)]
    public void IsRealTest_IsASixOrTenSecondTestWithoutQcUser(TestType testType, string? qcUser, bool expected)
    {
        NavigationServiceContext.TestType = testType;
        NavigationServiceContext.QCUserName = qcUser;
        Assert.Equal(expected, NavigationServiceContext.IsRealTest());
    }
}
