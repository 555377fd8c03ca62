/*
 * Extension strings with a leading dot for zip, rar and img files.
 */
namespace ValdeTra.Enums
{
    public class FileExtensionTypes
    {
        public const string ZIP = ".zip";
        public const string RAR = ".rar";
        public const string IMG = ".img";
    }
}
