/*
 * Names the storage backends a database context can be set to hold.
 */
namespace Meldedex.DataAccess;

public enum DatabaseType
{
	LiteDb,
	/// <summary>
	/// DbSelector rejects this value with NotImplementedException.
	/// </summary>
	SQL
}
