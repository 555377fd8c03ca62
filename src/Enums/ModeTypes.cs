/*
 * Device connection modes; RomInstallUltils switches on them to choose reboot and recovery paths.
 */
namespace ValdeTra.Enums
{
    public enum ModeTypes
    {
        Device,
        Sideload,
        Recovery,
        Offline,
        Unauthorized,
        Bootloader
    }
}
