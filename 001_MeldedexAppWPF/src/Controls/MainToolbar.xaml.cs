using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for MainToolbar.xaml
/// </summary>
public partial class MainToolbar : UserControl
{
    /// <summary>
    /// Layout and behaviour come from MainToolbar.xaml. This only loads it.
    /// </summary>
    public MainToolbar()
    {
        InitializeComponent();
    }
}
