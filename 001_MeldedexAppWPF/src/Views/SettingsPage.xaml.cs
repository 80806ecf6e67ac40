/*
 * Shows the settings screen, handing SettingsViewModel the shared navigation service, SDK handle
 * and error pop-up service plus a new QualityControlService.
 */
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using System.Windows.Controls;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

public partial class SettingsPage
{
    public SettingsPage()
    {
        InitializeComponent();

        DataContext = new SettingsViewModel(Services.Navigation.NavigationService.Instance, MeldedexService.sdk, ErrorPopUpService.Instance, new QualityControlService());
    }
}
