/*
 * Code-behind for the users tab control. It loads its XAML and logs on construction.
 */
using System.Windows.Controls;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views
{
    public partial class UsersTabContentView : UserControl
    {
        public UsersTabContentView()
        {
            InitializeComponent();

            LoggerService.LogDebug("UsersTabContentView initialized.");
        }
    }
}
