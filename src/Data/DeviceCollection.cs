/*
 * Holds two device lists, grouped by manufacturer, as settable properties.
 */
using System.Collections.Generic;

namespace ValdeTra.Data
{
    public class DeviceCollection
    {
        public List<DeviceInfo> XiaomiDevices { get; set; }
        public List<DeviceInfo> SamsungDevices { get; set; }
    }
}
