/*
 * Device codes that RomInstallUltils picks from an id's length, with UNDEFINED as the fallback.
 */
namespace ValdeTra
{
    public enum DeviceCode
    {
        STARLTE,
        TISSOT,
        SARGO,
        UNDEFINED
    }
}
