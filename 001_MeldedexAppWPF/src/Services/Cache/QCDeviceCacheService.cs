using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.DataAccess;

namespace Meldedex.App.WPF.Services.Cache
{
    /// <summary>
    /// Same cache, then database, then create lookup as DeviceCacheService, but for QC device rows.
    /// Instance is built from MeldedexService.Db when the type is first used.
    /// </summary>
    public class QCDeviceCacheService
    {
        /// Singleton instance
        public static QCDeviceCacheService Instance { get; internal set; } = new QCDeviceCacheService(MeldedexService.Db);

        private readonly IDao<DomainQCDevice> _qcDeviceDao;
        private readonly Dictionary<string, DomainQCDevice> _devices = new();

        internal QCDeviceCacheService(IDbSelector dbSelector)
        {
            _qcDeviceDao = dbSelector.QCDeviceDao;
        }

        public DomainQCDevice GetDeviceBySerialNumber(string serialNumber)
        {
            //check cache
            DomainQCDevice? qcDevice = TryGettingFromCache(serialNumber);
            //check db
            qcDevice ??= TryGettingFromDatabase(serialNumber);
            //create device
            qcDevice ??= CreateDeviceInDbAndAddToCache(serialNumber);

            return qcDevice;
        }

        private DomainQCDevice? TryGettingFromCache(string serialNumber)
        {
            _devices.TryGetValue(serialNumber, out DomainQCDevice? domainDevice);
            return domainDevice;
        }

        private DomainQCDevice? TryGettingFromDatabase(string serialNumber)
        {
            DomainQCDevice? device = _qcDeviceDao.FindAll().FirstOrDefault(x => x.SerialNumber == serialNumber);
            if (device != null)
            {
                // Every caller gets the same object, so changes made to it, such as QCStatus in
                // QualityControlService, also show in the cache.
                _devices.Add(serialNumber, device);
            }
            return device;
        }

        private DomainQCDevice CreateDeviceInDbAndAddToCache(string serialNumber)
        {
            // New rows start as Disabled until GetDeviceStatus or ToggleQCStatus overwrites
            // QCStatus.
            DomainQCDevice qcDevice = new()
            {
                SerialNumber = serialNumber,
                QCStatus = QCStatus.Disabled
            };
            _qcDeviceDao.Create(qcDevice);
            _devices.Add(serialNumber, qcDevice);
            return qcDevice;
        }
    }
}
