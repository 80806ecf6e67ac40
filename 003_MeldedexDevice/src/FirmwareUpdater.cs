using Meldedex.Device;
using Meldedex.Device.Windows;
using Meldedex.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Security.Cryptography;
using Windows.Devices.Bluetooth;
namespace Meldedex.Device
{
    public class FirmwareUpdater
    {
        /// <summary>
        /// Caps each raw data write, so no single write is longer than one flash page.
        /// </summary>
        const int F150_FLASH_PAGE_SIZE = 256;  /// F150 device implements 256 bytes as the Flash page size!

        const byte STOP_ALL_UPLOAD = 0x00;
        const byte USER_CONF_UPLOAD = 0x01;
        const byte APPLICATION_UPLOAD = 0x02;
        const byte END_FILE_TRANSFER = 0x06;
        /// <summary>
        /// Sent on the base address characteristic after the last chunk; the same byte value also
        /// means something else as a status code.
        /// </summary>
        const byte UPLOAD_FINISHED = 0x07;
        const byte CANCEL_UPLOAD = 0x08;
        /// <summary>
        /// Status codes start here; they arrive on the confirm characteristic, so 0x01 and 0x02
        /// here do not clash with the upload codes above.
        /// </summary>
        const byte REBOOT_CONFIRMED = 0x01;
        const byte READY_TO_RECEIVE_FILE = 0x02;
        const byte NOT_READY_TO_RECEIVE_FILE = 0x03;

        /// <summary>
        /// Only the two low bytes go out in SendBaseAddr, 0x00 then 0xC0; the 0x07 byte is replaced
        /// by the trailing zero.
        /// </summary>
        const ulong baseAddr = 0x07C000;
        GattCharacteristic baseAddrCharacteristic;
        byte statusCode;
        TaskCompletionSource<bool> confirmEventSource;

        /// <summary>
        /// Status codes other than the three below are stored but leave the pending task open.
        /// </summary>
        void ConfirmCharHandler(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            DataReader reader = DataReader.FromBuffer(args.CharacteristicValue);
            // statusCode is kept as well as the task result, because the transfer loop and the
            // final check read it directly.
            statusCode = reader.ReadByte();
            if (statusCode == NOT_READY_TO_RECEIVE_FILE)
            {
                LoggerService.LogInfo("> Device: NOT Ready to receive File! - Terminating Script.");
                // SetResult throws if the task is already complete, so each source can take only
                // one status notification.
                confirmEventSource.SetResult(false);
            }
            else if (statusCode == READY_TO_RECEIVE_FILE)
            {
                LoggerService.LogInfo("> Device: Ready to receive File! - Starting transfer.");
                confirmEventSource.SetResult(true);
            }
            else if (statusCode == REBOOT_CONFIRMED)
            {
                LoggerService.LogInfo("> Device: Finalized Image reception - Rebooting.");
                confirmEventSource.SetResult(true);
            }
        }

