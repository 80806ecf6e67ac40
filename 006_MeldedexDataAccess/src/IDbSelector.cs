/*
 * Exposes one data access object for each stored entity type.
 */
using Meldedex.Common.Domain;

namespace Meldedex.DataAccess;

public interface IDbSelector
{
	IDao<DomainDevice> DeviceDao { get; }

	IDao<Test> TestDao { get; }

	IDao<TestError> TestErrorDao { get; }

	IDao<QCUser> QCUserDao { get; }

	IDao<QCUserTest> QCUserTestDao { get; }

	IDao<DomainQCDevice> QCDeviceDao { get; }
}
