/*
 * Holds one attached device as GetConnectedDevices reports it, plus selection and progress flags.
 */
namespace ValdeTra
{
    public class DeviceInfo
    {
        public bool Selected { get; set; }
        public string DeviceId { get; set; }
        public string ManufacturerType { get; set; } = "Undefined";
        public string Status { get; set; }
        public bool InProgress { get; set; }
        public DeviceCode DeviceCode { get; set; }
    }


}
