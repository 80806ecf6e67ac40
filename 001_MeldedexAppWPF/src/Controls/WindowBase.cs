/*
 * A WPF window base that its subclasses use as their window type. It exposes title-bar content, a
 * minimize flag, a pop-out flag, close and minimize commands, and an IsNcActive flag. The
 * constructor creates the commands and subscribes to Closing, Loaded and Unloaded. Loaded runs the
 * virtual OnLoaded, which hooks WndProc into the Win32 message stream so that WM_NCACTIVATE
 * messages update IsNcActive. _isClosing is shared by WindowBaseClose and OnClosing to stop
 * repeated close requests.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.Input;

namespace Meldedex.App.WPF.Controls;

/// <summary>
/// Custom window class to replace the <see cref="System.Windows.Window"/> The new window supports only
/// a default title bar and cannot be re-templated.
/// </summary>
[TemplatePart(Name = "PART_WindowBorder", Type = typeof(FrameworkElement))]
[TemplatePart(Name = "PART_TitleBarGrid", Type = typeof(FrameworkElement))]
public abstract class WindowBase : Window,System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Set by WindowBaseClose just before Close, so a second CloseCommand while closing does
    /// nothing. OnClosing clears it when the close is cancelled, so the command can close the
    /// window later.
    /// </summary>
    protected bool _isClosing = false;


    public static readonly DependencyProperty TitleBarContentProperty =
        DependencyProperty.Register(nameof(TitleBarContent), typeof(FrameworkElement), typeof(WindowBase),
        new PropertyMetadata(null));

    public static readonly DependencyProperty CanMinimizeProperty =
        DependencyProperty.Register(nameof(CanMinimize), typeof(bool), typeof(WindowBase),
        new PropertyMetadata(true));

    /// <summary>
    /// Default false until the first WM_NCACTIVATE reaches WndProc, which is only hooked once the
    /// window has loaded.
    /// </summary>
    public static readonly DependencyProperty IsNcActiveProperty =
        DependencyProperty.Register(nameof(IsNcActive), typeof(bool), typeof(WindowBase),
        new PropertyMetadata(false));

    public static readonly DependencyProperty IsPopoutWindowProperty =
        DependencyProperty.Register(nameof(IsPopoutWindow), typeof(bool), typeof(WindowBase),
        new PropertyMetadata(false));

    protected WindowBase()
    {
        CloseCommand = new RelayCommand(WindowBaseClose);

        Closing += OnClosing;

        MinimizeCommand = new RelayCommand(() => WindowState = WindowState.Minimized);

        // Static handlers cast the sender back to this window and forward to the virtual OnLoaded
        // and OnUnloaded.
        Loaded += LoadedHandler;
        Unloaded += UnloadedHandler;
    }
    private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        // Handlers run in subscription order, so only a cancellation set before this handler runs
        // is seen here.
        if (e.Cancel)
        {
            _isClosing = false;
        }
    }

    public FrameworkElement TitleBarContent
    {
        get => (FrameworkElement)GetValue(TitleBarContentProperty);
        set => SetValue(TitleBarContentProperty, value);
    }

    public bool CanMinimize
    {
        get => (bool)GetValue(CanMinimizeProperty);
        set => SetValue(CanMinimizeProperty, value);
    }

    public bool IsNcActive
    {
        get => (bool)GetValue(IsNcActiveProperty);
        set => SetValue(IsNcActiveProperty, value);
    }

    public bool IsPopoutWindow
    {
        get => (bool)GetValue(IsPopoutWindowProperty);
        set => SetValue(IsPopoutWindowProperty, value);
    }

    public RelayCommand CloseCommand { get; private set; }
    public RelayCommand MinimizeCommand { get; private set; }

    /// <summary>
    /// Called after the window is loaded.
    /// </summary>
    protected virtual void OnLoaded()
    {
        // The window handle exists by Loaded. If no HwndSource is found, the hook is skipped and
        // IsNcActive never changes. Overrides must call this base method to keep the hook.
        var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
        source?.AddHook(new HwndSourceHook(WndProc));
    }

    /// <summary>
    /// Called after the window is unloaded.
    /// </summary>
    protected virtual void OnUnloaded()
    {
    }

    #region Event handlers

    /// <summary>
    /// Handles the <see cref="System.Windows.FrameworkElement.Loaded"/> event.
    /// </summary>
    private static void LoadedHandler(object sender, System.EventArgs args)
    {
        var window = (WindowBase)sender;

        window.OnLoaded();
    }

    private static void UnloadedHandler(object sender, System.EventArgs args)
    {
        var window = (WindowBase)sender;

        window.OnUnloaded();
    }
    #endregion

    private const uint WM_NCACTIVATE = 0x86;

    [DllImport("user32.dll")]
    private static extern System.IntPtr DefWindowProc(System.IntPtr hWnd, uint uMsg, System.IntPtr wParam, System.IntPtr lParam);

    private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
    {
        var result = System.IntPtr.Zero;

        if (msg == WM_NCACTIVATE)
        {
            // The default procedure is always called with wParam forced to 1 and lParam -1,
            // whatever the message carried.
            result = DefWindowProc(hwnd, WM_NCACTIVATE, new System.IntPtr(1), new System.IntPtr(-1));
            // The original wParam decides the flag: 1 gives true and 0 gives false. Any other
            // value also gives false.
            IsNcActive = (int)wParam == 1;
            // Left false so later hooks and WPF's own handling still receive the message.
            handled = false;
        }

        return result;
    }

    private void WindowBaseClose()
    {
        // Ignores repeat requests while a close is already in progress.
        if (_isClosing)
            return;

        _isClosing = true;
        Close();
    }

    #region Property changed
    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    #endregion
}
