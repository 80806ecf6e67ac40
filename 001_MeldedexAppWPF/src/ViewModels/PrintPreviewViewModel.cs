/*
 * Wraps an already built FixedDocument and exposes two RelayCommand-generated commands: one saves
 * the document as a PDF through DocumentHelper, the other sends it to a printer. Each command
 * opens a modal dialog and does nothing further when that dialog is cancelled.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Helper;
using Meldedex.App.WPF.Controls;
using Meldedex.Common.Resources.Languages;
using System.Windows;
using Microsoft.Win32;
using Meldedex.Logging;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class PrintPreviewViewModel : ViewModelBase
    {
        public PrintPreviewViewModel(FixedDocument resultsDocument)
        {
            ResultsDocument = resultsDocument;
        }

        public FixedDocument ResultsDocument { get; }

        /// <summary>
        /// The default file name stamps two-digit year, month, day, hour, minute and second, so
        /// saves made in different seconds get different suggested names.
        /// </summary>
        [RelayCommand]
        private void Save()
        {
            // The filter shows PDF files only, and DefaultExt adds the extension to a typed name
            // without it.
            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".pdf",
                Filter = "PDF files (*.pdf)|*.pdf",
                ValidateNames = true,
                Title = I18N.LocalString("SaveToPdf"),
                FileName = $"Meldedex Flo Report {DateTime.Now:yy-MM-dd-HH-mm-ss}",
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                var filePath = saveFileDialog.FileName;
                // The user sees an error only when the helper reports false; the dialog is not
                // reopened, so a retry means running the command again.
                if (DocumentHelper.TrySaveFixedDocumentAsPdf(ResultsDocument, filePath) == false)
                    ErrorPopUp.ShowError(I18N.LocalString("ErrorSavingReport"));
            }
        }

        [RelayCommand]
        private void Print()
        {
            // The log entry is written before the dialog opens, so a cancelled print is still
            // logged.
            LoggerService.LogInfo("Printing report");
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                // The second argument is the job description that the print queue shows,
                // localized.
                printDialog.PrintDocument(ResultsDocument.DocumentPaginator, I18N.LocalString("Print"));
            }
        }
    }
}
