/*
 * Hosts the quality control users screen. Its view model gets a fresh QualityControlService plus
 * the shared error pop-up, SDK and navigation instances.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using System.Windows;
using System.Windows.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Sound;

namespace Meldedex.App.WPF.Views;

public partial class QualityControlPage
{
    public QualityControlPage()
    {
        InitializeComponent();

        DataContext = new ViewModels.QualityControlUsersViewModel(
            new QualityControlService(),
            ErrorPopUpService.Instance,
            MeldedexService.sdk,
            Services.Navigation.NavigationService.Instance);
    }
}
