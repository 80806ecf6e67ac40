/*
 * Tells data access objects which backend to use and where.
 */
namespace Meldedex.DataAccess;

public interface IDbContext
{
	DatabaseType DatabaseType { get; }

	string ConnectionString { get; }
}
