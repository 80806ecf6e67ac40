/*
 * Sets a Bluetooth status icon and a localized description from a nullable connection flag, and
 * always shows the status button.
 */
using System.Windows;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels
{
    public class BluetoothViewModel : StatusViewModel
    {
        private const string RedBluetoothImagePath = "../Resources/Images/DeviceInfo/bluetooth_red.png";
        private const string GreenBluetoothImagePath = "../Resources/Images/DeviceInfo/bluetooth_green.png";
        
        public BluetoothViewModel(bool? deviceConnected)
        {
            StatusBarButtonVisibility = Visibility.Visible;

            // Null and false both take the red "not connected" branch.
            switch (deviceConnected) 
            {
                case true:
                    ImagePath = GreenBluetoothImagePath;
                    Description = I18N.LocalString("DeviceIsConnected"); 
                    break;
                default:
                    ImagePath = RedBluetoothImagePath;
                    Description = I18N.LocalString("DeviceNotConnected"); 
                    break;
            }
        }
    }
}
