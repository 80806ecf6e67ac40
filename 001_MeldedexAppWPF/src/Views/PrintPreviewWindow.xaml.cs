/*
 * Print preview window whose only code-behind behaviour is closing itself from its close button.
 */
using System.Windows;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;

namespace Meldedex.App.WPF.Views;

public partial class PrintPreviewWindow
{
    public PrintPreviewWindow()
    {
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
