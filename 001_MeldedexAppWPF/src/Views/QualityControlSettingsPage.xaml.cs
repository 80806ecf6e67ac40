/*
 * Shows quality control settings through a QualityControlSettingsViewModel that gets its own new
 * QualityControlService.
 */
using Meldedex.Logging;
using System.Windows.Controls;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views;

/// <summary>
/// Interaction logic for QualityControlSettingsPage.xaml
/// </summary>
public partial class QualityControlSettingsPage
{
    public QualityControlSettingsPage()
    {
        InitializeComponent();

        // Each page instance builds a separate service rather than sharing one.
        DataContext = new QualityControlSettingsViewModel(new QualityControlService());

        LoggerService.LogDebug("QualityControlSettingsPage initialized.");
    }
}
