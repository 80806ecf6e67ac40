/*
 * Fills the list of error log rows once, at construction, from the stored test errors, newest
 * first. Each row is joined with its device record for the serial number and versions. Exit
 * returns to the dashboard.
 */
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services;
using Meldedex.Common.Domain;
using Meldedex.Logging;
using System.Collections.ObjectModel;

namespace Meldedex.App.WPF.ViewModels;

public partial class ErrorLogViewModel : ViewModelBase
{
    #region Constructors

    public ErrorLogViewModel()
    {
        LoadErrorData();
    }

    #endregion Constructors

    #region Public Properties

    public ObservableCollection<ErrorLogEntryViewModel> TestErrors { get; } = new();

    #endregion Public Properties

    #region Private Methods

    [RelayCommand]
    private static void Exit()
    {
        LoggerService.LogInfo("ErrorLogView - Exit button clicked. Navigating to DashboardPage.");
        NavigateToDashboardPage();
    }

    private void LoadErrorData()
    {
        LoggerService.LogInfo("ErrorLogView - Loading error data.");

        var allTestErrors = MeldedexService.Db.TestErrorDao.FindAll().OrderByDescending(x => x.ErrorDateTime);
        foreach (var testError in allTestErrors)
        {
            // One device lookup runs per error row; the entry constructor reads the serial and
            // version fields from the result.
            var device = MeldedexService.Db.DeviceDao.FindById(testError.DeviceId);

            var errorLogEntryViewModel = new ErrorLogEntryViewModel(testError, device);
            TestErrors.Add(errorLogEntryViewModel);
        }
        LoggerService.LogDebug("ErrorLogView - Error data loaded.");
    }

    #endregion Private Methods
}
