/*
 * Common create, read, update and delete contract, keyed by integer ids.
 */
namespace Meldedex.DataAccess;

public interface IDao<T>
{
	int Create(T entity);

	bool Delete(int id);

	IEnumerable<T> FindAll();

	T? FindById(int id);

	bool Update(T entity);
}

/// <summary>
/// Adds a lookup of records by the device they belong to.
/// </summary>
public interface IDeviceRelatedDao<T> : IDao<T>
{
	IEnumerable<T> FindByDeviceId(int deviceId);
}
