using System;
using System.Collections.Generic;

namespace Meldedex.Device
{
    /// <summary>
    /// Guids are stored as parsed values, so comparisons and dictionary lookups match on value
    /// regardless of the letter case in the source text.
    /// </summary>
    public struct MeldedexUuids
    {
        /// <summary>
        /// Make the Meldedex task BLE service available while having the bluetooth LE formatted version of the Meldedex UUID right here for use 
        /// </summary>
        public static readonly Guid Service = Guid.Parse("0000fe40-cc7a-482a-984a-7f2ed5b3e58f");
        /// <summary>
        /// The update service shares its first group pattern with Service but uses 0xfe20; its
        /// three characteristics below carry 0xfe22 to 0xfe24.
        /// </summary>
        public static readonly Guid FuotaService = Guid.Parse("0000fe20-cc7a-482a-984a-7f2ed5b3e58f");

        /// <summary>
        /// Characteristics for Meldedex BLE service (based on the UUID generated from Meldedex REPO, file "meldedex_ble.python")
        /// </summary>
        public static readonly uint ShortService = 0xFC8D;
        /// <summary>
        /// Every characteristic Guid here shares the same tail and differs only in the first group,
        /// so a typo there silently points at another characteristic.
        /// </summary>
        public static readonly Guid DeviceInfoCharacteristic = Guid.Parse("0000fe41-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid EnvironmentalInfoCharacteristic = Guid.Parse("0000fe43-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid DeviceStatusCharacteristic = Guid.Parse("0000fe45-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid BreathManeuverCharacteristic = Guid.Parse("0000fe47-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid ErrorStatusCharacteristic = Guid.Parse("0000fe49-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid DebugMessageCharacteristic = Guid.Parse("0000fe4b-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid FeatureWriteCharacteristic = Guid.Parse("0000fe4d-8e22-4541-9d4c-21edae82ed19");
        /// <summary>
        /// Like the other characteristics, this one needs an entry in guidToName for GetName to
        /// return a name for it.
        /// </summary>
        public static readonly Guid UnknownCharacteristic = Guid.Parse("0000fe4f-8e22-4541-9d4c-21edae82ed19");
        /// <summary>
        /// Unlike its neighbours, which step by two from 0xfe41, this one uses 0xfe0b.
        /// </summary>
        public static readonly Guid DeviceCreditsCharacteristic = Guid.Parse("0000fe0b-8e22-4541-9d4c-21edae82ed19");
        

        /// <summary>
        /// Characteristics for Meldedex FOUTA service (based on the UUID generated from Meldedex REPO, file "meldedex_ble_fouta.python")
        /// </summary>
        public static readonly Guid FuotaBaseAddrCharacteristic = Guid.Parse("0000fe22-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid FuotaConfirmCharacteristic = Guid.Parse("0000fe23-8e22-4541-9d4c-21edae82ed19");
        public static readonly Guid FuotaRawDataCharacteristic = Guid.Parse("0000fe24-8e22-4541-9d4c-21edae82ed19");

        /// <summary>
        /// Dictionary for testing to see if a convert stage for Guid -> String is needed.
        /// </summary>
        static readonly Dictionary<Guid, string> guidToName = new Dictionary<Guid, string>
        {
            {
                MeldedexUuids.DeviceInfoCharacteristic,
                "DeviceInfoCharacteristics"
            },
            {
                MeldedexUuids.EnvironmentalInfoCharacteristic,
                "EnvironmentalInfoCharacteristics"
            },
            {
                MeldedexUuids.DeviceStatusCharacteristic,
                "DeviceStatusCharacteristics"
            },
            {
                MeldedexUuids.BreathManeuverCharacteristic,
                "BreathManeuverCharacteristics"
            },
            {
                MeldedexUuids.ErrorStatusCharacteristic,
                "ErrorStatusCharacteristics"
            },
            {
                MeldedexUuids.DebugMessageCharacteristic,
                "DebugMessageCharacteristics"
            },
            {
                MeldedexUuids.FeatureWriteCharacteristic,
                "FeatureWriteCharacteristics"
            },
            {
                MeldedexUuids.UnknownCharacteristic,
                "UnknownCharacteristics"
            },
            {
                MeldedexUuids.DeviceCreditsCharacteristic,
                "DeviceCreditsCharacteristics"
            },
            {
                MeldedexUuids.FuotaBaseAddrCharacteristic,
                "FuotaBaseAddrCharacteristic"
            },
            {
                MeldedexUuids.FuotaConfirmCharacteristic,
                "FuotaConfirmCharacteristic"
            },
            {
                MeldedexUuids.FuotaRawDataCharacteristic,
                "FuotaRawDataCharacteristic"
            },
        };

        /// <summary>
        /// Get Name of the UUID given
        /// </summary>
        /// <param name="guid">UUID to handle</param>
        /// <returns>Name of the UUID given</returns>
        public static string GetName(Guid guid)
        {
            // Returns an empty string, never null, for a Guid missing from guidToName, including
            // Service, FuotaService and any unlisted value.
            return guidToName.TryGetValue(guid, out string characteristic) ? characteristic ?? string.Empty : string.Empty;
        }

    }
}
