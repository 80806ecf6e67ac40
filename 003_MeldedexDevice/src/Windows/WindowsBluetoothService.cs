/*
 * Reads the default adapter's radio once, in the background when the single shared instance is
 * built, and then follows its StateChanged event. Every reading goes through UpdateState, which
 * raises OnBluetoothStateChanged only when the on/off value differs from LastState.
 */
using Meldedex.Logging;
using Windows.Devices.Bluetooth;
using Windows.Devices.Radios;

namespace Meldedex.Device.Windows;

/// <summary>
/// Watches the default adapter's Bluetooth radio and reports each change of its on/off state.
/// LastState stays null until the radio has been read.
/// </summary>
public class WindowsBluetoothService : IBluetoothService
{
    public static WindowsBluetoothService Instance { get; } = new();

    private Radio? _radio;

    private WindowsBluetoothService()
    {
        // The task is not awaited, so construction returns at once and any exception is only
        // logged inside WatchRadioAsync.
        _ = WatchRadioAsync();
    }

    public event EventHandler<bool>? OnBluetoothStateChanged;

    public bool? LastState { get; private set; }

    private async Task WatchRadioAsync()
    {
        try
        {
            BluetoothAdapter? adapter = await BluetoothAdapter.GetDefaultAsync();
            _radio = adapter == null ? null : await adapter.GetRadioAsync();
            if (_radio == null)
            {
                // A missing adapter or radio counts as off, so LastState becomes false rather than
                // staying null.
                UpdateState(false);
                return;
            }

            _radio.StateChanged += (radio, _) => UpdateState(radio.State == RadioState.On);
            UpdateState(_radio.State == RadioState.On);
        }
        catch (Exception ex)
        {
            LoggerService.LogError($"Could not watch the Bluetooth radio: {ex.Message}");
        }
    }

    private void UpdateState(bool isOn)
    {
        // The first reading always gets through, because LastState starts as null.
        if (LastState == isOn) return;
        LastState = isOn;
        OnBluetoothStateChanged?.Invoke(this, isOn);
    }
}
