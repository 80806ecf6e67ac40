/*
 * Drives the main menu by exposing its localized labels and one command per menu entry. Each
 * command logs the click, then either navigates through NavigationService.Instance or opens a
 * modal AboutWindow, and it raises NavigationItemClicked so a listener can react to any menu
 * choice. Labels are read from I18N on every get. When the language changes, one blanket
 * property-changed notification makes bound views re-read all of them.
 */
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Views;
using Meldedex.Common.Helpers;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class MainToolbarViewModel : ViewModelBase
    {
        public MainToolbarViewModel()
        {
            // Subscribing here lets every label refresh when the language is switched while the
            // app is running.
            LangMgr.LanguageChanged += OnLanguageChanged;
        }

        public event EventHandler? NavigationItemClicked;

        public bool ShowQualityControl => true;

        /// <summary>
        /// These getters hold no cached text, so a bound view shows new text only after
        /// PropertyChanged fires for them, which OnLanguageChanged provides.
        /// </summary>
        public string HomeContent => I18N.LocalString("Home");
        public string DeviceInfoContent => I18N.LocalString("StatusDeviceInfoTitle"); 
        public string QualityControlContent => I18N.LocalString("QualityControlTitle");
        public string PastResultsContent => I18N.LocalString("PastResultsTitle");
        public string ErrorLogContent => I18N.LocalString("ErrorLog");
        public string SettingsContent => I18N.LocalString("Settings");
        public string AboutHelpContent =>  I18N.LocalString("AboutHelp");
        public string LicensingContent => I18N.LocalString("Licensing");
        public string ExitContent =>  I18N.LocalString("Exit");

        private void OnNavigationItemClicked()
        {
            NavigationItemClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnLanguageChanged(object? sender, EventArgs e)
        {
            // A null property name tells WPF bindings that all properties changed, so every label
            // is re-read from one notification instead of one per label.
            OnPropertyChanged((string?)null);
        }

        /// <summary>
        /// The RelayCommand attribute generates a HomeCommand property wrapping this method, and
        /// each command below gets one the same way.
        /// </summary>
        [RelayCommand]
        public void Home()
        {
            LoggerService.LogInfo("MenuView - Home menu item clicked. Navigating to DashboardPage.");
            NavigateToDashboardPage();
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void DeviceInfo()
        {
            LoggerService.LogInfo("MenuView - Device Info menu item clicked. Navigating to DeviceInfoPage.");
            NavigationService.Instance.GoTo(nameof(DeviceInfoPage));
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void QualityControl()
        {
            LoggerService.LogInfo("MenuView - Quality Control menu item clicked.");
            // Only an explicit true goes to QualityControlPage. False, a null device or null
            // Properties all fall through to QualityControlSettingsPage.
            var nextPage = Services.MeldedexService.sdk.Meldedex?.Properties?.IsQCEnabled == true ? nameof(QualityControlPage) : nameof(QualityControlSettingsPage);
            LoggerService.LogDebug($"MenuView - Navigating to {nextPage}");
            NavigationService.Instance.GoTo(nextPage);
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void PastResults()
        {
            LoggerService.LogInfo("MenuView - Past Results menu item clicked. Navigating to PastResultsPage.");
            NavigationService.Instance.GoTo(nameof(PastResultsPage));
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void ErrorLog()
        {
            LoggerService.LogInfo("MenuView - Error Log menu item clicked. Navigating to ErrorLogView.");
            NavigationService.Instance.GoTo(nameof(ErrorLogView));
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void About()
        {
            LoggerService.LogInfo("MenuView - About menu item clicked. Launching About window.");
            // The event is raised before ShowDialog because ShowDialog blocks until the About
            // window closes, so listeners react before the modal window appears.
            OnNavigationItemClicked();
            var aboutWindow = new AboutWindow();
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        [RelayCommand]
        public void Licensing()
        {
            LoggerService.LogInfo("MenuView - Licensing menu item clicked. Launching About window.");
            OnNavigationItemClicked();
            var aboutWindow = new AboutWindow();
            // Selecting the licensing tab before ShowDialog makes the shared About window open on
            // that tab, which is all that distinguishes this from About.
            aboutWindow.TabControl.SelectedItem = aboutWindow.LicensingTab;
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        [RelayCommand]
        public void Logout()
        {
            // If there is no application or main window, nothing closes, but NavigationItemClicked
            // is still raised.
            Application.Current?.MainWindow?.Close();
            OnNavigationItemClicked();
        }

        [RelayCommand]
        public void Settings()
        {
            LoggerService.LogInfo("MenuView - Settings Page menu item clicked. Navigating to Settings Page.");
            NavigationService.Instance.GoTo(nameof(SettingsPage));
            OnNavigationItemClicked();
        }
    }
}
