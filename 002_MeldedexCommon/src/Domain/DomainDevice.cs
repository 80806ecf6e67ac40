/*
 * Device record with its identifier, serial number, optional firmware version and software version
 * string.
 */
namespace Meldedex.Common.Domain
{
    public class DomainDevice
    {
        public int Id { get; set; }
        public string DeviceSerialNumber { get; set; }
        public float? FirmwareVersion { get; set; }
        public string SoftwareVersion { get; set; }
    }
}
