/*
 * Report control with no code-behind beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Meldedex.App.WPF.Views;

public partial class TestReportControl
{
    public TestReportControl()
    {
        InitializeComponent();
    }
}
