// Stand-in for Microsoft.Phone.Info: the device's facts, plain defaults that the host may set.
namespace Microsoft.Phone.Info
{
    using System;
    using System.Collections.Generic;

    public static class DeviceExtendedProperties
    {
        /// <summary>The values the phone answers with; the host or a test may change them.</summary>
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
        {
            { "DeviceUniqueId", new byte[] { 0x47, 0x61, 0x6c, 0x6e, 0x65, 0x74, 0x69, 0x78, 0x2d, 0x50, 0x68, 0x6f, 0x6e, 0x65, 0x2d, 0x53, 0x74, 0x75, 0x62, 0x31 } },
            { "ApplicationWorkingSetLimit", 188743680L },
            { "DeviceTotalMemory", 536870912L },
        };

        public static object GetValue(string propertyName)
        {
            object value;
            if (!Values.TryGetValue(propertyName, out value))
            {
                throw new ArgumentOutOfRangeException("propertyName");
            }

            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            return Values.TryGetValue(propertyName, out propertyValue);
        }
    }

    public static class DeviceStatus
    {
        static DeviceStatus()
        {
            DeviceManufacturer = "Stand-in";
            DeviceName = "Phone Stand-in";
        }

        /// <summary>
        /// Settable in this stub and fixed when first read; on the phone DeviceManufacturer and
        /// DeviceName are read-only and come from the device.
        /// </summary>
        public static string DeviceManufacturer { get; set; }

        public static string DeviceName { get; set; }
    }
}
