using System;

namespace Meldedex.Device
{
    /// <summary>
    /// Use an object to hold the notification data received
    /// </summary>
    public class DeviceNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Notification Data ID
        /// </summary>
        public Guid NotificationId { get; }
        /// <summary>
        /// Notification data payload
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Constructor for Device Notification 
        /// </summary>
        /// <param name="uuid">ID of notification</param>
        /// <param name="data">Payload data</param>
        public DeviceNotificationEventArgs(Guid uuid, byte[] data)
        {
            // No check is made here, so the empty Guid and a null payload pass through unchanged.
            NotificationId = uuid;
            // The array is kept as given, so a later change to the caller's buffer shows up to
            // every listener.
            Data = data;
        }

    }

}
