using Meldedex.App.WPF.Controls;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Creates or renames a QC user; closes with true once the view model has saved the user.
/// </summary>
public partial class AddUserView : WindowBase
{
    public AddUserView()
    {
        InitializeComponent();
    }
}
