/*
 * Changes pages in the main window's frame named ContentFrame, either by view name, by opening a
 * breath-test feedback page for a test type, or by reloading the current page. Each call looks the
 * frame up again and does nothing when there is no application, main window or frame.
 */
using Meldedex.App.WPF.Views;
using Meldedex.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Services.Navigation
{
    public class NavigationService : INavigationService
    {
        private static INavigationService _instance;

        public static INavigationService Instance
        {
            get
            {
                _instance ??= new NavigationService();
                return _instance;
            }
        }

        public void GoTo(string view)
        {
            var frame = (Frame)Application.Current?.MainWindow?.FindName("ContentFrame");
            // For example, "Home" becomes the relative address "Views/Home.xaml".
            frame?.Navigate(new Uri($"Views/{view}.xaml", UriKind.RelativeOrAbsolute));
        }


        public void GoToBreathTest(TestType testType)
        {
            var frame = (Frame)Application.Current?.MainWindow?.FindName("ContentFrame");
            frame?.Navigate(new BreathManeuverFeedbackView(testType));
        }

        public void Refresh()
        {
            var frame = (Frame)Application.Current?.MainWindow?.FindName("ContentFrame");
            frame?.NavigationService.Refresh();
        }
    }
}
