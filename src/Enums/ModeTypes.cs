namespace ValdeTra.Enums
{
    /// <summary>
    /// Sideload is matched by its name against adb status strings, so renaming it breaks detection.
    /// </summary>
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
