using Meldedex.Common;
using Meldedex.Common.Breath;
using Meldedex.Common.Db;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Device;
using Meldedex.Device.Enums;

namespace Meldedex.Sdk
{
    /// <summary>
    /// Idle is the default value of this enum.
    /// </summary>
    public enum MeldedexState
    {
        Idle,
        Testing,
        Training,
        Purging,
        Analyzing
    }

    /// <summary>
    /// None is the default value, so an unset test type is never mistaken for a real test.
    /// </summary>
    public enum TestType
    {
        None,
        SixSecond,
        TenSecond,
        Training,
        QualityControl
    }

    /// <summary>
    /// This is the control surface for one connected device. Results and errors arrive through the
    /// events, not through the Task results.
    /// </summary>
    public interface IMeldedex
    {
        MeldedexProperties Properties { get; }
        MeldedexState State { get; }
        IDevice Device { get; }
        bool ReadyForTest { get; }

        /// <summary>
        /// The caller sets this flag to record that the connect notification has already been
        /// handled.
        /// </summary>
        bool OnConnectNotificationTreated { get; set; }

        /// <summary>
        /// Some devices can fail to measure nitric oxide levels during startup.
        /// This flag returns true if a problem was reported from the device. 
        /// </summary>
        bool NOSensorErrorOnConnect { get; }

        /// <summary>
        /// The returned bool reports whether the command was accepted.
        /// </summary>
        Task<bool> StartTestAsync(TestType testType);
        Task<bool> StopTest();
        Task<bool> UpdateDeviceInfo();
        Task<bool> UpdateEnvironmentalInfo();
        MeldedexState CheckDeviceBeforeTest();

        Task<bool> ToggleQC(bool enable);

        Task<bool> SubmitLicense(string license);
        Task<bool> UpdateCredit();
        bool CanPerformTests();
        Task<bool> StartDownloadLogs();
        void StopDownloadingLogs();
        /// <summary>
        /// Both validity calls change the quality-control validity period on the device.
        /// </summary>
        Task<bool> ExtendQCValidityPeriod();
        Task<bool> ResetQCValidityPeriod();

        event EventHandler<MeldedexEventTestStartedArgs> TestStarted;
        event EventHandler<MeldedexEventTestFlowRateArgs> TestFlowRate;
        event EventHandler<MeldedexEventTestCompletedArgs> TestCompleted;
        event EventHandler<MeldedexEventErrorArgs> MeldedexError;
        event EventHandler<MeldedexEventErrorArgs> LicenseError;
        event EventHandler<MeldedexEventArgs> MeldedexUpdated;
        event EventHandler<MeldedexEventLogReceivedArgs> LogReceived;
    }
}
