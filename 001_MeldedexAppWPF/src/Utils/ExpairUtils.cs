/*
 * Sends one integer to the main window of the first running process named Expair, writing it into
 * unmanaged memory referenced by a COPYDATASTRUCT and passing that struct by reference through
 * SendMessage.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Meldedex.App.WPF.Utils;

public class ExpairUtils
{
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

    public static bool SendNOValue(int value)
    {
        var expairProcess = Process.GetProcessesByName("Expair").FirstOrDefault();
        if (expairProcess == null)
        {
            return false;
        }
        var hWnd = expairProcess.MainWindowHandle;
        // A process without a main window reports a zero handle, so there is nothing to send to
        // and false is returned.
        if (hWnd == IntPtr.Zero)
        {
            return false;
        }
        var data = new COPYDATASTRUCT
        {
            dwData = IntPtr.Zero,
            cbData = sizeof(int), // Size of the integer data
            lpData = Marshal.AllocHGlobal(sizeof(int))
        };

        // Copy the integer value into the allocated memory
        Marshal.WriteInt32(data.lpData, value);

        // Send the message to Expair
        SendMessage(hWnd, 0x4A, IntPtr.Zero, ref data);
        // SendMessage returns only after the receiving window has handled the message, so the
        // buffer can be freed here; true means a window was found, since SendMessage's own result
        // is not checked.
        Marshal.FreeHGlobal(data.lpData);
        return true;
    }
}
