/*
 * Stores devices in the LiteDB "device" collection. Each method opens the database from the stored
 * connection string, runs one collection call and disposes the database when it returns, so no
 * connection outlives a call.
 */
using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

public class DeviceDao : IDao<DomainDevice>
{
	private readonly string _connectionString;

	public DeviceDao(IDbContext dbContext)
	{
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(DomainDevice device)
	{
		// A null device also fails this pattern, so it raises ArgumentException rather than
		// ArgumentNullException.
		if (device is not { DeviceSerialNumber: not null, FirmwareVersion: not null, SoftwareVersion: not null })
		{
			throw new ArgumentException("Create a device with serial number, firmware version and software version");
		}

		// An Id of 0 makes LiteDB generate a new auto-increment key, so any preset Id is discarded
		// and the returned value is the new key.
		if (device.Id != 0)
		{
			device.Id = 0;
		}

		using var db = new LiteDatabase(_connectionString);
		var devices = db.GetCollection<DomainDevice>("device");

		var rowId = devices.Insert(device);
		return rowId.AsInt32;
	}

	public DomainDevice FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var devices = db.GetCollection<DomainDevice>("device");

		// Returns null when no document has this id.
		var result = devices.FindById(id);
		return result;
	}

	public IEnumerable<DomainDevice> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var devices = db.GetCollection<DomainDevice>("device");

		// The query is read into a list here because the database is disposed when the method
		// returns.
		var results = devices.FindAll().ToList();
		return results;
	}


	public bool Update(DomainDevice device)
	{
		using var db = new LiteDatabase(_connectionString);
		var devices = db.GetCollection<DomainDevice>("device");

		// Returns false when no stored document has the entity's Id.
		return devices.Update(device);
	}

	public bool Delete(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var devices = db.GetCollection<DomainDevice>("device");

		// Returns false when the id is not found.
		return devices.Delete(id);
	}
}
