/*
 * User control code-behind that only loads its XAML and logs a debug line on creation.
 */
using System.Windows.Controls;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views;

public partial class DevicesTabContentView : UserControl
{
    public DevicesTabContentView()
    {
        InitializeComponent();
        LoggerService.LogDebug("DevicesTabContentView initialized.");
    }
}
