using Meldedex.Common.Resources.Languages;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ErrorPopUp.xaml
    /// </summary>
    public partial class ErrorPopUp : WindowBase
    {
        public ErrorPopUp(string message,string title)
        {
            InitializeComponent();
            MessageTextBlock.Text = message;
            Title = title;
        }

        /// <summary>
        /// Shows the error pop up window
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        /// <param name="title">The title of the window.</param>
        public static void ShowError(string message,string? title = null)
        {
            // Invoke runs on the UI thread and waits. ShowError can be called from any thread, but
            // the caller blocks until the dialog closes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Only a null title gets the localized default; an empty string stays empty.
                ErrorPopUp window = new(message, title ?? I18N.LocalString("Error"))
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };
                window.ShowDialog();
            });
        }
    }
}