        /// <summary>
        /// Returns false on missing characteristics, a refused upload or any exception; true once
        /// the device reports the end of the image.
        /// </summary>
        public async Task<bool> UpdateDevice(BleDevice device, string firmwareFile)
        {
            //Find and Configure both of the required Characteristics for the DFU process
            baseAddrCharacteristic = await device.GetCharacteristicByUuidAsync(MeldedexUuids.FuotaBaseAddrCharacteristic);
            GattCharacteristic confirmChar = await device.GetCharacteristicByUuidAsync(MeldedexUuids.FuotaConfirmCharacteristic);
            GattCharacteristic rawDataChar = await device.GetCharacteristicByUuidAsync(MeldedexUuids.FuotaRawDataCharacteristic);

            if (baseAddrCharacteristic == null || confirmChar == null || rawDataChar == null)
            {
                LoggerService.LogError("Required characteristics not found!");
                return false;
            }
            try
            {
                //Inspired on the ANDROID DFU Code of NORDIC SEMICONDUCTORS / Android Libraries
                //This code tries to get the higher MTU allowed to fill the BLE Packages fully with "firmware code" to improve transfer performance
                using GattSession gattSession = await GattSession.FromDeviceIdAsync(BluetoothDeviceId.FromId((device.NativeDevice as BluetoothLEDevice).DeviceId));
                // Three bytes of each PDU go to the ATT write header. For example, with a 247-byte
                // PDU chunks are 244 bytes; with 517 they are capped at 256.
                int chunkSize = gattSession.MaxPduSize - 3 > F150_FLASH_PAGE_SIZE ? F150_FLASH_PAGE_SIZE : gattSession.MaxPduSize - 3;

                //Load all file to be transferred
                byte[] fileData = File.ReadAllBytes(firmwareFile);
                int fileSize = fileData.Length;
                
                LoggerService.LogInfo(">> Registering for notifications");
                //We need to setup the correct ID to implement the correct STATE MACHINE in the device while we do the Firmware Transfer!
                confirmEventSource = new TaskCompletionSource<bool>();
                //Confirm/Status character --> Host is receiving events!
                confirmChar.ValueChanged += ConfirmCharHandler;
                // Notifications must be enabled before APPLICATION_UPLOAD is sent, or the device's
                // reply would not reach ConfirmCharHandler.
                await confirmChar.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);

                //Tell the device is about to receive the header for the FUOTA transfer
                LoggerService.LogInfo(">> Sending APPLICATION_UPLOAD");
                // The handler and the fresh task source are in place before this write, so an
                // early reply still completes the wait.
                await SendBaseAddr(APPLICATION_UPLOAD);

                //Wait for the reply!
                await confirmEventSource.Task;

                //The handler sets the task as complete, let's invalidate the object so that we may reuse it!
                confirmEventSource = new TaskCompletionSource<bool>();

                LoggerService.LogInfo(">> Starting the file transfer");

                //Start Sending Packets of Flash Page Size having in mind the PDU Size reported!
                int chunkIndex = 0;
                // A NOT_READY reply leaves statusCode at 0x03, so the loop sends nothing.
                while (statusCode == READY_TO_RECEIVE_FILE && chunkIndex < fileSize)
                {
                    // The last chunk takes what is left; for example, 1000 bytes at 244 per chunk
                    // give four full writes and one of 24 bytes.
                    int length = Math.Min(fileSize - chunkIndex, chunkSize);
                    byte[] toSend = new byte[length];
                    Array.Copy(fileData, chunkIndex, toSend, 0, length);
                    await rawDataChar.WriteValueAsync(toSend.AsBuffer());
                    chunkIndex += length;
                }

                // Sent even when no chunk went out, so the device always hears the end of the
                // upload.
                await SendBaseAddr(UPLOAD_FINISHED);

                //Transfer has finished, check status code and exit with Failure or Success messages
                // A device that confirms the reboot straight away has already completed the wait.
                if (statusCode == READY_TO_RECEIVE_FILE || statusCode == REBOOT_CONFIRMED)
                {
                    LoggerService.LogInfo("> Image Fully queued in Host - Waiting for BLE Transfer to finish.");
                    // Completes on the device's next recognised status, such as REBOOT_CONFIRMED.
                    await confirmEventSource.Task;
                    return true;
                }

                LoggerService.LogError("Final status code was not READY_TO_RECEIVE_FILE or REBOOT_CONFIRMED");
                return false;
            }
            catch (Exception e)
            {
                // Any failure, including a missing file or a failed write, ends here and returns
                // false.
                LoggerService.LogInfo("!!OTA: " + e.Message);
                return false;
            }
            finally
            {
                // Each run removes its own handler, so later runs on the same characteristic do not
                // complete this run's task.
                confirmChar.ValueChanged -= ConfirmCharHandler;
            }
        }

        async Task SendBaseAddr(byte code)
        {
            // The four bytes are the code, the low byte of baseAddr, its next byte, then zero.
            var setAddr = new byte[] { code, (byte)((baseAddr >> 0) & 0xFF), (byte)((baseAddr >> 8) & 0xFF), 0 };
            await baseAddrCharacteristic.WriteValueAsync(setAddr.AsBuffer());
        }
    }
}
