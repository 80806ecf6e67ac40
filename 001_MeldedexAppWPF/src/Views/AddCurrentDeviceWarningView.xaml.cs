using Meldedex.App.WPF.Controls;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Tells that the connected device cannot be deleted from the QC records.
/// </summary>
public partial class AddCurrentDeviceWarningView : WindowBase
{
    public AddCurrentDeviceWarningView()
    {
        InitializeComponent();
    }
}
