/*
 * Turns the device's QC status into the header tile. Valid, Expired and Failed get a green, yellow
 * or red image, the localized status text as Value, and a Description prefixed with the localized
 * QC title. Any other value also turns off the more-info button and sets no image or text.
 */
using System.Windows;
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// DeviceInfo View Model for the quality-control status of the Meldedex Device
/// </summary>
public class QualityControlViewModel : StatusViewModel
{
    #region Constants

    private const string RedQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_red.png";
    private const string YellowQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_yellow.png";
    private const string GreenQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_green.png";

    #endregion Constants

    #region Constructors

    public QualityControlViewModel(QCStatus? status)
    {
        // The state is only set here, so a changed status needs a new instance.
        SetQualityControlModel(status);
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Disabled or unknown QC hides the tile.
    /// </summary>
    private void SetQualityControlModel(QCStatus? status)
    {
        switch (status)
        {
            case QCStatus.Valid:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = GreenQualityControlImagePath;
                break;

            case QCStatus.Expired:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = YellowQualityControlImagePath;
                break;

            case QCStatus.Failed:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = RedQualityControlImagePath;
                break;

            default:
                StatusBarButtonVisibility = Visibility.Collapsed;
                // This uses return instead of break, so the Value, Description and
                // MoreInfoButtonEnabled assignments below are skipped.
                MoreInfoButtonEnabled = false;
                return;
        }

        // status cannot be null here, because only the three matched cases fall through the
        // switch, so reading .Value does not throw.
        Value = status.Value.ToResourceString();
        // For example, an Expired status gives "<QC title>: <expired text>".
        Description = I18N.LocalString("QualityControlTitle") + ": " + Value;
        MoreInfoButtonEnabled = true;
    }

    #endregion Public Methods
}
