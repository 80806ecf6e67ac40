/*
 * Records breath test results and test errors against the connected device. Both save methods
 * first resolve the device's database row through GetDeviceFromCache. That helper reads the SDK's
 * current device properties and passes the serial number and firmware version to the shared
 * DeviceCacheService. A test record takes its QC status from the injected quality-control service
 * at the moment of saving. An error record takes its message from NavigationServiceContext, and
 * its humidity, temperature and pressure from the same property snapshot used for the device
 * lookup.
 */
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services.Cache;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.Common;
using Meldedex.Common.Domain;
using Meldedex.DataAccess;
using Meldedex.Device.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.Services.BreatheTest
{
    public class BreathTestService : IBreathTestService
    {
        private readonly IQualityControl _qcService;
        private readonly IMeldedexSdk _meldedexSdk;
        private readonly IDbSelector _dbSelector;
        
        public BreathTestService(IQualityControl qcService, IMeldedexSdk meldedexSdk, IDbSelector dbSelector)
        {
            _qcService = qcService;
            _meldedexSdk = meldedexSdk;
            _dbSelector = dbSelector;
        }

        /// <summary>
        /// Returns whatever TestDao.Create returns. The test type is stored as its resource string
        /// and the device type as the ToString text of the SDK's device info. Any exception from
        /// GetDeviceFromCache propagates before anything is written.
        /// </summary>
        public int SaveBreathTestInDb(int score, TestType testType)
        {
            DomainDevice device = GetDeviceFromCache(out MeldedexProperties _);
            var test = new Test(testType.ToResourceString(), _meldedexSdk.deviceInfo.Type.ToString())
            {
                DeviceId = device.Id,
                TestDateTime = DateTime.Now,
                Score = score,
                QCStatus = _qcService.GetDeviceStatus()
            };
            return _dbSelector.TestDao.Create(test);
        }

        public int SaveTestErrorToDb() 
        {
            // NavigationServiceContext.Error_message is read when this runs, so it must already
            // hold the message to store.
            LoggerService.LogDebug("TestErrorView - Saving test error to database.");
            var device = GetDeviceFromCache(out var properties);
            var testError = new TestError
            {
                DeviceId = device.Id,
                ErrorDateTime = DateTime.Now,
                ErrorMessage = NavigationServiceContext.Error_message,
                Humidity = properties.Humidity,
                Temperature = properties.Temperature,
                Pressure = properties.Pressure
            };
            var result = _dbSelector.TestErrorDao.Create(testError);
            LoggerService.LogDebug("TestErrorView - Test error saved.");
            return result;
        }

        /// <summary>
        /// Throws ArgumentException when no device is connected, or when its serial number, major
        /// firmware version or minor firmware version is missing. The firmware string joins major
        /// and minor with a dot, so 2 and 5 give "2.5". That string only matters when the cache has
        /// to create a new device row, because an existing row is returned as stored.
        /// </summary>
        private DomainDevice GetDeviceFromCache(out MeldedexProperties properties)
        {
            if (_meldedexSdk.Meldedex == null)
            {
                throw new ArgumentException("Not connected to device");
            }
            properties = _meldedexSdk.Meldedex.Properties;
            if (properties.SerialNumber == null)
            {
                throw new ArgumentException("Not connected to device");
            }

            string serialNumber = properties.SerialNumber;
            int? firmwareVersionMajor = properties.FirmwareVersionMajor;
            if (firmwareVersionMajor is null)
            {
                throw new ArgumentException("Firmware Version is null");
            }

            int? firmwareVersionMinor = properties.FirmwareVersionMinor;
            if (firmwareVersionMinor is null)
            {
                throw new ArgumentException("Firmware Version is null");
            }

            string firmwareVersion = $"{firmwareVersionMajor}.{firmwareVersionMinor}";

            return DeviceCacheService.Instance.GetDeviceBySerialNumber(serialNumber, firmwareVersion);
        }
    }
}
