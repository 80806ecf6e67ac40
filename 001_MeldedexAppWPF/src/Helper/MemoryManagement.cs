using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Meldedex.App.WPF.Helper;

public static class MemoryManagement
{
    [DllImport("kernel32.dll")]
    private static extern bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

    /// <summary>
    /// Collects garbage, then asks Windows to trim the process's working set.
    /// </summary>
    public static void FlushMemory()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }
    }
}
