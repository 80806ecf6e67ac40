/*
 * Stores tests in LiteDB, in the collection named after the Test type. Create checks that the test
 * has a type and refers to a device, forcing Id to 0 so LiteDB assigns a new key. The read, update
 * and delete methods pass straight through to the collection, each opening and disposing its own
 * database.
 */
using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

public class TestDao : IDao<Test>
{
	private readonly string _connectionString;

	public TestDao(IDbContext dbContext)
	{
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(Test entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		if (entity.TestType == null)
		{
			throw new ArgumentException("Test Type is null");
		}

		// A DeviceId of 0 means no device key was set, as LiteDB never assigns 0; the device
		// itself is not looked up.
		if (entity.DeviceId == 0)
		{
			throw new ArgumentException("Device Id is 0. Create a device first.");
		}

		if (entity.Id != 0)
		{
			entity.Id = 0;
		}

		using var db = new LiteDatabase(_connectionString);
		var tests = db.GetCollection<Test>();

		// The returned value is the generated key, read back as an int.
		var rowId = tests.Insert(entity);
		return rowId.AsInt32;
	}

	public IEnumerable<Test> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var tests = db.GetCollection<Test>();

		// Materialised while the database is still open.
		var testList = tests.FindAll().ToList();
		return testList;
	}

	public Test FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var tests = db.GetCollection<Test>();

		// Null when no test has this id.
		var test = tests.FindById(id);
		return test;
	}

	public bool Update(Test entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		using var db = new LiteDatabase(_connectionString);
		var tests = db.GetCollection<Test>();

		// False when no stored test has the entity's Id.
		return tests.Update(entity);
	}

	public bool Delete(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var tests = db.GetCollection<Test>();

		// False when the id is not found.
		var deleted = tests.Delete(id);
		return deleted;
	}
}
