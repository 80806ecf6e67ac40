/*
 * Stores test errors in LiteDB, in the collection named after the TestError type, and adds a
 * lookup of errors by device id. No method validates its input; Create inserts the entity as
 * given, so a nonzero Id is stored as-is. Each call opens and disposes its own database, reading
 * results into lists before it closes.
 */
using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

public class TestErrorDao : IDeviceRelatedDao<TestError>
{
	private readonly string _connectionString;

	public TestErrorDao(IDbContext dbContext)
	{
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(TestError testError)
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		var rowId = testErrors.Insert(testError);
		return rowId.AsInt32;
	}

	public IEnumerable<TestError> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		// Listed before the database is disposed at method exit.
		var testErrorList = testErrors.FindAll().ToList();
		return testErrorList;
	}

	public TestError FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		// Null when no error has this id.
		var testError = testErrors.FindById(id);
		return testError;
	}

	public IEnumerable<TestError> FindByDeviceId(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		// LiteDB evaluates the predicate against stored documents; for id 3, it returns every
		// error whose DeviceId is 3, or an empty list.
		var results = testErrors.Find(a => a.DeviceId == id).ToList();
		return results;
	}

	public bool Update(TestError testError)
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		// False when no stored error has the entity's Id.
		var update = testErrors.Update(testError);
		return update;
	}

	public bool Delete(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var testErrors = db.GetCollection<TestError>();

		// False when the id is not found.
		var delete = testErrors.Delete(id);
		return delete;
	}
}
