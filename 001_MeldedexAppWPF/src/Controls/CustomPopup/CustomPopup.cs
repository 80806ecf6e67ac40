/*
 * Ties the popup's open state to a bindable bool that binds two-way by default. Setting PopupState
 * opens or closes the popup, and each Closed event writes false back, so a bound source stays in
 * step even when the popup closes itself. The background brush is applied to the child every time
 * the popup opens.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Meldedex.App.WPF.Controls.CustomPopup;

/// <summary>
/// A popup opened and closed by PopupState, drawn on PopupBackground.
/// </summary>
public class CustomPopup : Popup
{
    public static readonly DependencyProperty PopupStateProperty = DependencyProperty.Register(
        nameof(PopupState), typeof(bool), typeof(CustomPopup),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CustomPopup)d).IsOpen = (bool)e.NewValue));

    public static readonly DependencyProperty PopupBackgroundProperty = DependencyProperty.Register(
        nameof(PopupBackground), typeof(Brush), typeof(CustomPopup), new PropertyMetadata(null));

    public CustomPopup()
    {
        Opened += (_, _) =>
        {
            // Only a Panel child takes the brush; any other kind of child keeps its own
            // background.
            if (Child is Panel panel) panel.Background = PopupBackground;
        };
        Closed += (_, _) => PopupState = false;
    }

    public bool PopupState
    {
        get => (bool)GetValue(PopupStateProperty);
        set => SetValue(PopupStateProperty, value);
    }

    public Brush PopupBackground
    {
        get => (Brush)GetValue(PopupBackgroundProperty);
        set => SetValue(PopupBackgroundProperty, value);
    }
}
