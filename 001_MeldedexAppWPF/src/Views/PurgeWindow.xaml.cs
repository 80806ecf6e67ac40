/*
 * Waits for the device purge to finish while showing an hourglass animation and a seconds
 * countdown. A quarter-second timer both polls the SDK device state and advances the GIF frame.
 * The window closes when the state reads Idle, when the countdown reaches zero, or when the close
 * button is pressed. A one-second timer counts down from NavigationServiceContext.PurgeTimer and
 * refreshes the wait text. Both timers start on Loaded and stop on Closed.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meldedex.App.WPF.Models;
using System.Windows.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.Common.Resources.Languages;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Views;

public partial class PurgeWindow
{
    private readonly DispatcherTimer _animationTimer;

    private GifBitmapDecoder _gifDecoder;
    private int _currentFrameIndex;
    /// <summary>
    /// Read once per window and treated as a number of seconds.
    /// </summary>
    private readonly int _waitTime = NavigationServiceContext.PurgeTimer;
    private readonly DispatcherTimer _countdownTimer;
    private TimeSpan _timeRemaining;

    public PurgeWindow()
    {
        InitializeComponent();
        _animationTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(0.25)
        };
        _animationTimer.Tick += AnimationTimer_Tick;
        // Two handlers share this timer, so polling and frame changes happen together every 0.25
        // s, with the polling handler running first.
        _animationTimer.Tick += AnimateGif;
        Loaded += PurgeWindow_Loaded;
        // However the window closes, both timers stop, so nothing polls the closed window.
        Closed += (_, _) =>
        {
            _animationTimer.Stop();
            _countdownTimer.Stop();
        };

        LoadGifImage();

        // Create countdown timer
        _countdownTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(1)
        };
        _countdownTimer.Tick += CountdownTimer_Tick;
        _timeRemaining = TimeSpan.FromSeconds(_waitTime);        
        
        var waitTextString = I18N.FormattedString("EstimatedWaitTimeX", _timeRemaining.Seconds);
        waitText.Content = waitTextString;
    }

    private void LoadGifImage()
    {
        var uri = new Uri("pack://application:,,,/Resources/Images/HourGlass/HourGlass.gif");
        _gifDecoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
    }

    private void AnimateGif(object sender, EventArgs e)
    {
        // A GIF with no frames leaves the image unchanged instead of indexing an empty list.
        if (_gifDecoder.Frames.Count > 0)
        {
            HourGlassImage.Source = _gifDecoder.Frames[_currentFrameIndex];
            // Wraps back to the first frame; for example, with 8 frames, index 7 becomes 0.
            _currentFrameIndex = (_currentFrameIndex + 1) % _gifDecoder.Frames.Count;
        }
    }

    private void PurgeWindow_Loaded(object sender, RoutedEventArgs e)
    {
        _animationTimer.Start();

        // Start the countdown timer when the window is loaded
        _countdownTimer.Start();
    }

    private void AnimationTimer_Tick(object sender, EventArgs e)
    {
        // Check the device state to see if purge is complete
        var deviceState = MeldedexService.sdk.Meldedex?.CheckDeviceBeforeTest();
        // If the SDK has no Meldedex instance, the state is null, which is not Idle, so polling
        // carries on.
        var isPurgeComplete = deviceState == MeldedexState.Idle;
        if (isPurgeComplete)
        {
            _animationTimer.Stop();
            NavigateToTest();
            Close();
        }
    }

    private void NavigateToTest()
    {
        _countdownTimer.Stop();
        Close();
    }

    private void PurgeWindowCloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CountdownTimer_Tick(object sender, EventArgs e)
    {
        // Decrement time remaining by 1 second
        _timeRemaining = _timeRemaining.Subtract(TimeSpan.FromSeconds(1));
        
        var waitTextString = I18N.FormattedString("EstimatedWaitTimeX", _timeRemaining.Seconds);
        waitText.Content = waitTextString;

        // Check if time is 0 or less, then ensure navigation
        if (_timeRemaining.TotalSeconds <= 0)
        {
            NavigateToTest();
        }
    }
}
