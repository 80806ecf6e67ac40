/*
 * Code-behind for the tests tab user control. It only loads its XAML and logs a debug message when
 * constructed.
 */
using System.Windows.Controls;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views
{
    /// <summary>
    ///     Interaction logic for TestsTabContentUserControl.xaml
    /// </summary>
    public partial class TestsTabContentView : UserControl
    {
        public TestsTabContentView()
        {
            InitializeComponent();

            LoggerService.LogDebug("TestsTabContentView initialized.");
        }
    }
}
