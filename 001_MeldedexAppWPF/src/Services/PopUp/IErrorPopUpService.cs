namespace Meldedex.App.WPF.Services.PopUp
{
    /// <summary>
    /// Offers two overloads; the one without a title leaves the popup's title to the
    /// implementation.
    /// </summary>
    public interface IErrorPopUpService
    {
        /// <summary>
        /// Shows an error popup
        /// </summary>
        /// <param name="message">The body of the popup</param>
        /// <param name="title">The title of the popup</param>
        void ShowError(string message, string title);

        /// <summary>
        /// Shows an error popup
        /// </summary>
        /// <param name="message">The body of the popup</param>
        void ShowError(string message);
    }
}
