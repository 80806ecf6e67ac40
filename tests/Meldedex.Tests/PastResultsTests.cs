/*
 * Checks that the past-results page lists saved tests newest first, labels each by its test type,
 * and shows the serial number of its device.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common.Domain;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class PastResultsTests
{
    [Fact]
    public void PastResults_AreNewestFirstWithTheirDevice()
    {
        using var app = new AppHarness();
        var breathTests = new BreathTestService(new QualityControlService(), MeldedexService.sdk!, MeldedexService.Db);
        var tests = app.Database.Selector.TestDao;
        var older = breathTests.SaveBreathTestInDb(18, TestType.SixSecond);
        breathTests.SaveBreathTestInDb(31, TestType.TenSecond);
        var test = tests.FindById(older)!;
        // Moving the first save back one day makes the 31 save the newest.
        test.TestDateTime = DateTime.Now.AddDays(-1);
        tests.Update(test);
        // This test points at device id 99, which has no row. The two-entry assertions show it is
        // left out of the results.
        tests.Create(new Test("Short test", "BLE") { DeviceId = 99, Score = 50, TestDateTime = DateTime.Now });

        var results = new PastResultsViewModel().Results.ToList();

        Assert.Equal(new[] { 31, 18 }, results.Select(r => r.Score));
        Assert.Equal(new[] { "Standard test", "Short test" }, results.Select(r => r.TestType));
        Assert.All(results, r => Assert.Equal("SN-STANDIN-01", r.SerialNumber));
    }
}
