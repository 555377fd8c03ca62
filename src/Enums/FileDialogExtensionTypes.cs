/*
 * File-dialog filter strings in description|pattern form that can be joined into one multi-entry
 * filter.
 */
namespace ValdeTra.Enums
{
    public class FileDialogExtensionTypes
    {
        public const string ZIP = "ZIP files (*.zip)|*.zip";
        public const string RAR = "RAR files (*.rar)|*.rar";
        public const string IMG = "IMG files (*.img)|*img";
        public const string DEFAULT = "All files (*.*)|*.*";
        /// <summary>
        /// Joins with '|', so (ZIP, DEFAULT) yields four alternating description and pattern parts.
        /// </summary>
        public static string JoinExtensions(params string[] exts)
        {
            return string.Join("|",exts);
        }
    }
}
