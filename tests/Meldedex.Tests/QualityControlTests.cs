using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;

namespace Meldedex.Tests;

public class QualityControlTests
{
    private static readonly byte[] ExtendQc = { 0, 0, 4, 0, 24, 0, 0, 0 };
    private static readonly byte[] ResetQc = { 0, 0, 4, 0, 0xFF, 0xFF, 0xFF, 0xFF };

    [Fact]
    public void QcUser_QualifiesAndItsTestsMoveTheDevicesQcValidity()
    {
        using var app = new AppHarness();
        var qc = new QualityControlService();
        qc.CreateQualityControlUser("anna");
        qc.CreateQualityControlUser("ben");
        Assert.Single(app.Database.Selector.QCDeviceDao.FindAll());

        // A negative test followed by passing positives of 20, 25 and 22 qualifies anna with
        // target 22, the middle value.
        qc.SaveQualityControlTest("anna", 2, QualityControlTestType.Negative);
        foreach (var score in new[] { 20, 25, 22 })
        {
            qc.SaveQualityControlTest("anna", score, QualityControlTestType.Positive);
        }
        var anna = qc.GetQCUserByName("anna");
        Assert.Equal(QualityControlUserStatus.Qualified, anna.Status);
        Assert.Equal(22, anna.TargetTestScore);

        // Clearing the recorded commands means the checks below see only what the next saves send.
        app.StandIn.Device.Commands.Clear();
        // 33 is 11 above the target of 22, so the test fails and the device receives ResetQc
        // rather than ExtendQc.
        qc.SaveQualityControlTest("anna", 33, QualityControlTestType.Positive);
        Assert.True(app.StandIn.Received(ResetQc));
        Assert.False(app.StandIn.Received(ExtendQc));

        // 24 is within 10 of 22, so it passes and ExtendQc is sent.
        qc.SaveQualityControlTest("anna", 24, QualityControlTestType.Positive);
        Assert.True(app.StandIn.Received(ExtendQc));
        var results = app.Database.Selector.QCUserTestDao.FindAll().Where(t => t.Score >= 24).OrderBy(t => t.Score).Select(t => t.Result);
        // Scores 24, 25 and 33 map to Pass, Pass and Fail.
        Assert.Equal(new[] { TestResult.Pass, TestResult.Pass, TestResult.Fail }, results);
    }

    [Fact]
    public void QcUser_WithOneFailedPositiveTestIsDisqualified()
    {
        using var app = new AppHarness();
        var qc = new QualityControlService();
        qc.CreateQualityControlUser("carl");

        qc.SaveQualityControlTest("carl", 50, QualityControlTestType.Positive);

        Assert.Equal(QualityControlUserStatus.Disqualified, qc.GetQCUserByName("carl").Status);
        // A user who never qualified can fail without ResetQc being sent.
        Assert.False(app.StandIn.Received(ResetQc));
    }

    [Fact]
    public void DailyLimitAndWaitBetweenTests()
    {
        using var app = new AppHarness();
        var qc = new QualityControlService();
        qc.CreateQualityControlUser("dora");
        Assert.True(qc.IsTimeToConductNextQualityControlTest("dora"));

        for (var i = 0; i < 3; i++)
        {
            qc.SaveQualityControlTest("dora", 20, QualityControlTestType.Positive);
        }
        // Three tests stay under the daily maximum and a fourth reaches it. Three tests also mean
        // dora must wait before her next one.
        Assert.False(qc.MaxDailyQualityControlTestsReached());
        Assert.False(qc.IsTimeToConductNextQualityControlTest("dora"));

        qc.SaveQualityControlTest("dora", 20, QualityControlTestType.Positive);
        Assert.True(qc.MaxDailyQualityControlTestsReached());

        var dao = app.Database.Selector.QCUserTestDao;
        foreach (var test in dao.FindAll())
        {
            test.TestDateTime = DateTime.Now.AddHours(-15.9);
            dao.Update(test);
        }
        // 15.9 hours after the tests is still too soon and 16.1 hours is enough, so the required
        // wait lies between the two.
        Assert.False(qc.IsTimeToConductNextQualityControlTest("dora"));
        foreach (var test in dao.FindAll())
        {
            test.TestDateTime = DateTime.Now.AddHours(-16.1);
            dao.Update(test);
        }
        Assert.True(qc.IsTimeToConductNextQualityControlTest("dora"));
    }

    [Fact]
    public void TwoQualifiedUsersFailingInARow_AreNoticed()
    {
        using var app = new AppHarness();
        var users = app.Database.Selector.QCUserDao;
        var tests = app.Database.Selector.QCUserTestDao;
        var a = users.Create(new QCUser("a") { Status = QualityControlUserStatus.Qualified });
        var b = users.Create(new QCUser("b") { Status = QualityControlUserStatus.Qualified });
        var qc = new QualityControlService();
        // Adds a positive test for the given user on device 1, dated the given number of hours
        // ago.
        void Add(int user, TestResult result, int hoursAgo) => tests.Create(new QCUserTest
        {
            UserId = user, DeviceId = 1, TestType = QualityControlTestType.Positive, Result = result, TestDateTime = DateTime.Now.AddHours(-hoursAgo)
        });

        Add(b, TestResult.Fail, 30);
        Add(a, TestResult.Pass, 20);
        Add(a, TestResult.Fail, 10);
        // After these three tests, each user's latest test is a failure: b's from 30 hours ago and
        // a's from 10 hours ago. The check is true even though a passed in between.
        Assert.True(qc.HaveTwoQualifiedUsersConsecutivelyFailed());

        Add(b, TestResult.Pass, 5);
        // A later pass by b makes the check false.
        Assert.False(qc.HaveTwoQualifiedUsersConsecutivelyFailed());
    }

    [Fact]
    public void QcUserNames_AreCheckedIgnoringCaseAndNeedADevice()
    {
        using var app = new AppHarness(connect: false);
        var qc = new QualityControlService();
        // The user is created through the DAO, which accepts a user with no device set.
        app.Database.Selector.QCUserDao.Create(new QCUser("Eve"));

        // The duplicate check ignores case but needs the whole name to match.
        Assert.True(qc.IsQCUserDuplicate("eVE"));
        Assert.False(qc.IsQCUserDuplicate("Evelyn"));
        Assert.Throws<ArgumentException>(() => qc.CreateQualityControlUser("fred"));
        Assert.Throws<ArgumentException>(() => qc.SaveQualityControlTest("Eve", 20, QualityControlTestType.Positive));
    }

    /// <summary>
    /// With no tests, the y maximum is 0 and x stays at 5. Three tests keep x at 5, and seven tests
    /// give 8, one more than the count. The y maximum is 50 for the scores from 21 to 27 used here.
    /// </summary>
    [Theory]
    [InlineData(0, 5, 0)]
    [InlineData(3, 5, 50)]
    [InlineData(7, 8, 50)]
    public void Chart_AxesFollowTheTests(int testCount, double maxX, double maxY)
    {
        var viewModel = new QualityControlUserViewModel
        {
            UserName = "anna",
            QualityControlTestViewModels = Enumerable.Range(1, testCount).Select(i => new QCTestViewModel { Score = 20 + i }).ToList()
        };

        var model = new ChartService().CreateOriginalChart(viewModel);

        Assert.Equal(maxX, model.Axes[0].Maximum);
        Assert.Equal(maxY, model.Axes[1].Maximum);
        Assert.Equal("Test data for anna", model.Title);
    }
}
