/*
 * Event argument classes that each carry one value from the SDK to its listeners: a Meldedex, a
 * started test type, a flow reading with seconds left, a score, an error code or a log line.
 * MeldedexInfo wraps a found device's DeviceInfo. Every value is set once in the constructor and
 * is read-only after that.
 */
using Meldedex.Device.Enums;

namespace Meldedex.Sdk;

public class MeldedexEventArgs : EventArgs
{
    public MeldedexEventArgs(IMeldedex meldedex)
    {
        Meldedex = meldedex;
    }

    public IMeldedex Meldedex { get; }
}

public class MeldedexEventTestStartedArgs : EventArgs
{
    public MeldedexEventTestStartedArgs(TestType testType)
    {
        TestType = testType;
    }

    public TestType TestType { get; }
}

public class MeldedexEventTestFlowRateArgs : EventArgs
{
    public MeldedexEventTestFlowRateArgs(float rate, int timeRemaining)
    {
        Rate = rate;
        TimeRemaining = timeRemaining;
    }

    public float Rate { get; }

    /// <summary>
    /// Seconds left in the breath.
    /// </summary>
    public int TimeRemaining { get; }
}

public class MeldedexEventTestCompletedArgs : EventArgs
{
    public MeldedexEventTestCompletedArgs(short score)
    {
        Score = score;
    }

    /// <summary>
    /// The result in ppb.
    /// </summary>
    public short Score { get; }
}

public class MeldedexEventErrorArgs : EventArgs
{
    public MeldedexEventErrorArgs(int errorCode)
    {
        ErrorCode = errorCode;
    }

    public int ErrorCode { get; }
}

public class MeldedexEventLogReceivedArgs : EventArgs
{
    public MeldedexEventLogReceivedArgs(string log)
    {
        Log = log;
    }

    public string Log { get; }
}

/// <summary>
/// A device that scanning has found.
/// </summary>
public class MeldedexInfo
{
    /// <summary>
    /// DeviceInfo is a class, so this keeps a reference and later changes to that object show
    /// through.
    /// </summary>
    public MeldedexInfo(DeviceInfo deviceInfo)
    {
        DeviceInfo = deviceInfo;
    }

    public DeviceInfo DeviceInfo { get; }
}
