/*
 * Starts the application: sets up logging from the saved log settings, creates the shared SDK, and
 * only then builds and shows the main window.
 */
using System.Windows;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Utils;
using Meldedex.Device;
using Meldedex.Logging;
using Meldedex.Sdk;

namespace Meldedex.App.WPF;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        LoggerService.Initialize(LogSettingsUtility.LogLevel, LogSettingsUtility.LogFilePath, LogSettingsUtility.FileSizeLimit, LogSettingsUtility.RetainedFileCount);
        // Must be set before MainWindow is built, because its constructor passes
        // MeldedexService.sdk to the device-info view model.
        MeldedexService.sdk = new MeldedexSdk(new DeviceManager());
        base.OnStartup(e);

        MainWindow = new MainWindow();
        MainWindow.Show();
    }
}
