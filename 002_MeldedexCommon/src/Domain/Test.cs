/*
 * A test record whose constructor requires both the test type and the device type, which are kept
 * as plain strings; it also holds the device id, time, score and QC status.
 */
using Meldedex.Common.Enums;

namespace Meldedex.Common.Domain
{
    public class Test
    {
        public Test(string testType, string deviceType)
        {
            TestType = testType;
            DeviceType = deviceType;
        }
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string TestType { get; set; }
        public DateTime TestDateTime { get; set; }
        public int Score { get; set; }
        public QCStatus QCStatus { get; set; }
        public string DeviceType { get; set; }
    }
}
