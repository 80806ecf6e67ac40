/*
 * Shows an hourglass GIF that advances one frame every quarter second while the popup is visible,
 * and navigates to DashboardPage once SecondsDuration has passed unless Recurring is set. One
 * DispatcherTimer drives both the elapsed-time check and the frame stepping. Visibility changes
 * start and stop that timer. The close button stops it, raises PopupClosed and collapses both the
 * popup and a parent Grid. Each Start resets _startTime, so every showing measures its duration
 * afresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meldedex.App.WPF.Services.Navigation;

namespace Meldedex.App.WPF.Controls;

public partial class HourGlassPopup : UserControl
{
    /// <summary>
    /// Defaults to 24 seconds. It is read on every tick, so a change made while the timer runs
    /// applies from the next tick.
    /// </summary>
    public static readonly DependencyProperty SecondsDurationProperty =
        DependencyProperty.Register(nameof(SecondsDuration), typeof(int), typeof(HourGlassPopup),
            new PropertyMetadata(24));

    public static readonly DependencyProperty AutoPlayProperty =
        DependencyProperty.Register(nameof(AutoPlay), typeof(bool), typeof(HourGlassPopup),
            new PropertyMetadata(false));

    public static readonly DependencyProperty RecurringProperty =
        DependencyProperty.Register(nameof(Recurring), typeof(bool), typeof(HourGlassPopup),
            new PropertyMetadata(false));

    private readonly DispatcherTimer _animationTimer;
    /// <summary>
    /// Start does not reset this index, so a popup shown again resumes the animation where it
    /// stopped.
    /// </summary>
    private int _currentFrameIndex;
    private GifBitmapDecoder _gifDecoder;
    private DateTime _startTime;

    public HourGlassPopup()
    {
        InitializeComponent();
        // Both Tick handlers run on the dispatcher thread, so they can set image.Source directly.
        // With the default 24 seconds, the stop comes on the first tick at or after 24 s, about 96
        // ticks.
        _animationTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(0.25)
        };
        _animationTimer.Tick += AnimationTimer_Tick;
        // With Recurring false, the first tick after SecondsDuration stops the timer and navigates
        // to DashboardPage. AnimateGif still advances one frame on that tick.
        _animationTimer.Tick += AnimateGif;
        IsVisibleChanged += HourGlassPopup_IsVisibleChanged;

        LoadGifImage();
    }

    public int SecondsDuration
    {
        get => (int)GetValue(SecondsDurationProperty);
        set => SetValue(SecondsDurationProperty, value);
    }

    public bool AutoPlay
    {
        get => (bool)GetValue(AutoPlayProperty);
        set => SetValue(AutoPlayProperty, value);
    }
    public bool Recurring
    {
        get => (bool)GetValue(RecurringProperty);
        set => SetValue(RecurringProperty, value);
    }

    private void LoadGifImage()
    {
        var uri = new Uri("pack://application:,,,/Resources/Images/HourGlass/HourGlass.gif");
        _gifDecoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
    }

    private void AnimateGif(object sender, EventArgs e)
    {
        // Guards the modulo below against a GIF with no frames. With 10 frames, index 9 wraps back
        // to 0.
        if (_gifDecoder.Frames.Count <= 0) return;
        image.Source = _gifDecoder.Frames[_currentFrameIndex];
        _currentFrameIndex = (_currentFrameIndex + 1) % _gifDecoder.Frames.Count;
    }

    public event EventHandler PopupClosed;
    private void CloseButton_OnClicked(object sender, EventArgs e)
    {
        // Stop navigates before PopupClosed handlers run. The later collapse raises
        // IsVisibleChanged with false, but the timer is already disabled, so no second navigation
        // happens.
        Stop();
        PopupClosed?.Invoke(this, EventArgs.Empty);
        if (Parent is Grid grid)
        {
            grid.Visibility = System.Windows.Visibility.Collapsed;
        }
        Visibility = System.Windows.Visibility.Collapsed;
    }

    public void Start()
    {
        _startTime = DateTime.Now;
        _animationTimer.Start();
    }

    /// <summary>
    /// Every stop navigates to DashboardPage, including the one triggered when the popup becomes
    /// hidden while the timer runs.
    /// </summary>
    public void Stop()
    {
        _animationTimer.Stop();
		NavigationService.Instance.GoTo("DashboardPage");
    }

    private void AnimationTimer_Tick(object sender, EventArgs e)
    {
        // Example: with SecondsDuration 24 and a start at time 0, the tick at 24.0 s or later
        // stops the timer. With Recurring true, this check never stops it.
        if (!Recurring && DateTime.Now - _startTime >= TimeSpan.FromSeconds(SecondsDuration)) Stop();
    }

    private void HourGlassPopup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Timer state follows visibility: showing starts it and hiding stops it, unless it has
        // already stopped.
        if ((bool)e.NewValue)
            Start();
        else if (_animationTimer.IsEnabled)
            Stop();
    }
}
