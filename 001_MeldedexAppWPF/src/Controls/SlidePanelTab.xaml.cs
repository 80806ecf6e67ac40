using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for SlidePanelTab.xaml
/// </summary>
public partial class SlidePanelTab : UserControl
{
    /// <summary>
    /// Layout comes from SlidePanelTab.xaml. This only loads it.
    /// </summary>
    public SlidePanelTab()
    {
        InitializeComponent();
    }
}
