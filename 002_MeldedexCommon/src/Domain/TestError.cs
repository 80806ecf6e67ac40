/*
 * A logged test error for a device, with its time and message and optional temperature, humidity
 * and pressure readings.
 */
namespace Meldedex.Common.Domain
{
    public class TestError
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public DateTime ErrorDateTime { get; set; }
        public string ErrorMessage { get; set; }
        public float? Humidity { get; set; }
        public float? Pressure { get; set; }
        public float? Temperature { get; set; }
    }
}
