/*
 * Wraps the static ErrorPopUp.ShowError in a lazily created shared instance behind
 * IErrorPopUpService, so callers can go through the interface; the one-argument overload passes a
 * null title.
 */
using Meldedex.App.WPF.Controls;

namespace Meldedex.App.WPF.Services.PopUp
{
    internal class ErrorPopUpService : IErrorPopUpService
    {
        private static ErrorPopUpService? _instance;
        private ErrorPopUpService() { }

        public static IErrorPopUpService Instance
        {
            get
            {
                _instance ??= new ErrorPopUpService();
                return _instance;
            }
        }

        public void ShowError(string message, string title)
        {
            ErrorPopUp.ShowError(message, title);
        }

        public void ShowError(string message)
        {
            ErrorPopUp.ShowError(message, null);
        }
    }
}
