/*
 * Shows the preparing-result screen backed by a PreparingTestResultViewModel, and starts the
 * GrowingMarigold animation each time the page loads.
 */
using Meldedex.Logging;
using System.Windows;

namespace Meldedex.App.WPF.Views
{
    /// <summary>
    /// Interaction logic for PreparingTestResultView.xaml
    /// </summary>
    public partial class PreparingTestResultView
    {
        public PreparingTestResultView()
        {
            InitializeComponent();

            DataContext = new ViewModels.PreparingTestResultViewModel();

            LoggerService.LogDebug("PreparingTestResultView initialized.");
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoggerService.LogDebug("PreparingTestResultView - Page loaded. Starting timer and animation.");
            // Runs on Loaded rather than in the constructor, so the animation starts once the page
            // is in the visual tree.
            GrowingMarigold.Start();
        }
    }
}
