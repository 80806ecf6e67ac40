/*
 * Runs the DAOs against a throwaway TempDatabase per test. It covers the create, find, update and
 * delete round trip, and rejection of entities missing required fields. It also covers the cascade
 * that removes QC users and tests when their user or device is deleted. Each test disposes its
 * database, so no rows carry over between tests.
 */
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;

namespace Meldedex.Tests;

public class DataAccessTests
{
    [Fact]
    public void DeviceDao_CreatesFindsUpdatesAndDeletes()
    {
        using var db = new TempDatabase();
        var dao = db.Selector.DeviceDao;

        // The Id 7 passed in is ignored; Create returns the id the database assigns.
        var id = dao.Create(new DomainDevice { Id = 7, DeviceSerialNumber = "SN1", FirmwareVersion = 1.2f, SoftwareVersion = "1.0" });
        Assert.NotEqual(7, id);
        var device = dao.FindById(id)!;
        Assert.Equal("SN1", device.DeviceSerialNumber);

        device.SoftwareVersion = "2.0";
        Assert.True(dao.Update(device));
        Assert.Equal("2.0", dao.FindAll().Single().SoftwareVersion);

        Assert.True(dao.Delete(id));
        Assert.Null(dao.FindById(id));
        // Updating a row that no longer exists returns false instead of throwing.
        Assert.False(dao.Update(device));
    }

    [Fact]
    public void Daos_RejectIncompleteEntities()
    {
        using var db = new TempDatabase();

        // Each call leaves out one required field: software version, serial number, user id,
        // device id, QC device serial or user name. Every one must throw ArgumentException.
        Assert.Throws<ArgumentException>(() => db.Selector.DeviceDao.Create(new DomainDevice { DeviceSerialNumber = "SN1", FirmwareVersion = 1f }));
        Assert.Throws<ArgumentException>(() => db.Selector.DeviceDao.Create(new DomainDevice { FirmwareVersion = 1f, SoftwareVersion = "1" }));
        Assert.Throws<ArgumentException>(() => db.Selector.QCUserTestDao.Create(new QCUserTest { DeviceId = 1 }));
        Assert.Throws<ArgumentException>(() => db.Selector.QCUserTestDao.Create(new QCUserTest { UserId = 1 }));
        Assert.Throws<ArgumentException>(() => db.Selector.QCDeviceDao.Create(new DomainQCDevice()));
        Assert.Throws<ArgumentException>(() => db.Selector.QCUserDao.Create(new QCUser(null!)));
    }

    [Fact]
    public void DeletingAUserOrDevice_DeletesItsQcUsersAndTests()
    {
        using var db = new TempDatabase();
        // Two devices, three users and four tests set up the cascade. anna and cleo belong to SN1,
        // ben belongs to SN2, and the tests cross devices.
        var deviceId = db.Selector.QCDeviceDao.Create(new DomainQCDevice { SerialNumber = "SN1", QCStatus = QCStatus.Valid });
        var otherDeviceId = db.Selector.QCDeviceDao.Create(new DomainQCDevice { SerialNumber = "SN2" });
        var userId = db.Selector.QCUserDao.Create(new QCUser("anna") { DeviceId = deviceId });
        var otherUserId = db.Selector.QCUserDao.Create(new QCUser("ben") { DeviceId = otherDeviceId });
        var cleoId = db.Selector.QCUserDao.Create(new QCUser("cleo") { DeviceId = deviceId });
        var tests = db.Selector.QCUserTestDao;
        tests.Create(new QCUserTest { UserId = userId, DeviceId = deviceId, Score = 20 });
        tests.Create(new QCUserTest { UserId = otherUserId, DeviceId = deviceId, Score = 21 });
        tests.Create(new QCUserTest { UserId = otherUserId, DeviceId = otherDeviceId, Score = 22 });
        tests.Create(new QCUserTest { UserId = cleoId, DeviceId = otherDeviceId, Score = 23 });

        Assert.Equal("anna", db.Selector.QCUserDao.FindById(userId)!.UserName);
        Assert.True(db.Selector.QCUserDao.Delete(userId));
        // Deleting anna removes only her own test, score 20.
        Assert.Equal(new[] { 21, 22, 23 }, tests.FindAll().Select(t => t.Score).OrderBy(s => s));

        // Deleting SN1 removes test 21, which ran on SN1. It also removes cleo, whose record
        // points at SN1, together with her test 23, even though that test ran on SN2. Only ben's
        // SN2 test, score 22, survives.
        Assert.True(db.Selector.QCDeviceDao.Delete(deviceId));
        Assert.Equal(22, tests.FindAll().Single().Score);
        Assert.Equal("SN2", db.Selector.QCDeviceDao.FindAll().Single().SerialNumber);
        // The service view built from the same selector now lists ben alone.
        Assert.Equal("ben", new QualityControlService(db.Selector).GetQualityControlUsersAndTests().Single().QualityControlUserName);
    }
}
