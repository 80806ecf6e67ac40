/*
 * Maps a device serial number to its device row. It looks first in an in-memory dictionary, then
 * in the database, and creates the row only when both miss. Rows that are found or created are
 * added to the dictionary, so later lookups for the same serial skip the database. One shared
 * instance is built from MeldedexService.Db on first access, and the internal setter can replace
 * it.
 */
using Meldedex.App.WPF.Services.SoftwareVersion;
using Meldedex.Common.Domain;
using Meldedex.DataAccess;
using System.Globalization;

namespace Meldedex.App.WPF.Services.Cache
{
    public class DeviceCacheService
    {
        private static DeviceCacheService? _instance;
        private readonly IDao<DomainDevice> _deviceDao;
        /// <summary>
        /// Keyed by serial number. On this path a key is only added after the cache lookup has
        /// missed, so Dictionary.Add does not meet an existing key here.
        /// </summary>
        private readonly Dictionary<string, DomainDevice> _devices = new();
        
        internal DeviceCacheService(IDbSelector dbSelector)
        {
            _deviceDao = dbSelector.DeviceDao;
        }

        public static DeviceCacheService Instance
        {
            get
            {
                _instance ??= new DeviceCacheService(MeldedexService.Db);
                return _instance;
            }

            internal set => _instance = value;
        }

        /// <summary>
        /// The firmware version is used only when a row has to be created; a cached or stored row
        /// keeps its own version.
        /// </summary>
        public DomainDevice GetDeviceBySerialNumber(string serialNumber, string firmwareVersion)
        {
            //check cache
            var device = TryGettingFromCache(serialNumber);
            //check db
            device ??= TryGettingFromDatabase(serialNumber);
            //create device
            device ??= CreateDeviceInDbAndAddToCache(serialNumber, firmwareVersion);

            return device;
        }

        private DomainDevice? TryGettingFromCache(string serialNumber)
        {
            _devices.TryGetValue(serialNumber, out DomainDevice? domainDevice);
            return domainDevice;
        }

        private DomainDevice? TryGettingFromDatabase(string serialNumber)
        {
            // Loads every device row and takes the first one whose serial matches exactly, so if
            // the table holds duplicate serials, the DAO's order decides which row is used.
            DomainDevice? device = _deviceDao.FindAll().FirstOrDefault(x => x.DeviceSerialNumber == serialNumber);
            if (device != null)
            {
                _devices.Add(serialNumber, device);
            }
            return device;
        }

        private DomainDevice CreateDeviceInDbAndAddToCache(string serialNumber, string firmwareVersion)
        {
            DomainDevice domainDevice = CreateDevice(serialNumber, firmwareVersion);
            // The row is added to the cache whatever Create returns.
            _deviceDao.Create(domainDevice);
            _devices.Add(serialNumber, domainDevice);
            return domainDevice;
        }

        private static DomainDevice CreateDevice(string serialNumber, string firmwareVersion)
        {
            // Parsed with the invariant culture, so "2.5" reads as 2.5 even where the local
            // decimal separator is a comma. A string that is not a number makes float.Parse throw
            // before anything is saved.
            return new DomainDevice
            {
                FirmwareVersion = float.Parse(firmwareVersion, CultureInfo.InvariantCulture.NumberFormat),
                DeviceSerialNumber = serialNumber,
                SoftwareVersion = SoftwareVersionService.Instance.GetSoftwareVersion()
            };
        }
    }
}
