/*
 * Wraps a Windows Bluetooth LE device as an IDevice: Connect asks for access, fetches the GATT
 * services uncached and with retries, and by default subscribes to every characteristic that
 * supports Notify. Incoming values reach subscribers through NotificationReceived, while reads and
 * writes resolve a characteristic by UUID through a shared cache filled by both the subscribe and
 * the lookup paths. Connect must succeed before the other operations, since they all depend on the
 * stored services result. Any GATT failure along these paths disposes the device, after which
 * Connect throws because the native device is gone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Meldedex.Device;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using Meldedex.Logging;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace Meldedex.Device.Windows
{
    /// <summary>
    /// Asynchronous reads and writes are serialized by a SemaphoreSlim, while cache edits and
    /// disposal take a monitor lock on that same semaphore object.
    /// </summary>
    public class BleDevice : IDevice, IDisposable
    {
        /// <summary>
        /// Becomes null after Dispose, which is how later calls can tell the device has been
        /// released.
        /// </summary>
        protected BluetoothLEDevice device;
        public event EventHandler<DeviceNotificationEventArgs> NotificationReceived;

        /// <summary>
        /// Keyed by characteristic UUID; holds subscribed characteristics, which carry the
        /// ValueChanged handler, and plain lookup results, which do not.
        /// </summary>
        private Dictionary<Guid, GattCharacteristic> _characteristicsCache = new Dictionary<Guid, GattCharacteristic>();
        /// <summary>
        /// Count of one, so at most one read, write or notification setup runs at a time.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        public object NativeDevice { get; set; }
        /// <summary>
        /// Set only by Connect; Dispose uses it to release each service, and the lookup and
        /// subscribe paths read their services from it.
        /// </summary>
        private GattDeviceServicesResult _servicesResult = null;

        public BleDevice(object nativeDevice)
        {
            LoggerService.LogDebug("BLE Device initialization started.");
            NativeDevice = nativeDevice;
            // A value that is not a BluetoothLEDevice leaves the field null, so construction still
            // succeeds and the later Connect call throws instead.
            device = NativeDevice as BluetoothLEDevice;
            LoggerService.LogDebug("BLE Device initialized.");
        }

        public async Task Connect(bool enableNotifications = true)
        {
            LoggerService.LogInfo("Attempting to connect to BLE device.");
            if (device == null)
            {
                LoggerService.LogError("Failed to connect: The native BLE device is not initialized.");
                throw new InvalidOperationException("The native device is not initialized.");
            }

            // Connecting again while the link is already up is treated as an error, not as a
            // no-op.
            if (device.ConnectionStatus == BluetoothConnectionStatus.Connected)
            {
                LoggerService.LogError("Failed to connect: BLE device is already connected.");
                throw new InvalidOperationException("BLE device is already connected.");
            }

            // A denied request disposes the device before throwing, so this instance cannot be
            // used again afterwards.
            DeviceAccessStatus accessStatus = await device.RequestAccessAsync();
            if (accessStatus != DeviceAccessStatus.Allowed)
            {
                LoggerService.LogError("Failed to connect: Access to Bluetooth device is denied.");
                this.Dispose();
                throw new UnauthorizedAccessException("Access to Bluetooth device is denied.");
            }
            // Only exceptions are retried: with 4 attempts and 1 s delay, up to four calls are
            // made with three one-second waits between them. A result that returns with a
            // non-success status is accepted without a retry and handled below.
            _servicesResult = await RetryAsync(async () => await device.GetGattServicesAsync(BluetoothCacheMode.Uncached), 4, TimeSpan.FromSeconds(1));

            // A null result compares as not equal, so the comparison yields false and the else
            // branch disposes the device and throws with an empty status.
            if (_servicesResult?.Status == GattCommunicationStatus.Success == true)
            {
                if (enableNotifications)
                    await EnableNotifications();

                LoggerService.LogInfo("BLE device connected.");
            }

            else
            {
                this.Dispose();
                throw new Exception($"Error accessing GATT services: {_servicesResult?.Status}");
            }
        }
        /// <summary>
        /// Runs the action until it succeeds or maxAttempts is reached, then rethrows the last
        /// exception with its original stack. A maxAttempts of zero or less skips the loop and
        /// reaches the final throw.
        /// </summary>
        private async Task<T> RetryAsync<T>(Func<Task<T>> action, int maxAttempts, TimeSpan delay)
        {
            int attempt = 1;
            while (attempt <= maxAttempts)
            {
                try
                {
                    return await action();
                }
                catch (Exception ex)
                {
                    LoggerService.LogError($"Attempt {attempt} failed: {ex.Message}");
                    // On the last attempt the error propagates at once, without a delay.
                    if (attempt == maxAttempts)
                    {
                        throw;
                    }
                    await Task.Delay(delay);
                }
                attempt++;
            }
            // Reached only when the loop never runs, that is when maxAttempts is below 1.
            throw new InvalidOperationException("Unreachable code reached.");
        }

        /// <summary>
        /// Returns false when the device reports a non-success write status; lookup failures still
        /// throw.
        /// </summary>
        public async Task<bool> Send(byte[] data)
        {
            return await WriteCharacteristicAsync(MeldedexUuids.FeatureWriteCharacteristic, data);
        }

        public async Task EnableNotifications()
        {
            LoggerService.LogDebug("Enabling notifications for BLE device.");


            // Held for the whole enumeration, so reads and writes wait until every subscription is
            // done.
            await _semaphore.WaitAsync();

            try
            {
                // A missing or failed services result disposes the device and returns without an
                // exception.
                if (_servicesResult?.Status != GattCommunicationStatus.Success)
                {
                    LoggerService.LogError($"Error accessing GATT services: {_servicesResult?.Status}");
                    this.Dispose();
                    return;
                }
                foreach (var service in _servicesResult.Services)
                {
                    // Uncached, so the characteristics come from the device rather than from the
                    // system cache.
                    var serviceCharacteristicResult = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
                    if (serviceCharacteristicResult.Status != GattCommunicationStatus.Success)
                    {
                        LoggerService.LogError($"Error accessing characteristics for service {service.Uuid}: {serviceCharacteristicResult.Status}");
                        // One service that fails is logged and skipped, so subscriptions on the
                        // other services still go ahead.
                        continue;
                    }
                    foreach (var characteristic in serviceCharacteristicResult.Characteristics)
                    {
                        await SubscribeToCharacteristicIfNotifiable(characteristic);
                    }
                    LoggerService.LogInfo("Device Characteristics Subscribed for notifications.");
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogError($"An error occurred while enabling notifications: {ex.Message}");
                // As when services are missing, the device is released, and Connect fails.
                this.Dispose();
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Raised for each subscribed characteristic. The value buffer is copied into a new byte
        /// array that is handed to subscribers together with the characteristic UUID.
        /// </summary>
        private void Characteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (NotificationReceived != null)
            {
                LoggerService.LogDebug($"Notifying to process: {sender.Uuid} - {MeldedexUuids.GetName(sender.Uuid)}");
                var data = args.CharacteristicValue.ToArray();
                // The null-conditional call still guards against the last subscriber leaving
                // between the check and the call.
                NotificationReceived?.Invoke(this, new DeviceNotificationEventArgs(sender.Uuid, data));

            }
            else
            {
                LoggerService.LogDebug($"No subscriber to process: {sender.Uuid} - {MeldedexUuids.GetName(sender.Uuid)}");

            }


        }

        /// <summary>
        /// Detaches the handler from each cached characteristic but does not write the descriptor
        /// back on the device.
        /// </summary>
        public void DisableNotifications()
        {
            LoggerService.LogInfo("Disabling notifications for BLE device.");
            // Takes the monitor, not the semaphore count, so it can run while a read or write
            // holds the semaphore.
            lock (_semaphore)
            {
                foreach (var characteristic in _characteristicsCache.Values)
                {
                    characteristic.ValueChanged -= Characteristic_ValueChanged;
                }
                // Also drops lookup-only entries, so the next read or write enumerates the
                // services again.
                _characteristicsCache.Clear();
            }
        }
        /// <summary>
        /// Holds the semaphore across the lookup, which only takes the separate monitor lock, so
        /// the two never block each other.
        /// </summary>
        public async Task<byte[]> ReadCharacteristicAsync(Guid characteristicUuid)
        {
            await _semaphore.WaitAsync();
            try
            {
                var characteristic = await GetCharacteristicByUuidAsync(characteristicUuid);
                GattReadResult result = await characteristic.ReadValueAsync();
                if (result.Status == GattCommunicationStatus.Success)
                {
                    return result.Value.ToArray();
                }
                {
                    // Any non-success read status becomes an exception; unlike a write, a read
                    // never returns a failure value.
                    throw new Exception("Read operation failed.");
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }
        public async Task<bool> WriteCharacteristicAsync(Guid characteristicUuid, byte[] data)
        {
            await _semaphore.WaitAsync();
            try
            {
                var characteristic = await GetCharacteristicByUuidAsync(characteristicUuid);
                // Sends the bytes through a buffer view of the array with the default write
                // option.
                var writeResult = await characteristic.WriteValueAsync(data.AsBuffer());

                if (writeResult != GattCommunicationStatus.Success)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                _semaphore.Release();
            }
        }
        private async Task SubscribeToCharacteristicIfNotifiable(GattCharacteristic characteristic)
        {
            LoggerService.LogDebug($"Checking if characteristic {characteristic.Uuid} is notifiable.");
            // Only the Notify flag is tested, so a characteristic that supports just Indicate
            // takes the else branch and is skipped.
            var isNotifiable = (characteristic.CharacteristicProperties & GattCharacteristicProperties.Notify) != 0;

            if (isNotifiable)
            {
                // Writes the client configuration descriptor so the device starts sending
                // notifications; the handler is attached only once this succeeds.
                var status = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
                if (status == GattCommunicationStatus.Success)
                {
                    lock (_semaphore)
                    {
                        // Handler is attached only after the descriptor write succeeds, so every
                        // cached characteristic has exactly one handler, which
                        // DisableNotifications later removes. One subscribed by an earlier call
                        // loses its handler first.
                        if (_characteristicsCache.TryGetValue(characteristic.Uuid, out var subscribed))
                            subscribed.ValueChanged -= Characteristic_ValueChanged;
                        characteristic.ValueChanged += Characteristic_ValueChanged;
                        _characteristicsCache[characteristic.Uuid] = characteristic;
                    }
                    LoggerService.LogInfo($"Subscribed to characteristic {characteristic.Uuid}");
                }
                else
                {
                    LoggerService.LogError($"Failed to subscribe to characteristic {characteristic.Uuid}: {status}");
                }
            }
            else
            {
                LoggerService.LogInfo($"Characteristic {characteristic.Uuid} does not support Notify or Indicate properties.");
            }
        }

        /// <summary>
        /// A cache hit returns at once. On a miss, services are walked in order and the first
        /// characteristic whose UUID matches is returned.
        /// </summary>
        public async Task<GattCharacteristic> GetCharacteristicByUuidAsync(Guid characteristicUuid)
        {
            LoggerService.LogDebug($"Retrieving characteristic by UUID: {characteristicUuid}");
            // Lookup is serialized with the subscribe and disable paths, and so are the miss
            // path's writes below.
            lock (_semaphore)
            {
                if (_characteristicsCache.TryGetValue(characteristicUuid, out var characteristic))
                {
                    return characteristic;
                }
            }

            // A lookup before a successful Connect disposes the device and throws.
            if (_servicesResult?.Status != GattCommunicationStatus.Success)
            {
                LoggerService.LogError("Error accessing GATT services.");
                this.Dispose();
                throw new Exception("Error accessing GATT services.");
            }
            foreach (var service in _servicesResult.Services)
            {
                // Unlike the subscribe path, this call uses the default cache mode.
                var serviceCharacteristicResult = await service.GetCharacteristicsAsync();
                if (serviceCharacteristicResult.Status == GattCommunicationStatus.Success)
                {
                    foreach (var characteristic in serviceCharacteristicResult.Characteristics)
                    {
                        // Every characteristic seen before the match is cached too, so later
                        // lookups for those skip service enumeration. These entries carry no
                        // ValueChanged handler, so they never replace a subscribed entry.
                        lock (_semaphore) _characteristicsCache.TryAdd(characteristic.Uuid, characteristic);
                        // Stops at the first match, so characteristics after it in the same
                        // service and in later services are not cached here.
                        if (characteristic.Uuid == characteristicUuid)
                        {
                            return characteristic;
                        }
                    }
                }
                else
                {
                    // Unlike in EnableNotifications, one failing service ends the whole lookup and
                    // disposes the device.
                    LoggerService.LogError($"Error accessing service characteristics : service {service.Uuid}");
                    this.Dispose();
                    throw new Exception("Error accessing service characteristics.");
                }
            }
            // Reached after every service has been searched; the characteristics seen along the
            // way stay cached.
            LoggerService.LogError($"Characteristic with UUID {characteristicUuid} not found.");
            throw new Exception($"Characteristic with UUID {characteristicUuid} not found.");
        }

        /// <summary>
        /// Performs the same uncached fetch that Connect makes, but with no retries.
        /// </summary>
        private async Task<GattDeviceServicesResult> GetServicesAsync()
        {
            return await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);
        }

        /// <summary>
        /// Does not clear event handlers or the cache; it releases the services and the native
        /// device once.
        /// </summary>
        public void Dispose()
        {
            LoggerService.LogDebug("Disposing BLE device and resources.");

            lock (_semaphore)
            {
                if (device != null)
                {
                    // Services are released before the device, and only when the fetch succeeded,
                    // so a null or failed result releases just the device.
                    if (_servicesResult?.Status == GattCommunicationStatus.Success == true)
                        foreach (var service in _servicesResult.Services)
                        {
                            service.Dispose();
                        }
                    device.Dispose();
                    // Clearing the field makes a second Dispose do nothing and makes later Connect
                    // calls throw.
                    device = null;
                }
            }
        }
    }
}
