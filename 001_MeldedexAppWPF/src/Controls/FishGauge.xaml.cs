using Meldedex.App.WPF.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for FishGauge.xaml
/// </summary>
public partial class FishGauge : UserControl
{
    private BreathGaugeViewModel _viewModel;

    /// <summary>
    /// A fifth of the control height sets the fish size, at 0.7 of this. At 500 px tall this is
    /// 100, so the fish is 70 px square.
    /// </summary>
    public double GreenHeight => ActualHeight / 5.0;

    public FishGauge()
    {
        InitializeComponent();
        SizeChanged += FishGauge_SizeChanged;
        Loaded += FishGauge_Loaded;
        // Pairs with Loaded, so each load holds one subscription and the view model does not keep
        // an unloaded control alive.
        Unloaded += (_, _) =>
        {
            if (_viewModel != null) _viewModel.PropertyChanged -= OnPropertyChanged;
        };
    }

    private void FishGauge_Loaded(object sender, RoutedEventArgs e)
    {
        // Without this view model at load there is no subscription, and the fish is never
        // positioned.
        if (DataContext is not BreathGaugeViewModel viewModel) return;

        _viewModel = viewModel;
        _viewModel.PropertyChanged += OnPropertyChanged;

        // Initial set
        var timeSpentInMs = _viewModel.ElapsedMilliseconds;
        var maxDurationInMs = _viewModel.TestDuration * 1000f;
        var breathValue = _viewModel.GaugeData;
        GoTo(timeSpentInMs, maxDurationInMs, breathValue);
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these four notifications move the fish. Any other property change leaves it where
        // it is.
        if (e.PropertyName is not ("ShowIncentiveScreen" or "TutorialTestType" or "GaugeData" or "TimeRemaining"))
            return;

        var timeSpentInMs = _viewModel.ElapsedMilliseconds;
        var maxDurationInMs = _viewModel.TestDuration * 1000f;
        var breathValue = _viewModel.GaugeData;
        GoTo(timeSpentInMs, maxDurationInMs, breathValue);
    }

    private void FishGauge_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        FishImage.Height = 0.7 * GreenHeight;
        FishImage.Width = 0.7 * GreenHeight;
        CrabImage.Height = 0.2 * ActualHeight;
        CrabImage.Width = 0.2 * ActualHeight;
        // Each Math.Min uses the proportional position unless that would push the image past the
        // bottom or right edge.
        Canvas.SetTop(CrabImage, Math.Min(0.65 * ActualHeight, ActualHeight - CrabImage.Height));
        Canvas.SetLeft(CrabImage, Math.Min(0.225 * ActualWidth, ActualWidth - CrabImage.Width));
        SharkImage.Height = 0.3 * ActualHeight;
        SharkImage.Width = 0.3 * ActualHeight;
        Canvas.SetTop(SharkImage, Math.Min(0.65 * ActualHeight, ActualHeight - SharkImage.Height));
        Canvas.SetLeft(SharkImage, Math.Min(0.78125 * ActualWidth, ActualWidth - SharkImage.Width));

        BoatImage.Height = 0.56 * ActualHeight;
        BoatImage.Width = 0.56 * ActualHeight;
        // The negative proportional top lets the boat rise partly above the control. The Math.Min
        // only caps it at the bottom.
        Canvas.SetTop(BoatImage, Math.Min(-0.116 * ActualHeight, ActualHeight - BoatImage.Height));
        Canvas.SetLeft(BoatImage, Math.Min(0.65 * ActualWidth, ActualWidth - BoatImage.Width));

        SeeWeedsImage.Height = 0.42 * ActualHeight;
        SeeWeedsImage.Width = 0.21 * ActualHeight;
        Canvas.SetTop(SeeWeedsImage, Math.Min(0.58 * ActualHeight, ActualHeight - SeeWeedsImage.Height));
        Canvas.SetLeft(SeeWeedsImage, Math.Min(0.1875 * ActualWidth, ActualWidth - SeeWeedsImage.Width));

        SeeWeedsImage2.Height = 0.35 * ActualHeight;
        SeeWeedsImage2.Width = 0.124 * ActualHeight;
        Canvas.SetTop(SeeWeedsImage2, Math.Min(0.65 * ActualHeight, ActualHeight - SeeWeedsImage2.Height));
        Canvas.SetLeft(SeeWeedsImage2, Math.Min(0.515 * ActualWidth, ActualWidth - SeeWeedsImage2.Width));

        SeeWeedsImage3.Height = 0.42 * ActualHeight;
        SeeWeedsImage3.Width = 0.148 * ActualHeight;
        Canvas.SetTop(SeeWeedsImage3, Math.Min(0.58 * ActualHeight, ActualHeight - SeeWeedsImage3.Height));
        Canvas.SetLeft(SeeWeedsImage3, Math.Min(0.6825 * ActualWidth, ActualWidth - SeeWeedsImage3.Width));

        // These lines mark the target band. With the mapping in GoTo, the fish centre sits on 0.4
        // height at a breath value of 3.2 and on 0.6 height at 2.8.
        UpperBound.Y1 = 0.4 * ActualHeight;
        UpperBound.Y2 = 0.4 * ActualHeight;
        LowerBound.Y1 = 0.6 * ActualHeight;
        LowerBound.Y2 = 0.6 * ActualHeight;
    }

    /// <summary>
    /// Runs its body on the UI thread through the application dispatcher, so layout values are read
    /// there.
    /// </summary>
    private void GoTo(float timeSpentInMs, float maxDurationInMs, float breathValue, bool retry = true)
    {
        // The (breath - 2f) * x/2 is just a conversion factor.
        // It's calculated as half of the visible height (x / 2) multiplied by the scaled
        // offset from the lowest value the data can hold (breathValue - 2f).
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Occasionally, this value will not be calculated properly,
            // as it hasn't been initialized yet (Race condition)
            // We can protect against that by retrying the method.
            if (ActualHeight == 0)
            {
                // Only one retry, at Loaded priority. Passing false stops it requeueing itself, so
                // a second zero height leaves the fish unmoved.
                if (retry)
                    Application.Current.Dispatcher.Invoke(() => GoTo(timeSpentInMs, maxDurationInMs, breathValue, false),
                        System.Windows.Threading.DispatcherPriority.Loaded);
                return;
            }


            var height = ActualHeight / 2;
            // At 500 px tall, breath 3 and a 70 px fish gives 500 - 250 - 35 = 215. Values at or
            // below 2 land at the bottom after clamping.
            var upperBound = ActualHeight - (breathValue - 2f) * height - FishImage.Height / 2;

            // Calculate time offset
            // Maps time onto the width of the UserControl
            var leftBound = timeSpentInMs * ((ActualWidth - FishImage.Width) / maxDurationInMs);


            // Clamp results between the user control, subtract the image width
            upperBound = Math.Min(Math.Max(upperBound, 0), ActualHeight - FishImage.Height);
            leftBound = Math.Min(Math.Max(leftBound, 0), ActualWidth - FishImage.Width);

            Canvas.SetTop(FishImage, upperBound);
            Canvas.SetLeft(FishImage, leftBound);
        });
    }
}
