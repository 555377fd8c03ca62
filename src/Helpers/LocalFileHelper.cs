/*
 * Writes text to a local file, first creating the file and its folder when they are missing.
 * Failures while writing are caught and printed to the console, so callers get no exception and no
 * result.
 */
using System;
using System.IO;

namespace ValdeTra.Helpers
{
    public static class LocalFileHelper
    {
        public static void WriteToFile(string path, string content, FileMode fileMode = FileMode.Append, bool appendLine = true)
        {
            CreateFileIfNotExist(path);
            FileInfo fileInfo = new FileInfo(path);

            try
            {

                // FileMode.Append only allows FileAccess.Write, so ReadWrite is used just for
                // other modes; FileShare.None blocks other opens until the writer is disposed.
                using (var writer = new StreamWriter(fileInfo.Open(fileMode, (fileMode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite), FileShare.None)))
                {
                    if (appendLine == true)
                    {
                        writer.WriteLine(content);
                    }
                    else
                    {
                        writer.Write(content);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Write file ex: {0}", ex.Message);
            }
        }

        private static bool CreateFileIfNotExist(string path)
        {
            try
            {
                //Create file if it's not exist
                if (File.Exists(path) == false)
                {
                    var folderPath = Directory.GetParent(path).FullName;
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    // Disposing the new stream releases its handle before WriteToFile reopens the
                    // file with FileShare.None.
                    File.Create(path).Dispose();
                }

                return true;
            }
            catch
            {
                // Any exception, such as one from an invalid path, gives false, and WriteToFile
                // does not check the result.
                return false;
            }
        }
    }
}
