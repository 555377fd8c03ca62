
/*
 * Chooses a DeviceCode from a device id's length alone: ids of up to twelve characters give
 * TISSOT, and longer ids give STARLTE.
 */
namespace ValdeTra.Helpers
{
    public static class DeviceCodeHelper
    {
        public static DeviceCode GetDeviceCode(string deviceId)
        {
            if (deviceId.Length <= 12)
            { 
                return DeviceCode.TISSOT;
            }
            return DeviceCode.STARLTE;
        }
    }
}
