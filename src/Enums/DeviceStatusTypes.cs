/*
 * Two device states, recovery or normal, as a plain enum.
 */
namespace ValdeTra.Enums
{
    public enum DeviceStatusTypes
    {
        Recovery,
        Device
    }
}
