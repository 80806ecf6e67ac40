using Meldedex.Logging;
using System.Windows.Controls;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Interaction logic for QualityControlSettingsView.xaml
/// </summary>
public partial class QualityControlSettingsView
{
    public QualityControlSettingsView()
    {
        InitializeComponent();

        // A new QualityControlService is created for each instance of this view.
        DataContext = new QualityControlSettingsViewModel(new QualityControlService());

        LoggerService.LogDebug("QualityControlSettingsView initialized.");
    }
}
