/*
 * Lazily builds one shared Serilog logger that writes to a text file, and hands out that same
 * instance through both GetLogger and the Logger property.
 */
using Serilog;
using System.IO;

namespace ValdeTra
{
    public class LoggerHelper
    {
        private static ILogger _logger;

        public static ILogger GetLogger()
        {
            if (_logger == null)
            {
                // Goes three directory levels above the working directory, so from /a/b/c/d/e the
                // log lands at /a/b/Logs/auto-rom.txt.
                string logFilePath = Path.Combine(System.IO.Directory.GetParent(Directory.GetCurrentDirectory()).Parent.Parent.FullName, "Logs", "auto-rom.txt");
                _logger = new LoggerConfiguration()
                    .WriteTo.File(
                        logFilePath,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
                    )
                    .CreateLogger();
            }

            return _logger;
        }
        public static ILogger Logger
        {
            get { return GetLogger(); }
        }

    }
}
