using System.Windows.Controls;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// The breath gauge for a running test of the given type.
/// </summary>
public partial class BreathManeuverFeedbackView : Page
{
    public BreathManeuverFeedbackView(TestType testType)
    {
        InitializeComponent();
        DataContext = new BreathManeuverFeedbackViewModel(testType);
    }
}
