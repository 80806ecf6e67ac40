/*
 * Builds one data access object of each kind from a single context and hands them out through
 * IDbSelector. The delete helpers in the QC data access objects create their own selector from
 * their stored context to reach the related objects.
 */
using Meldedex.Common.Domain;

namespace Meldedex.DataAccess;

public class DbSelector : IDbSelector
{
	public DbSelector (IDbContext dbContext)
	{
		// Only LiteDb is supported, so a context set to SQL fails here before any data access
		// object exists.
		if (dbContext.DatabaseType != DatabaseType.LiteDb)
		{
			throw new NotImplementedException($"App not set up to use database type: {dbContext.DatabaseType}");
		}

		this.DeviceDao = new DeviceDao(dbContext);
		this.TestDao = new TestDao(dbContext);
		this.TestErrorDao = new TestErrorDao(dbContext);
		this.QCUserDao = new QCUserDao(dbContext);
		this.QCUserTestDao = new QCUserTestDao(dbContext);
		this.QCDeviceDao = new QCDeviceDao(dbContext);
	}

	public IDao<DomainDevice> DeviceDao { get; }

	public IDao<Test> TestDao { get; }

	public IDao<TestError> TestErrorDao { get; }

	public IDao<QCUser> QCUserDao { get; }

	public IDao<QCUserTest> QCUserTestDao { get; }

	public IDao<DomainQCDevice> QCDeviceDao { get; }
}
