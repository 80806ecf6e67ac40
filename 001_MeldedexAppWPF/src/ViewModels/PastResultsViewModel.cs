/*
 * Lists past test results newest first and lets the user preview a PDF report for the selected row
 * or return to the dashboard. Results are loaded once, when the view model is created, through the
 * static GetResults initializer. Changing the selection re-evaluates CanExecutePreviewReportPdf,
 * so the preview command is enabled only while a row is selected.
 */
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services.Report;
using Meldedex.App.WPF.Services.Results;
using Meldedex.Logging;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;
using Application = System.Windows.Application;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class PastResultsViewModel : ViewModelBase
    {
        private Result? _selectedResult = null;

        /// <summary>
        /// The list is loaded once per instance, so results saved later appear only when a new view
        /// model is created.
        /// </summary>
        public IEnumerable<Result> Results { get; } = GetResults();

        public Result? SelectedResult
        {
            get { return _selectedResult; }
            set 
            { 
                if (SetProperty(ref _selectedResult, value))
                {
                    // SetProperty returns true only on an actual change. CanExecute is re-checked
                    // then, so clearing the selection disables the preview command.
                    PreviewReportPdfCommand.NotifyCanExecuteChanged();
                }
            }
        }

        public bool ShowQualityControl => true;

        [RelayCommand]
        void Exit()
        {
            LoggerService.LogInfo("PastResultsView - Exit button clicked. Navigating to DashboardPage.");
            NavigateToDashboardPage();
        }

        [RelayCommand(CanExecute = nameof(CanExecutePreviewReportPdf))]
        void PreviewReportPdf()
        {
            // This guard repeats the CanExecute check, so a direct call with nothing selected does
            // nothing.
            if (SelectedResult == null)
            {
                return;
            }

            ReportService.PreviewReport(SelectedResult.TestDateTime, new TestScoreViewModel(SelectedResult.Score));
        }

        bool CanExecutePreviewReportPdf()
        {
            return SelectedResult != null;
        }

        private static List<Result> GetResults()
        {
            LoggerService.LogInfo("PastResultsView - Loading past results.");
            // Sorting by TestDateTime descending puts the newest first. ToList materializes the
            // query, so Any and the view's enumeration do not query the service again.
            var results = ResultsService.Instance.GetPastResults()
                .OrderByDescending(x => x.TestDateTime)
                .ToList();

            if (!results.Any())
            {
                LoggerService.LogWarning("PastResultsView - No past results found.");
            }
            else
            {
                LoggerService.LogDebug("PastResultsView - Past results loaded.");
            }

            return results;
        }
    }
}
