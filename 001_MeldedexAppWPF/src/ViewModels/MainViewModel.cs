/*
 * Groups the toolbar and device-info view models that the main window binds to, plus the toolbar
 * tooltip text.
 */
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels;

public class MainViewModel
{
    public MainViewModel(MainToolbarViewModel mainToolbarViewModel, DeviceInfoViewModel deviceInfo)
    {        
        MainToolbar = mainToolbarViewModel;
        DeviceInfo = deviceInfo;
    }

    public MainToolbarViewModel MainToolbar { get; private set; }
    /// <summary>
    /// This property is static, so each construction replaces the single value shared by every
    /// instance.
    /// </summary>
    public static DeviceInfoViewModel DeviceInfo { get; private set; }
    public string MainToolbarTooltipText => I18N.LocalString("MenuToolTip");
}
