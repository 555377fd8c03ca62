/*
 * Enumerates two device names as plain enum values.
 */
namespace ValdeTra.Enums
{
    public enum DeviceNameEnums
    {
        Tissot,
        Starlte
    }
}
