/*
 * Supplies the About screen with localized text, a shortened application version, a device
 * identifier label and three commands that pass a log path, a culture-specific PDF path or a web
 * address to the external-process service. The constructor stores that service and computes the
 * version once, while the static text properties are re-evaluated on every read. Each command
 * builds a ProcessStartInfo with shell execution so the path is opened by its registered handler.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services.ExternalProcesses;
using Meldedex.App.WPF.Services.SoftwareVersion;
using Meldedex.App.WPF.Utils;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;

namespace Meldedex.App.WPF.ViewModels;

public partial class AboutViewModel : ViewModelBase
{
    private const string UDINumber = "00810016252290";
    private readonly IExternalProcessesService _externalProcessesService;

    public AboutViewModel(
        ISoftwareVersionService softwareVersionService,
        IExternalProcessesService externalProcessesService
    )
    {
        _externalProcessesService = externalProcessesService;

        string? softwareVersion = softwareVersionService.GetSoftwareVersion();

        ApplicationVersion = softwareVersion?.Substring(0, softwareVersion.LastIndexOf('.'));
    }

    public static string TitleText => I18N.LocalString("About");

    /// <summary>
    /// Returns one entry per colon-separated segment of the localized text.
    /// </summary>
    public static string[] AllOtherCountriesSupport =>
        I18N.LocalString("OtherCountriesContact").Split(":");

    public string ApplicationVersion { get; }
    /// <summary>
    /// The year comes from the local clock at each read.
    /// </summary>
    public static string CopyrightText => I18N.FormattedString("CopyrightStatement", DateTime.Now.Year);

    /// <summary>
    /// The number is shown on its own line below the label.
    /// </summary>
    public string UDI => $"UDI: {Environment.NewLine}{UDINumber}";

    [RelayCommand]
    private void OpenLogFileFolder()
    {
        _externalProcessesService.Start(new ProcessStartInfo
            { FileName = LogSettingsUtility.LogFilePath, UseShellExecute = true });
    }

    [RelayCommand]
    private void OpenInstructionsForUse()
    {
        try
        {
            // The file name includes the current culture name, e.g. "en-US" gives "..._en-US.pdf"
            // under the application folder.
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                $"Resources\\Pdfs\\Meldedex Flo Instructions for Use_{CultureInfo.CurrentCulture.Name}.pdf");

            _externalProcessesService.Start(new ProcessStartInfo { FileName = filePath, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // Exceptions from building the path or starting the process are logged and not
            // rethrown.
            LoggerService.LogError($"MenuView - Failed to open IFU PDF: {ex.Message}");
        }
    }

    private const string QrCodeUrl = "https://qrco.de/bf6wRa";

    [RelayCommand]
    private void OpenQrCodeUrl()
    {
        _externalProcessesService.Start(new ProcessStartInfo { FileName = QrCodeUrl, UseShellExecute = true });
    }
}
