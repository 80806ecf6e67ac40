/*
 * Code-behind that binds a device-status user control to the device info exposed by MainViewModel.
 */
using Meldedex.App.WPF.ViewModels;
using Meldedex.Logging;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Controls
{
    /// <summary>
    /// Interaction logic for DeviceStatusesUserControl.xaml
    /// </summary>
    public partial class DeviceStatusesUserControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceStatusesUserControl()
        {
            InitializeComponent();
            // Every binding in the control's XAML that has no source of its own resolves against
            // this object.
            DataContext = MainViewModel.DeviceInfo;
            LoggerService.LogDebug("DeviceStatusesUserControl initialized.");
        }
    }
}
