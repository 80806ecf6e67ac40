/*
 * Shows a dialog for entering patient details and then builds a one-page fixed document that holds
 * the report control. It opens that document in a print preview window. The dialog, the report
 * control and the page all share one TestReportViewModel, so the details typed into the dialog
 * appear on the page. Errors raised while building or previewing the document are logged and shown
 * in an error popup. The first dialog sits outside that handling.
 */
namespace Meldedex.App.WPF.Services.Report;

using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using Controls;
using Logging;
using ViewModels;
using Views;

public static class ReportService
{

    /// <summary>
    /// Preview Report
    /// </summary>
    /// <param name="testDateTime"></param>
    /// <param name="originalScore"></param>
    public static void PreviewReport(DateTime testDateTime, TestScoreViewModel originalScore)
    {
        // A new score view model with a left-aligned label is built for the report, so the
        // caller's object keeps its own alignment.
        var score = new TestScoreViewModel(originalScore.OriginalScore)
        {
            ScoreLabelHorizontalAlignment = HorizontalAlignment.Left
        };

        var viewModel = new TestReportViewModel(testDateTime, score);
        var window = new EnterPatientInfoWindow
        {
            DataContext = viewModel,
            Owner = Application.Current.MainWindow
        };

        // Blocks until the dialog closes. The report is then built whatever way the dialog was
        // closed, because its result is not checked.
        window.ShowDialog();

        try
        {
            LoggerService.LogInfo("Building report");
            var doc = new FixedDocument();
            var pageContent = new PageContent();
            // In device-independent units at 96 per inch, 816 × 1056 gives an 8.5 × 11 inch page.
            var page = new FixedPage
            {
                Height = 1056,
                Width = 816
            };

            page.Children.Add(new TestReportControl()
            {
                DataContext = viewModel
            });
            ((IAddChild)pageContent).AddChild(page);
            doc.Pages.Add(pageContent);

            LoggerService.LogInfo("Previewing report");
            var printPreview = new PrintPreviewWindow()
            {
                DataContext = new PrintPreviewViewModel(doc)
            };
            printPreview.ShowDialog();
        }
        catch (Exception ex)
        {
            LoggerService.LogError(ex);
            ErrorPopUp.ShowError(ex.Message);
        }
    }
}
