namespace Meldedex.Common.Constants
{    
    /// <summary>
    /// Shared thresholds and limits for QC rules and the gauge.
    /// </summary>
    public class Consts
    {
        /// <summary>The lower bound of the negative control threshold</summary>
        public const int NegativeControlThresholdMin = -4;

        /// <summary>The upper bound of the negative control threshold</summary>
        public const int NegativeControlThresholdMax = 4;

        /// <summary>The lower bound of the positive test threshold</summary>
        public const int PositiveTestThresholdMin = 5;

        /// <summary>The upper bound of the positive test threshold</summary>
        public const int PositiveTestThresholdMax = 40;

        /// <summary>The period of time AFTER first test in which 
        /// a quality control user can elapse to reach accreditation (in hours) </summary>
        public const int QCUserQualificationPeriodInHours = 192;

        /// <summary>The range in which the score must land in on the first 2 QC test to grant accreditation </summary>
        public const int QCUserQualificationScoreRange = 10;

        /// <summary>The number of QC tests a quality control user must perform to reach accreditation</summary>
        public const int QualifyingTestCount = 3;

        /// <summary>
        /// The time in hours after which a Quality control user qualification test will timeout if it lags a value is waiting on
        /// </summary>
        public const int QCUserTestTimeoutMinHours = 16;

        /// <summary>The time a QC status is valid until refreshing by using a valid negative test</summary>
        public const int DeviceQCExpiryPeriodInHours =  24;
        
        /// <summary>
        /// The Maximum number of QC tests that can be entered in a day, successful or not
        /// </summary>
        public const int MaxDailyQCTestsPerDevice = 4;
        
        
        /// <summary>
        /// The green band of BreathGaugeValues, 2.8 to 3.2.
        /// </summary>
        public static readonly float GaugeDataLow = BreathGaugeValues.GreenBottom; 
        public static readonly float GaugeDataHigh = BreathGaugeValues.GreenTop; 
    }
}
