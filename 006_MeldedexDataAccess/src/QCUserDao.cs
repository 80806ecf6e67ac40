/*
 * Stores QC users in LiteDB, in the collection named after the QCUser type. Each call opens and
 * disposes its own database. Deleting a user first removes that user's QC test results through
 * QCUserTestDao, each result in its own connection, and only then removes the user.
 */
using Meldedex.Common.Domain;
using LiteDB;

namespace Meldedex.DataAccess;

public class QCUserDao : IDao<QCUser>
{
	/// <summary>
	/// Kept so DeleteUserTests can build a DbSelector over the same database.
	/// </summary>
	private readonly IDbContext _dbContext;

	private readonly string _connectionString;

	public QCUserDao(IDbContext dbContext)
	{
		_dbContext = dbContext;
		_connectionString = dbContext.ConnectionString;
	}

	public int Create(QCUser entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		if (entity.UserName == null)
		{
			throw new ArgumentException("Username cannot be null.");
		}

		// Resetting to 0 lets LiteDB assign a fresh key, which Create returns.
		if (entity.Id != 0)
		{
			entity.Id = 0;
		}

		using var db = new LiteDatabase(_connectionString);
		var qcUsers = db.GetCollection<QCUser>();

		var rowId = qcUsers.Insert(entity);
		return rowId.AsInt32;
	}

	public bool Delete(int id)
	{
		// If a test deletion throws, the results already removed stay deleted and the user is
		// kept.
		DeleteUserTests(id);

		using var db = new LiteDatabase(_connectionString);
		var qcUsers = db.GetCollection<QCUser>();

		var deleted = qcUsers.Delete(id);
		return deleted;
	}

	private void DeleteUserTests(int id)
	{
		// Loads every stored QC user test and filters in memory by UserId; for user 5, only
		// results whose UserId is 5 are deleted.
		var dbSelector = new DbSelector(_dbContext);
		var qcUserTestDao = dbSelector.QCUserTestDao;

		var userTests = qcUserTestDao.FindAll().Where(x => x.UserId == id);
		foreach (var x in userTests)
		{
			qcUserTestDao.Delete(x.Id);
		}
	}

	public IEnumerable<QCUser> FindAll()
	{
		using var db = new LiteDatabase(_connectionString);
		var qcUsers = db.GetCollection<QCUser>();

		// Listed before disposal, since the database closes when the method returns.
		var users = qcUsers.FindAll().ToList();
		return users;

	}

	public QCUser FindById(int id)
	{
		using var db = new LiteDatabase(_connectionString);
		var qcUsers = db.GetCollection<QCUser>();

		// Null when no user has this id.
		return qcUsers.FindById(id);
	}

	public bool Update(QCUser entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		using var db = new LiteDatabase(_connectionString);
		var qcUsers = db.GetCollection<QCUser>();

		// False when no stored user has the entity's Id.
		var update = qcUsers.Update(entity);
		return update;
	}
}
