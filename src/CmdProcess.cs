/*
 * Runs a command line through cmd.exe and returns what it wrote to standard output as one string.
 * The static methods create a new process for each call, while CmdProcessSingleton keeps one
 * static Process and starts it again with new arguments for each command. Every method reads
 * standard output until end of stream and repeats while the process is still running; exceptions
 * during reading are caught, and whatever was collected is returned.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace ValdeTra
{
    public class CmdProcess
    {
        public static string ExecuteCommand(string argument)
        {
            using (var process = new Process())
            {
                // The hidden window, no shell execute and redirected output let the output be
                // captured, and UTF-8 decoding is set for the redirected stream.
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                process.StartInfo.Arguments = argument;
                process.Start();

                var consoleStringBuilder = new StringBuilder();
                try
                {
                    // ReadToEnd returns once the process closes its output; if the process has not
                    // yet exited, the loop reads again and appends the result.
                    do // fix with hungs
                    {
                        consoleStringBuilder.Append(process.StandardOutput.ReadToEnd());
                    } while (!process.HasExited);

                    process.WaitForExit();
                }
                catch (Exception e)
                {
                    // Failures are printed and swallowed, so callers get the partial output
                    // instead of an exception.
                    Console.WriteLine(e.Message);
                }

                return consoleStringBuilder.ToString();
            }
        }

        /// <summary>
        /// Runs cmd.exe in a window of its own and returns its standard output.
        /// </summary>
        public static string ExecuteCommandWithPowerShell(string argument)
        {
            using (var process = new Process())
            {
                // No output encoding is set here, so the redirected stream uses the default
                // decoding.
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Arguments = argument;
                process.Start();

                var consoleStringBuilder = new StringBuilder();
                try
                {
                    do // fix with hungs
                    {
                        consoleStringBuilder.Append(process.StandardOutput.ReadToEnd());
                    } while (!process.HasExited);

                    process.WaitForExit();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                return consoleStringBuilder.ToString();
            }
        }

    }
    [Obfuscation(Exclude = false)]
    public sealed class CmdProcessSingleton : IDisposable
    {
        /// <summary>
        /// Shared by every call through Instance; each ExecuteCommand reuses this one Process
        /// object.
        /// </summary>
        private static Process process;

        private CmdProcessSingleton()
        {
            process = new Process();
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
        }
        private static CmdProcessSingleton instance;

        public static CmdProcessSingleton Instance
        {
            get
            {
                // The instance is created on first access, without locking.
                if (instance == null)
                {
                    instance = new CmdProcessSingleton();
                }
                return instance;
            }
        }

        public string ExecuteCommand(string argument)
        {
            // Arguments are overwritten before each start, so the shared process always carries
            // the latest command.
            process.StartInfo.Arguments = argument;
            process.Start();

            var consoleStringBuilder = new StringBuilder();
            try
            {
                do // fix with hungs
                {
                    consoleStringBuilder.Append(process.StandardOutput.ReadToEnd());
                } while (!process.HasExited);
              
            }
            catch (Exception)
            {
            }
            // Unlike in the static methods, WaitForExit runs outside the try, and read errors are
            // dropped without being printed.
            process.WaitForExit();
            return consoleStringBuilder.ToString();
        }

        public void Dispose()
        {
            // Disposes the static process shared by all callers of Instance.
            process.Dispose();
        }
    }
}
