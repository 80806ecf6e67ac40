/*
 * Supplies the connection string and backend type that every data access object reads. The first
 * read of Instance builds them from the LiteDbFileName app setting; later reads return that same
 * object until the internal setter replaces it.
 */
using System.Configuration;

namespace Meldedex.DataAccess;

public class DbContext : IDbContext
{
	internal DbContext(string connectionString, DatabaseType databaseType)
	{
		this.ConnectionString = connectionString;
		this.DatabaseType = databaseType;
	}

	private static IDbContext _instance;

	public static IDbContext Instance
	{
		get
		{
			if (_instance == null)
			{
				// A missing setting gives null, and expanding null throws ArgumentNullException.
				string filename = ConfigurationManager.AppSettings["LiteDbFileName"];

				string databaseFilePath = Environment.ExpandEnvironmentVariables(filename);
				string folder = Path.GetDirectoryName(databaseFilePath);
				// A bare file name such as "data.db" has no folder part, so nothing is created and
				// the file opens relative to the working directory.
				if (!String.IsNullOrEmpty(folder))
				{
					Directory.CreateDirectory(folder);
				}

				// Shared mode makes LiteDB open and close the file around each operation instead
				// of holding it open.
				string connectionString = $"Filename={databaseFilePath}; Connection=Shared";

				_instance = new DbContext(connectionString, DatabaseType.LiteDb);
			}

			return _instance;
		}

		// For testing
		internal set => _instance = value;
	}

	public string ConnectionString { get; }

	public DatabaseType DatabaseType { get; }
}
