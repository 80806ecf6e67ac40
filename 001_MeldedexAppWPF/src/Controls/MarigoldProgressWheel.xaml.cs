/*
 * Plays a GIF across a SecondsDuration window by stepping through its frames on a 100 ms
 * System.Timers.Timer, marshalling each update onto the control's dispatcher. Start and Stop only
 * toggle the timer. _ticker counts ticks, maps them to a frame index and restarts once the index
 * passes the last frame. Unloading stops the timer, detaches its handler and calls
 * MemoryManagement.FlushMemory.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Meldedex.App.WPF.Helper;
using Timer = System.Timers.Timer;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for MarigoldProgressWheel.xaml
/// </summary>
public partial class MarigoldProgressWheel : UserControl
{
    public const string GifResourceName = "MarigoldProgressImage";

    public static readonly DependencyProperty SecondsDurationProperty =
        DependencyProperty.Register(nameof(SecondsDuration), typeof(int), typeof(MarigoldProgressWheel),
            new PropertyMetadata(24));

    private readonly GifBitmapDecoder _gifDecoder;
    private readonly Timer _timer;
    private int _ticker;

    public MarigoldProgressWheel()
    {
        InitializeComponent();

        // Without a SynchronizingObject, Elapsed is raised on a thread-pool thread, which is why
        // AnimateGif goes through Dispatcher.Invoke.
        _timer = new Timer(100);
        _timer.Enabled = false;
        _timer.Elapsed += AnimateGif;

        // A BitmapImage stored under GifResourceName supplies its string form as the URI.
        // Otherwise the bundled petals GIF is used.
        var uriString =
            (Application.Current.Resources[GifResourceName] as BitmapImage)
                ?.ToString() ??
            "pack://application:,,,/Resources/Images/PetalsMGC/petals.gif";

        _gifDecoder = new GifBitmapDecoder(new Uri(uriString), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

        Unloaded += MarigoldProgressWheel_Unloaded;
    }

    public int SecondsDuration
    {
        get => (int)GetValue(SecondsDurationProperty);
        set => SetValue(SecondsDurationProperty, value);
    }

    private void AnimateGif(object sender, ElapsedEventArgs e)
    {
        Dispatcher.Invoke(() =>
        {
            if (_gifDecoder.Frames.Count == 0) return;

            var secondsLong = SecondsDuration;
            // A zero duration would divide by zero. Using the frame count instead gives step 0.1,
            // one frame per second.
            if (secondsLong == 0) secondsLong = _gifDecoder.Frames.Count;
            // Calculate number of jumps between frames depending on the seconds duration of the test to match the gif to the desired amount of time
            var step = (float)_gifDecoder.Frames.Count / (secondsLong * 10); // 100 miliseconds each time
            var index = (int)(step * _ticker);
            if (index < _gifDecoder.Frames.Count)
            {
                image.Source = _gifDecoder.Frames[index];
            }
            else
            {
                // Past the end, the last frame is held for this tick and counting restarts. After
                // the increment below, the next tick maps to an early frame.
                _ticker = 0;
                image.Source = _gifDecoder.Frames[_gifDecoder.Frames.Count - 1];
            }

            _ticker++;
        });
    }

    public void Start()
    {
        _timer.Start();
    }

    public void Stop()
    {
        _timer.Stop();
    }

    private void MarigoldProgressWheel_Unloaded(object sender, RoutedEventArgs e)
    {
        _timer.Stop();
        _timer.Elapsed -= AnimateGif;

        MemoryManagement.FlushMemory();

        // The handler detaches itself, so a later Unloaded does not run this cleanup again.
        Unloaded -= MarigoldProgressWheel_Unloaded;
    }
}
