using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls;

/// <summary>
///     Interaction logic for MarigoldActivityWheel
/// </summary>
public partial class MarigoldActivityWheel : UserControl
{
    /// <summary>
    /// Layout and animation come from the XAML. This only loads it.
    /// </summary>
    public MarigoldActivityWheel()
    {
        InitializeComponent();
    }
}
