/*
 * Runs quality control for the connected device. QC users are created against the device's QC row,
 * and their tests are scored by QCTestAnalyzer. A user's status and target score are recomputed
 * from their positive tests until the user qualifies, after which positive tests by that user
 * extend or reset the device's QC validity period. Device QC rows come from the shared
 * QCDeviceCacheService, so a status written to a cached row is seen by every later lookup for that
 * serial. User and test queries load whole tables and filter in memory.
 */
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services.Cache;
using Meldedex.App.WPF.Services.PopUp;
using Meldedex.Common;
using Meldedex.Common.Constants;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.DataAccess;
using Meldedex.Device.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Meldedex.App.WPF.Services.QualityControl
{
    /// <summary>
    /// Quality-control service. It reads and writes QC devices, users and tests through DAOs, and
    /// reaches the connected device through the static MeldedexService.sdk rather than an injected
    /// SDK.
    /// </summary>
    public class QualityControlService : IQualityControl
    {
        /// <summary>
        /// Both constructors fill these three DAOs from one DbSelector; the other members use them,
        /// except for the username update.
        /// </summary>
        private readonly IDao<DomainQCDevice> _qcDeviceDao;
        private readonly IDao<QCUser> _qcUserDao;
        private readonly IDao<QCUserTest> _qcUserTestDao;

        /// <summary>
        /// Builds its own DbSelector over DbContext.Instance; the other constructor takes one from
        /// the caller.
        /// </summary>
        public QualityControlService()
        {
            IDbContext dbContext = DbContext.Instance;
            var dbSelector = new DbSelector(dbContext);
            _qcDeviceDao = dbSelector.QCDeviceDao;
            _qcUserDao = dbSelector.QCUserDao;
            _qcUserTestDao = dbSelector.QCUserTestDao;
        }

        public QualityControlService(IDbSelector dbSelector)
        {
            _qcDeviceDao = dbSelector.QCDeviceDao;
            _qcUserDao = dbSelector.QCUserDao;
            _qcUserTestDao = dbSelector.QCUserTestDao;
        }

        public List<DomainQCDevice> GetQualityControlDevices()
        {
            return _qcDeviceDao.FindAll().ToList();
        }

        public List<QCUserTest> GetQualityControlTests()
        {
            return _qcUserTestDao.FindAll().ToList();
        }

        /// <summary>
        /// By default, only positive tests are attached to each user. Each user's DeviceId must
        /// resolve to a QC device row, because its SerialNumber is read without a null check. The
        /// whole test table is loaded again for every user. A user without tests still gets an
        /// empty test list but no LastTestDateTime.
        /// </summary>
        public List<QualityControlUser> GetQualityControlUsersAndTests(bool includeNegativeTests = false)
        {
            var users = _qcUserDao.FindAll();

            var qualityControlUsers = new List<QualityControlUser>();
            foreach (var user in users)
            {
                var device = _qcDeviceDao.FindById(user.DeviceId);

                var qualityControlUser = new QualityControlUser
                {
                    UserId = user.Id,
                    DeviceSerialNumber = device.SerialNumber,
                    QualityControlUserName = user.UserName,
                    LastUserStatus = user.Status,
                };
                qualityControlUsers.Add(qualityControlUser);

                List<QCUserTest> tests;
                if (!includeNegativeTests)
                {
                    tests = _qcUserTestDao.FindAll().Where(x => x.UserId == user.Id && x.TestType == QualityControlTestType.Positive).ToList();
                }
                else
                {
                    tests = _qcUserTestDao.FindAll().Where(x => x.UserId == user.Id).ToList();
                }

                var qualityControlUserTests = new List<QualityControlUserTest>();
                qualityControlUser.QualityControlUserTests = qualityControlUserTests;

                if (!tests.Any())
                {
                    continue;
                }

                // The descending order only serves to pick the latest date; the tests below are
                // added in the DAO's order.
                var lastTests = tests.OrderByDescending(x => x.TestDateTime);
                qualityControlUser.LastTestDateTime = lastTests.First().TestDateTime;

                foreach (var test in tests)
                {
                    var qualityControlUserTest = new QualityControlUserTest
                    {
                        Id = test.Id,
                        Score = test.Score,
                        TestStatus = test.Result,
                        TestDateTime = test.TestDateTime,
                        TestType = test.TestType,
                        DeviceType = test.DeviceType
                    };

                    qualityControlUserTests.Add(qualityControlUserTest);
                }
            }

            return qualityControlUsers;
        }

        /// <summary>
        /// The comparison ignores case, so "Alice" and "alice" count as duplicates, while
        /// GetQCUserByName matches case-sensitively.
        /// </summary>
        public bool IsQCUserDuplicate(string qcUserName)
        {
            return _qcUserDao.FindAll().FirstOrDefault(x => x.UserName.Equals(qcUserName, StringComparison.OrdinalIgnoreCase)) != null;
        }

        /// <summary>
        /// Throws ArgumentException when no device with a serial number is connected. The device's
        /// QC row is found or created through the cache first. The new user starts as
        /// ConditionallyQualified, and duplicate names are not checked here.
        /// </summary>
        public int CreateQualityControlUser(string userName)
        {
            IMeldedex? meldedex = MeldedexService.sdk.Meldedex;
            if (meldedex == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            MeldedexProperties meldedexData = meldedex.Properties;
            if (meldedexData.SerialNumber == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            string serialNumber = meldedexData.SerialNumber;

            DomainQCDevice qcDevice = QCDeviceCacheService.Instance.GetDeviceBySerialNumber(serialNumber);

            var qcUser = new QCUser(userName)
            {
                DeviceId = qcDevice.Id,
                DateCreated = DateTime.Now,
                Status = QualityControlUserStatus.ConditionallyQualified
            };
            return _qcUserDao.Create(qcUser);
        }

        /// <summary>
        /// Uses a fresh DbSelector rather than the injected DAO. The replacement record keeps the
        /// user's creation date, device, status and target score. Returns false when no user has
        /// this id.
        /// </summary>
        public bool UpdateQualityControlUserUsername(int id, string username)
        {
            var dbSelector = new DbSelector(DbContext.Instance);
            IDao<QCUser> qcUserDao = dbSelector.QCUserDao;
            QCUser? user = qcUserDao.FindById(id);
            if (user == null)
                return false;
            var qcUser = new QCUser(username)
            {
                DateCreated = user.DateCreated,
                DeviceId = user.DeviceId,
                Status = user.Status,
                TargetTestScore = user.TargetTestScore,
                Id = id
            };
            // Because Id is set to the existing id, Update replaces that row instead of adding
            // one.
            return qcUserDao.Update(qcUser);
        }

        /// <summary>
        /// The test is stored before the user's status is recomputed, so the recomputation includes
        /// it. A user promoted to Qualified by this very test passes the check at the end in the
        /// same call, which then extends or resets the device's validity period.
        /// </summary>
        public int SaveQualityControlTest(string qcUserName, int score, QualityControlTestType testType)
        {

            IMeldedex? meldedex = MeldedexService.sdk.Meldedex;
            if (meldedex == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            MeldedexProperties meldedexData = meldedex.Properties;
            if (meldedexData.SerialNumber == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            string serialNumber = meldedexData.SerialNumber;

            // Throws InvalidOperationException from First when no user has exactly this name.
            QCUser qcUser = GetQCUserByName(qcUserName);
            DomainQCDevice qcDevice = QCDeviceCacheService.Instance.GetDeviceBySerialNumber(serialNumber);
            var qcTest = new QCUserTest
            {
                UserId = qcUser.Id,
                DeviceId = qcDevice.Id,
                TestDateTime = DateTime.Now,
                Score = score,
                TestType = testType,
                DeviceType = MeldedexService.sdk.deviceInfo.Type
            };
            //QCTest Result
            IQCTestAnalyzer qcTestAnalyzer = new QCTestAnalyzer();
            // The result is judged against the target score as it stands before this call; a
            // target set below applies only to later tests.
            TestResult qcTestResult = qcTestAnalyzer.GetQCTestResult(qcTest, qcUser.TargetTestScore);
            qcTest.Result = qcTestResult;
            int rows = _qcUserTestDao.Create(qcTest);

            if (qcUser.Status != QualityControlUserStatus.Qualified)
            {
                var qcUserTests = _qcUserTestDao.FindAll().Where(x => x.UserId == qcUser.Id && x.TestType == QualityControlTestType.Positive).ToList();

                IQCTestAnalyzer testAnalyzer = new QCTestAnalyzer();
                QualityControlUserStatus newQcUserStatus = testAnalyzer.GetQCUserStatus(qcUserTests);
                if (newQcUserStatus == QualityControlUserStatus.Qualified)
                {
                    // This block only runs for users who were not Qualified, so a new Qualified
                    // status always differs from the old one, and the new target score is always
                    // saved by the Update below.
                    qcUser.TargetTestScore = testAnalyzer.GetTargetTestScore(qcUserTests);
                }
                if (newQcUserStatus != qcUser.Status)
                {
                    qcUser.Status = newQcUserStatus;
                    _qcUserDao.Update(qcUser);
                }
            }
            // Only positive tests by qualified users touch the device: a Pass extends the validity
            // period, and any other result resets it.
            if (qcUser.Status == QualityControlUserStatus.Qualified && testType == QualityControlTestType.Positive)
            {
                if (qcTestResult == TestResult.Pass)
                {
                    meldedex.ExtendQCValidityPeriod();
                }
                else
                {
                    meldedex.ResetQCValidityPeriod();
                }
            }
            return rows;
        }

        /// <summary>
        /// Counts positive tests on this device from midnight today up to and including midnight
        /// tomorrow. Because the check uses equality, a count above MaxDailyQCTestsPerDevice
        /// returns false. The cache call creates a QC device row if none exists for the serial.
        /// </summary>
        public bool MaxDailyQualityControlTestsReached()
        {
            var serialNumber = MeldedexService.sdk.Meldedex?.Properties?.SerialNumber;
            if (serialNumber == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            var cache = QCDeviceCacheService.Instance;
            var deviceId = cache.GetDeviceBySerialNumber(serialNumber).Id;
            var startOfToday = DateTime.Today;
            var dayEndToday = DateTime.Today.AddDays(1);
            var qcTestAmountForToday = _qcUserTestDao.FindAll().Count(x => x.TestType == QualityControlTestType.Positive &&
                                                                           x.DeviceId == deviceId &&
                                                                           x.TestDateTime >= startOfToday &&
                                                                           x.TestDateTime <= dayEndToday);
            return qcTestAmountForToday == Consts.MaxDailyQCTestsPerDevice;
        }

        /// <summary>
        /// Returns true when the user has no positive test. Otherwise, it compares the hours since
        /// the latest positive test with QCUserTestTimeoutMinHours; because of the &gt;=, a test
        /// exactly that many hours old already allows the next one.
        /// </summary>
        public bool IsTimeToConductNextQualityControlTest(string qcUserName)
        {
            QCUser user = GetQCUserByName(qcUserName);
            var maxDateTimeTest = _qcUserTestDao.FindAll().Where(x => x.UserId == user.Id && x.TestType == QualityControlTestType.Positive).MaxBy(x => x.TestDateTime);
            if (maxDateTimeTest == null)
            {
                return true;
            }

            TimeSpan datesDifference = DateTime.Now - maxDateTimeTest.TestDateTime;
            return datesDifference.TotalHours >= Consts.QCUserTestTimeoutMinHours;
        }

        /// <summary>
        /// Copies the device's reported QC status onto its cached QC device row and saves it.
        /// Returns Disabled without touching the database if the device, serial or status is missing.
        /// </summary>
        public QCStatus GetDeviceStatus()
        {
            //if no device or serial number
            if (MeldedexService.sdk.Meldedex == null)
            {
                return QCStatus.Disabled;
            }

            MeldedexProperties properties = MeldedexService.sdk.Meldedex.Properties;

            string? serialNumber = properties.SerialNumber;
            if (serialNumber == null)
            {
                return QCStatus.Disabled;
            }

            QCStatus? qcStatus = properties.QCStatus;
            if (qcStatus is null)
            {
                return QCStatus.Disabled;
            }

            // A newly created row starts as Disabled and is overwritten at once with the device's
            // status, both in the shared cached object and in the database.
            DomainQCDevice qcDevice = QCDeviceCacheService.Instance.GetDeviceBySerialNumber(serialNumber);
            qcDevice.QCStatus = qcStatus.Value;
            _qcDeviceDao.Update(qcDevice);

            return qcDevice.QCStatus;
        }

        public string GetDeviceSerialNumber()
        {
            // Returns an empty string when no device or serial number is present.
            return MeldedexService.sdk.Meldedex?.Properties.SerialNumber ?? string.Empty;
        }

        /// <summary>
        /// Returns true when no device is connected. A connected device without a serial is
        /// compared as "", and an id with no row gives null, which never equals that serial.
        /// </summary>
        public bool IsCurrentDevice(int deviceId)
        {
            MeldedexProperties? deviceProperties = MeldedexService.sdk.Meldedex?.Properties;
            if (deviceProperties is null) return true;

            string deviceSerialNumber = deviceProperties.SerialNumber ?? string.Empty;

            DomainQCDevice? device = _qcDeviceDao.FindById(deviceId);
            return device?.SerialNumber == deviceSerialNumber;
        }

        /// <summary>
        /// These three deletes pass the id straight to their DAO and return its result.
        /// </summary>
        public bool DeleteDevice(int deviceId) => _qcDeviceDao.Delete(deviceId);

        public bool DeleteUser(int userId) => _qcUserDao.Delete(userId);

        public bool DeleteTest(int testId) => _qcUserTestDao.Delete(testId);

        /// <summary>
        /// The stored status changes only after the device accepts the toggle. Enabling re-reads
        /// the status from the device, which also saves it. Disabling stores Disabled. Device info is
        /// refreshed last.
        /// </summary>
        public async Task<bool> ToggleQCStatus(bool enableQc)
        {
            IMeldedex? meldedex = MeldedexService.sdk.Meldedex;
            if (meldedex?.Properties.SerialNumber == null)
            {
                LoggerService.LogWarning("Current Meldedex instance is null. Cannot change Quality Control settings.");
                return false;
            }

            var success = await meldedex.ToggleQC(enableQc);
            if (success)
            {
                LoggerService.LogInfo("Quality Control setting updated successfully.");
                DomainQCDevice qcDevice = QCDeviceCacheService.Instance.GetDeviceBySerialNumber(meldedex.Properties.SerialNumber);
                // When enabling, GetDeviceStatus reads the properties as they are before
                // UpdateDeviceInfo runs, and it already saves the row, so the row is written
                // twice.
                QCStatus latestStatus = enableQc ? GetDeviceStatus() : QCStatus.Disabled;
                qcDevice.QCStatus = latestStatus;
                _qcDeviceDao.Update(qcDevice);
                await meldedex.UpdateDeviceInfo();
            }
            else
            {
                LoggerService.LogError("Failed to update Quality Control setting.");
            }

            return success;
        }

        public int GetHoursToExpiry()
        {
            // Returns -1 when no device is connected.
            return MeldedexService.sdk.Meldedex?.Properties.QCHoursUntilExpiration ?? -1;
        }

        /// <summary>
        /// Determines if two qualified users have failed consecutive tests.
        /// If only a single user has test records, false will be returned.
        /// There must be at least two qualified users before true can be returned.
        /// </summary>
        /// <returns>true if two or more qualified users have failed consecutive tests, otherwise false.</returns>
        public bool HaveTwoQualifiedUsersConsecutivelyFailed()
        {
            List<QCUser> qualifiedUsers = _qcUserDao.FindAll().Where(x => x.Status == QualityControlUserStatus.Qualified)
                .ToList();
            if (qualifiedUsers.Count < 2)
            {
                return false;
            }

            IEnumerable<int> qualifiedUserIds = qualifiedUsers.Select(x => x.Id);
            List<QCUserTest> qualifiedUsersTests = _qcUserTestDao.FindAll().Where(x => qualifiedUserIds.Contains(x.UserId) && x.TestType == QualityControlTestType.Positive)
                .OrderByDescending(x => x.TestDateTime).ToList();
            if (qualifiedUsersTests.Count < 2)
            {
                return false;
            }

            // The tests are sorted newest first, so this pairs the newest test with the newest
            // test by any other qualified user. For example, A fails at 10:00, A passes at 9:00
            // and B fails at 8:00: the 10:00 and 8:00 tests are compared, both fail, and the
            // result is true. Qualification is judged by the users' current status.
            QCUserTest mostRecentTest = qualifiedUsersTests.First();
            QCUserTest? secondMostRecentTestByAnotherUser = qualifiedUsersTests.FirstOrDefault(x => x.UserId != mostRecentTest.UserId);
            if (secondMostRecentTestByAnotherUser is null)
            {
                return false;
            }

            // return true if both tests were failures
            return mostRecentTest.Result == TestResult.Fail && secondMostRecentTestByAnotherUser.Result == TestResult.Fail;
        }

        /// <summary>
        /// First throws InvalidOperationException when nothing matches, and object.Equals on
        /// strings compares ordinally and case-sensitively.
        /// </summary>
        public QCUser GetQCUserByName(string qcUserName)
        {
            var qualityControlUsers = _qcUserDao.FindAll();
            return qualityControlUsers.First(x => Equals(x.UserName, qcUserName));
        }
    }
}
