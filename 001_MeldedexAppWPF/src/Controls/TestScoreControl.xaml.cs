using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for TestScoreControl.xaml
/// </summary>
public partial class TestScoreControl : UserControl
{
    /// <summary>
    /// Layout comes from TestScoreControl.xaml. This only loads it.
    /// </summary>
    public TestScoreControl()
    {
        InitializeComponent();
    }
}
