using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;

namespace Meldedex.Tests;

public class QualityControlRecordsTests
{
    [Fact]
    public void SettingsPage_ListsAndDeletesRecords()
    {
        using var app = new AppHarness();
        var qc = new QualityControlService();
        qc.CreateQualityControlUser("anna");
        qc.CreateQualityControlUser("ben");
        qc.SaveQualityControlTest("anna", 2, QualityControlTestType.Negative);
        qc.SaveQualityControlTest("anna", 20, QualityControlTestType.Positive);
        qc.SaveQualityControlTest("ben", 21, QualityControlTestType.Positive);
        var testDao = app.Database.Selector.QCUserTestDao;
        // Each test found gets a time ten hours later than the one before it (50, 40 and 30 hours
        // ago), which fixes their order for the list below.
        var hoursAgo = 50;
        foreach (var test in testDao.FindAll())
        {
            test.TestDateTime = DateTime.Now.AddHours(-hoursAgo);
            hoursAgo -= 10;
            testDao.Update(test);
        }

        var settings = new QualityControlSettingsViewModel(qc);

        // Creating the users registered the connected device, so exactly one device is listed.
        var device = Assert.Single(settings.DeviceViewModels);
        Assert.Equal("SN-STANDIN-01", device.DeviceSerialNumber);
        Assert.Equal(new[] { "anna", "ben" }, settings.UserViewModels.Select(u => u.UserName).OrderBy(n => n));
        var anna = settings.UserViewModels.Single(u => u.UserName == "anna");
        // The negative test scoring 2 is passed over, so anna's last positive score is 20.
        Assert.Equal(20, anna.LastPositiveTestScoreInPpb);
        // Tests are listed newest first: ben's 21, then anna's 20 and 2.
        Assert.Equal(new int?[] { 21, 20, 2 }, settings.TestViewModels.Select(t => t.Score));

        settings.DeleteUserCommand.Execute(anna);
        Assert.DoesNotContain(anna, settings.UserViewModels);
        Assert.DoesNotContain(app.Database.Selector.QCUserDao.FindAll(), u => u.UserName == "anna");
        // Deleting anna through the command also removes both of her tests, leaving only ben's.
        Assert.Equal(new[] { 21 }, testDao.FindAll().Select(t => t.Score));

        var benTest = settings.TestViewModels.First();
        settings.DeleteTestCommand.Execute(benTest);
        Assert.DoesNotContain(benTest, settings.TestViewModels);
        Assert.Empty(testDao.FindAll());
    }

    [Fact]
    public void Rename_KeepsTheUsersQualification()
    {
        using var app = new AppHarness();
        var id = app.Database.Selector.QCUserDao.Create(new QCUser("anna") { Status = QualityControlUserStatus.Qualified, TargetTestScore = 22, DeviceId = 1 });

        Assert.True(new QualityControlService().UpdateQualityControlUserUsername(id, "annabel"));

        var user = app.Database.Selector.QCUserDao.FindById(id)!;
        Assert.Equal(("annabel", QualityControlUserStatus.Qualified, (int?)22), (user.UserName, user.Status, user.TargetTestScore));
    }

    [Fact]
    public void IsCurrentDevice_ComparesWithTheConnectedDevice()
    {
        using var app = new AppHarness();
        var devices = app.Database.Selector.QCDeviceDao;
        var current = devices.Create(new DomainQCDevice { SerialNumber = "SN-STANDIN-01" });
        var other = devices.Create(new DomainQCDevice { SerialNumber = "SN-OTHER" });
        var qc = new QualityControlService();

        Assert.True(qc.IsCurrentDevice(current));
        Assert.False(qc.IsCurrentDevice(other));
    }
}
