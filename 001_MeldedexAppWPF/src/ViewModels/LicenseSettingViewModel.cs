/*
 * Lets the user enter a licence key and applies it to the connected device. Saving checks the
 * XXXX-XXXX-XXXX-XXXX format, requires a current device, records its credit count, attaches
 * handlers and submits the key without dashes. The reply arrives as either CurrentMeldedexUpdated
 * or the device's LicenseError. Each handler detaches both, then writes a message: credits gained,
 * days for a time licence, or the mapped error text.
 */
using CommunityToolkit.Mvvm.Input;
using Meldedex.Logging;
using System.Text.RegularExpressions;
using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.Common.Constants;
using Meldedex.Common.Resources.Languages;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.ViewModels;

public partial class LicenseSettingViewModel : ViewModelBase
{
    #region Constants

    /// <summary>
    /// A credit count of -1 switches the success message to the licence's remaining days.
    /// </summary>
    private const int UnlimitedCredits = -1;

    #endregion Constants

    #region Private Fields

    private readonly object _eventLock = new();
    private string _licenseKey = "";
    private int creditsBefore = 0;
    private string _messageText = "";

    #endregion Private Fields

    #region Public Properties

    public string LicenseKey
    {
        get => _licenseKey;
        set
        {
            SetProperty(ref _licenseKey, value);
            // Re-evaluates CanSave on every change, so the save button enables as soon as the key
            // is not blank.
            SaveLicenseKeyCommand.NotifyCanExecuteChanged();
        }
    }

    public string MessageText
    {
        get => _messageText;
        set => SetProperty(ref _messageText, value);
    }

    [RelayCommand]
    public void Exit()
    {
        NavigateToDashboardPage();
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void SaveLicenseKey()
    {
        MessageText = string.Empty;

        // Dashes and surrounding spaces are removed for submission. Input of only dashes leaves an
        // empty string, and nothing is submitted.
        var toValidate = LicenseKey.Trim().Replace("-", "");

        if (toValidate != "")
        {
            // The pattern is checked on the key as typed. AB12-CD34-EF56-GH78 passes and is
            // submitted as AB12CD34EF56GH78; lowercase letters or missing dashes fail.
            var isInputValid = Regex.IsMatch(LicenseKey, "^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}$");

            if (!isInputValid)
            {
                LoggerService.LogError("License code is not valid.");
                MessageText = I18N.LocalString("KeyInvalid");
            }
            else
            {
                if (MeldedexService.sdk.Meldedex is null)
                {
                    MessageText = I18N.LocalString("LicensingNoDevice");
                    return;
                }

                // Clearing earlier handlers first keeps a repeated save from attaching them twice.
                UnsubscribeFromMeldedexEvents();

                // An unknown count is taken as 0 for the later difference.
                creditsBefore = MeldedexService.sdk.Meldedex.Properties.CreditsRemaining ?? 0;

                // Handlers are attached before SubmitLicense, so a fast response is not missed.
                SubscribeToMeldedexEvents();
                MeldedexService.sdk.Meldedex.SubmitLicense(toValidate);
            }
        }
    }

    private bool CanSave()
    {
        return !string.IsNullOrWhiteSpace(LicenseKey);
    }

    private void SubscribeToMeldedexEvents()
    {
        MeldedexService.sdk.CurrentMeldedexUpdated += CurrentMeldedex_Meldedex_Updated;
        if (MeldedexService.sdk.Meldedex is not null) MeldedexService.sdk.Meldedex.LicenseError += CurrentMeldedex_Meldedex_Error;
    }

    private void CurrentMeldedex_Meldedex_Updated(object sender, MeldedexEventArgs e)
    {
        LoggerService.LogInfo("License code added successfully.");
        // The lock keeps one reply handler's detach and message write from interleaving with the
        // other's when they run on different threads.
        lock (_eventLock)
        {
            UnsubscribeFromMeldedexEvents();

            var creditsAfter = MeldedexService.sdk.Meldedex?.Properties.CreditsRemaining ?? 0;
            if (creditsAfter == UnlimitedCredits)
            {
                var days = MeldedexService.sdk.Meldedex?.Properties.LicenseDaysUntilExpiration ?? 0;
                MessageText = I18N.FormattedString("LicenseGoodForXDays", days);
            }
            else
            {
                // Example: 20 credits before and 120 after reports 100 added and 120 in total.
                MessageText = I18N.FormattedString("KeyValid", (creditsAfter - creditsBefore).ToString(), creditsAfter.ToString());
            }
        }
    }

    private void UnsubscribeFromMeldedexEvents()
    {
        MeldedexService.sdk.CurrentMeldedexUpdated -= CurrentMeldedex_Meldedex_Updated;
        if (MeldedexService.sdk.Meldedex is not null) MeldedexService.sdk.Meldedex.LicenseError -= CurrentMeldedex_Meldedex_Error;
    }

    private void CurrentMeldedex_Meldedex_Error(object sender, MeldedexEventErrorArgs e)
    {
        LoggerService.LogInfo($"MeldedexError: {e.ErrorCode}.");
        lock (_eventLock)
        {
            UnsubscribeFromMeldedexEvents();

            // The error code is mapped to a localized message, which is shown both in a popup and
            // in the page's message text.
            var errorCodeInfo = ErrorCodeService.GetErrorInfo(e.ErrorCode);
            var errorMessage = errorCodeInfo.ErrorMessage;
            ErrorPopUp.ShowError(errorMessage);
            MessageText = errorMessage;
        }
    }

    #endregion Public Properties
}
