/*
 * Stores QC user test results in LiteDB, in the collection named after the QCUserTest type. Create
 * requires a user id and a device id, but does not check that such a user or device exists. Each
 * method opens and disposes its own database, and FindAll reads everything into a list before it
 * closes.
 */
using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

public class QCUserTestDao : IDao<QCUserTest>
{
	private readonly string _connectionString;

	public QCUserTestDao(IDbContext dbContext)
	{
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(QCUserTest entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		// Zero is treated as "not set", since zero is never an assigned LiteDB auto-id.
		if (entity.UserId == 0)
		{
			throw new ArgumentException("QC User is empty");
		}

		if (entity.DeviceId == 0)
		{
			throw new ArgumentException("Device is empty");
		}

		// Id is not reset here, so a caller-set Id is stored as given and an Id already in the
		// collection makes Insert throw a duplicate key error.
		using var db = new LiteDatabase(_connectionString);
		var userTests = db.GetCollection<QCUserTest>();

		var rowId = userTests.Insert(entity);
		return rowId.AsInt32;
	}

	public bool Delete(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var userTests = db.GetCollection<QCUserTest>();

		// False when the id is not found; QCUserDao and the QC device deletion call this once per
		// matching result.
		var deleted = userTests.Delete(id);
		return deleted;
	}

	public IEnumerable<QCUserTest> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var userTests = db.GetCollection<QCUserTest>();

		var testList = userTests.FindAll().ToList();
		return testList;
	}

	public QCUserTest FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var userTests = db.GetCollection<QCUserTest>();

		// Null when absent.
		var test = userTests.FindById(id);
		return test;
	}

	public bool Update(QCUserTest entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		using var db = new LiteDatabase(_connectionString);
		var userTests = db.GetCollection<QCUserTest>();

		return userTests.Update(entity);
	}
}
