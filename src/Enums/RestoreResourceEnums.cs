/*
 * Three restore resource kinds, listed as Twrp, Gapps and Rom.
 */
namespace ValdeTra.Enums
{
    public enum RestoreResourceEnums
    {
        Twrp,
        Gapps,
        Rom
    }
}
