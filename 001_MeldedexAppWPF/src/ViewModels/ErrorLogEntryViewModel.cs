using System;
using Meldedex.Common.Domain;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// ViewModel Object based around a TestError object with add'l device info
/// </summary>
public class ErrorLogEntryViewModel
{
    #region Constructors

    /// <summary>
    /// testError and device must be non-null
    /// </summary>
    public ErrorLogEntryViewModel(TestError testError, DomainDevice device)
    {
        // Optional readings become empty strings so the grid shows blank cells instead of null.
        ErrorDateTime = testError.ErrorDateTime;
        ErrorMessage = testError.ErrorMessage ?? string.Empty;
        Humidity = testError.Humidity is not null ? $"{testError.Humidity:F0}%" : string.Empty;
        Pressure = testError.Pressure is not null ? $"{testError.Pressure:F0}" : string.Empty;
        Temperature = testError.Temperature is not null ? $"{testError.Temperature:F0}" : string.Empty;
        SerialNumber = device.DeviceSerialNumber ?? string.Empty;
        // A null version becomes an empty string through the interpolation.
        FirmwareVersion = $"{device.FirmwareVersion}";
        SoftwareVersion = device.SoftwareVersion ?? string.Empty;
    }

    #endregion Constructors

    #region Public Properties

    public DateTime ErrorDateTime { get; set; }

    public string? ErrorMessage { get; set; }

    public string Humidity { get; set; }

    public string Pressure { get; set; }

    public string Temperature { get; set; }

    public string SerialNumber { get; set; }

    public string FirmwareVersion { get; set; }

    public string SoftwareVersion { get; set; }

    #endregion Public Properties
}
