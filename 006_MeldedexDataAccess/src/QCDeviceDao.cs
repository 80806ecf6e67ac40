using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

/// <summary>
/// Quality-control devices live in the "qcdevice" collection; deleting one also deletes its users
/// and check results.
/// </summary>
public class QCDeviceDao : IDao<DomainQCDevice>
{
	private const string QcDeviceCollectionName = "qcdevice";

	private readonly IDbContext _dbContext;

	private readonly string _connectionString;

	public QCDeviceDao(IDbContext dbContext)
	{
		_dbContext = dbContext;
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(DomainQCDevice entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		if (entity.SerialNumber == null)
		{
			throw new ArgumentException("Serial Number is null");
		}

		// Id reset to 0 so LiteDB auto-assigns it.
		if (entity.Id != 0)
		{
			entity.Id = 0;
		}

		using var db = new LiteDatabase(_connectionString);
		var qcDevices = db.GetCollection<DomainQCDevice>(QcDeviceCollectionName);

		var rowId = qcDevices.Insert(entity);
		return rowId.AsInt32;
	}

	public bool Delete(int id)
	{
		// Users and check results are removed first, each through its own connection, so a failure
		// part way leaves some of them deleted and the device kept.
		DeleteDeviceTests(id);

		using var db = new LiteDatabase(_connectionString);
		var qcDevices = db.GetCollection<DomainQCDevice>(QcDeviceCollectionName);

		var deleted = qcDevices.Delete(id);
		return deleted;
	}

	/// <summary>
	/// Loads every check result and filters in memory, then deletes matches one by one; cost grows
	/// with all results, not just this device's.
	/// </summary>
	private void DeleteDeviceTests(int id)
	{
		// A new selector reuses the same context, so the check results are read from the same
		// file.
		var dbSelector = new DbSelector(_dbContext);
		var qcUserTestDao = dbSelector.QCUserTestDao;

		var deviceTests = qcUserTestDao.FindAll().Where(x => x.DeviceId == id);
		foreach (var x in deviceTests)
		{
			qcUserTestDao.Delete(x.Id);
		}

		// A user of a deleted device could no longer be listed; its tests go with it.
		var qcUserDao = dbSelector.QCUserDao;
		foreach (var user in qcUserDao.FindAll().Where(x => x.DeviceId == id))
		{
			qcUserDao.Delete(user.Id);
		}
	}

	public IEnumerable<DomainQCDevice> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var qcDevices = db.GetCollection<DomainQCDevice>(QcDeviceCollectionName);

		// ToList runs the query while the handle is still open.
		return qcDevices.FindAll().ToList();

	}

	public DomainQCDevice? FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var qcDevices = db.GetCollection<DomainQCDevice>(QcDeviceCollectionName);

		return qcDevices.FindById(id);
	}

	public bool Update(DomainQCDevice entity)
	{
		using var db = new LiteDatabase(_connectionString);
		var qcDevices = db.GetCollection<DomainQCDevice>(QcDeviceCollectionName);

		var updated = qcDevices.Update(entity);
		return updated;
	}
}
