/*
 * Window built on WindowBase that only loads its XAML layout.
 */
using Meldedex.App.WPF.Controls;

namespace Meldedex.App.WPF.Views;

public partial class EnterPatientInfoWindow : WindowBase
{
    public EnterPatientInfoWindow()
    {
        InitializeComponent();
    }
}
