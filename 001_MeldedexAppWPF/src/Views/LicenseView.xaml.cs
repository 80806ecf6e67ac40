/*
 * User control that loads its XAML and binds to a new LicenseSettingViewModel for each instance.
 */
using System.Windows;
using System.Windows.Controls;
using Meldedex.Logging;
using Meldedex.App.WPF.ViewModels;

namespace Meldedex.App.WPF.Views
{
    public partial class LicenseView : UserControl
    {
        public LicenseView()
        {
            InitializeComponent();
            DataContext = new LicenseSettingViewModel();
        }
    }
}
