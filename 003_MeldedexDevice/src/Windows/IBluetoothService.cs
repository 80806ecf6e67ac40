/*
 * Exposes Bluetooth state changes as a bool event and a nullable last-known state.
 */
namespace Meldedex.Device.Windows;

public interface IBluetoothService
{
    event System.EventHandler<bool>? OnBluetoothStateChanged;

    bool? LastState { get; }
}
