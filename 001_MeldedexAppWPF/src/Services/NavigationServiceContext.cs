/*
 * Keeps shared static state for the current test run: its type, error details, the QC user name
 * and a purge countdown. TimerManager reads and writes PurgeTimer through delegates. ScoreService
 * checks IsRealTest when it counts repeats.
 */
using Meldedex.Common.Constants;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Services
{
    public static class NavigationServiceContext
    {
        public static TestType TestType { get; set; }
        public static short NegativeTestScore { get; set; }
        public static string? Error_code { get; set; }
        public static string? Error_message { get; set; }
        public static bool IsErrorOccurred { get; set; }
        public static string? QCUserName { get; set; }
        public static int PurgeTimer { get; set; }

        public static PurgeTimerManager TimerManager { get; } = 
            new PurgeTimerManager(() => PurgeTimer, value => PurgeTimer = value);
        public static void SetErrorState(int errorCode)
        {
            var errorInfoCode = ErrorCodeService.GetErrorInfo(errorCode);
            Error_code = errorInfoCode.ErrorCode;
            Error_message = errorInfoCode.ErrorMessage;
            IsErrorOccurred = true;
        }

        public static bool IsRealTest()
        {
            // A test is real only when it is six or ten seconds long and no QC user name is set.
            return ( TestType == TestType.SixSecond || TestType == TestType.TenSecond) && QCUserName == null;
        }

    }
}
