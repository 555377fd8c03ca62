/*
 * Wraps the fastboot command-line tool for the rest of the program: each public method builds a
 * fastboot argument string and passes it to one of two runCMD overloads, which hand it to
 * CmdProcess. Device discovery parses the text of "fastboot devices" into DeviceInfo objects, and
 * one overload also tags each serial with a device code and manufacturer by its length. Per-device
 * commands target a serial with -s; most ignore the tool's output, and three return it as raw
 * text. Clone and DeleteClone manage per-device copies of environment\fastboot.exe, killing any
 * process running a copy before deleting its file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ValdeTra.Enums;

namespace ValdeTra
{
    public class FastbootService
    {
        /// <summary>
        /// Runs fastboot with no -s serial; in this class only the two GetFastbootDevices overloads
        /// use it, and they parse the returned text.
        /// </summary>
        private static string runCMD(string commandline)
        {
            return CmdProcess.ExecuteCommand(string.Format("/C fastboot {0}", commandline));
        }

        /// <summary>
        /// Targets one device with -s. When a progress callback is given, the full command text is
        /// sent to the UI first and the call then waits three seconds before running it, so every
        /// progress-reporting command is delayed by that much. The PowerShell executor is used only
        /// when the flag is set, and it defaults to false.
        /// </summary>
        private static string runCMD(string commandline, string deviceId, Consts.UpdateProgressOnUI progress = null, bool isUsePowerShellExecuter = false)
        {
            if (progress != null)
            {
                progress(deviceId, $"/C fastboot -s {deviceId} {commandline}", Color.Empty);
                System.Threading.Thread.Sleep(3000);
            }
            if (isUsePowerShellExecuter)
            {
                return CmdProcess.ExecuteCommandWithPowerShell($"/C fastboot -s {deviceId} {commandline}");
            }
            return CmdProcess.ExecuteCommand($"/C fastboot -s {deviceId} {commandline}");
        }
        /// <summary>
        /// Copies environment\fastboot.exe to environment\fastboot_{deviceId}.exe, both relative to
        /// the current directory. An existing copy is left as is, a missing source does nothing,
        /// and any exception is swallowed, so the result is true in every case.
        /// </summary>
        public static bool Clone(string deviceId)
        {
            try
            {
                var srcFastboot = "environment\\fastboot.exe";
                var desFastboot = $"environment\\fastboot_{deviceId}.exe";
                if (System.IO.File.Exists(srcFastboot))
                {
                    if (!System.IO.File.Exists(desFastboot))
                    {
                        System.IO.File.Copy(srcFastboot, desFastboot, true);
                    }
                }

            }
            catch
            {

            }
            return true;
        }
        /// <summary>
        /// Removes the copy made by Clone for one serial; failures are swallowed and true is
        /// returned.
        /// </summary>
        public static bool DeleteClone(string deviceId)
        {
            try
            {
                var desFastboot = $"environment\\fastboot_{deviceId}.exe";
                if (System.IO.File.Exists(desFastboot))
                {
                    // Processes are matched by file name without extension, e.g. serial ABC123
                    // gives fastboot_ABC123. They are killed first because Windows will not delete
                    // the file of a running executable, and a failed kill is ignored so the delete
                    // is still tried.
                    var processes = System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(desFastboot));
                    foreach (var pro in processes)
                    {
                        try
                        {
                            pro.Kill();
                        }
                        catch
                        {
                        }
                    }
                    System.IO.File.Delete(desFastboot);
                }

            }
            catch
            {

            }
            return true;
        }
        public static bool DeleteClone()
        {
            try
            {
                // Picks every file in environment whose path contains fastboot_, whatever its
                // extension, and removes each as the single-serial overload does. A missing
                // environment folder makes GetFiles throw, which is caught, so the method still
                // returns true.
                var fastbootClones = System.IO.Directory.GetFiles("environment").Where(x => x.Contains("fastboot_")).ToList();
                foreach (var desFastboot in fastbootClones)
                {
                    if (System.IO.File.Exists(desFastboot))
                    {
                        var processes = System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(desFastboot));
                        foreach (var pro in processes)
                        {
                            try
                            {
                                pro.Kill();
                            }
                            catch
                            {
                            }
                        }
                        System.IO.File.Delete(desFastboot);
                    }
                }


            }
            catch
            {

            }
            return true;
        }
        public static List<DeviceInfo> GetFastbootDevices(DeviceCode deviceCode)
        {
            var devices = new List<DeviceInfo>();
            var cmd = runCMD($"devices");
            // Drops the header line and splits the rest on line breaks, discarding empty entries,
            // so empty tool output yields an empty list.
            var deviceIds = cmd.Replace("List of devices attached\r\n", string.Empty).Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var instance in deviceIds)
            {
                var fDevice = instance.Replace("\tfastboot", "").Replace("\toffline", "");
                // Entries whose serial contains emulator are skipped.
                if (fDevice.Contains("emulator"))
                    continue;
                devices.Add(new DeviceInfo { DeviceId = fDevice, Status = "fastboot" });

            }
            // Filters by serial length: TISSOT and any code without its own case keep serials of
            // at most 12 characters, while STARLTE keeps only 16-character serials. E.g. a
            // 16-character serial is dropped unless deviceCode is STARLTE.
            switch (deviceCode)
            {
                default:
                    {
                        devices = devices.Where(d => d.DeviceId.Length <= 12).ToList();
                    }
                    break;
                case DeviceCode.TISSOT:
                    {
                        devices = devices.Where(d => d.DeviceId.Length <= 12).ToList();
                    }
                    break;
                case DeviceCode.STARLTE:
                    {
                        devices = devices.Where(d => d.DeviceId.Length == 16).ToList();
                    }
                    break;
            }
            return devices;
        }

        public static List<DeviceInfo> GetFastbootDevices()
        {
            var devices = new List<DeviceInfo>();
            var cmd = runCMD($"devices");
            var deviceIds = cmd.Replace("List of devices attached\r\n", string.Empty).Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var instance in deviceIds)
            {
                // Lines look like "serial\tfastboot"; removing the status leaves the bare serial.
                var fDevice = instance.Replace("\tfastboot", "").Replace("\toffline", "");
                if (fDevice.Contains("emulator"))
                    continue;
                devices.Add(new DeviceInfo { DeviceId = fDevice, Status = "fastboot" });

            }
            // Assigns device code and manufacturer from serial length alone, changing the same
            // DeviceInfo objects in place: 16 characters gives STARLTE and Samsung, 12 gives
            // TISSOT and Xiaomi, and any other length, e.g. 8, falls to SARGO and Pixel.
            devices = devices.Select(x=>
            {
                // Strips any remaining occurrence of fastboot before the length is measured.
                x.DeviceId = x.DeviceId.Replace("fastboot", "");
                if(x.DeviceId.Length == 16)
                {
                    x.DeviceCode = DeviceCode.STARLTE;
                    x.ManufacturerType = ManufacturerTypes.Samsung;
                    return x;
                }
                else if(x.DeviceId.Length == 12)
                {
                    x.ManufacturerType = ManufacturerTypes.Xiaomi;
                    x.DeviceCode = DeviceCode.TISSOT;
                    return x;
                }
                else
                {
                    x.DeviceCode = DeviceCode.SARGO;
                    x.ManufacturerType = ManufacturerTypes.Pixel;
                    return x;
                }
            }).ToList();
            return devices;
        }

        /// <summary>
        /// Runs fastboot devices with -s deviceId and scans the lines; a line counts if it contains
        /// both the serial and fastboot, so a listed serial that merely contains deviceId also
        /// matches.
        /// </summary>
        public static bool IsFastboot(string deviceId)
        {
            var cmd = runCMD("devices", deviceId);
            var deviceIds = cmd.Replace("List of devices attached\r\n", string.Empty).Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var d in deviceIds)
            {
                if (d.Contains(deviceId) && d.Contains("fastboot"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Boot device to recovery
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public static bool OpenRecovery(string deviceId, DeviceCode deviceCode, string twrpPath ="", Consts.UpdateProgressOnUI progress = null)
        {
            // Default images are chosen when no TWRP path is given.
            if (string.IsNullOrEmpty(twrpPath))
            {
                if(deviceCode == DeviceCode.TISSOT)
                {
                    // A bare file name like this resolves against the current directory.
                    twrpPath = "recovery_tissot.img";
                }
                else if(deviceCode == DeviceCode.SARGO)
                {
                    twrpPath = "recovery_sargo.img";
                }
            }
            // Only TISSOT and SARGO have defaults; for any other code twrpPath stays empty,
            // File.Exists is false for it, and the method reports Not found file and returns
            // false.
            if(!System.IO.File.Exists(twrpPath))
            {
                progress?.Invoke(deviceId, "Not found file " + twrpPath, Color.Empty);
                return false;
            } else
            {
                progress?.Invoke(deviceId, "Found file " + twrpPath, Color.Empty);
            }
            // Counting runCMD's own three-second wait when progress is set, booting starts about
            // seven seconds after the file check.
            System.Threading.Thread.Sleep(2000);

            progress?.Invoke(deviceId, "Begin booting "+twrpPath+"...", Color.Empty);
            System.Threading.Thread.Sleep(2000);
            // The boot output is discarded, so true only means the file existed and the command
            // was sent.
            runCMD($"boot \"" + twrpPath + "\"", deviceId, isUsePowerShellExecuter: false, progress: progress);
            return true;
        }

        /// <summary>
        /// Boots the fixed Sargo image at Resources\Twrp\Sargo\recovery.img with no existence check
        /// or progress reporting; the result is always true.
        /// </summary>
        public static bool OpenRecoverySargo(string deviceId)
        {
            var recoveryFile = "recovery.img";
            // Resolves against Environment.CurrentDirectory, so the working directory must be the
            // application folder.
            var filePath = System.IO.Path.Combine(Environment.CurrentDirectory, "Resources", "Twrp");
            filePath = System.IO.Path.Combine(filePath, "Sargo", recoveryFile);
            runCMD($"boot \"{filePath}\"", deviceId);
            return true;
        }

        /// <summary>
        /// Enter active bootslot a or b
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool SwitchActiveBootSlot(string slot, string deviceId)
        {

            // slot is passed unchecked, e.g. "a" gives set_active a, and true is returned whatever
            // fastboot answers.
            runCMD($"set_active {slot}", deviceId);
            return true;
        }

        public static void RebootBootloader(string deviceId)
        {
            runCMD($"reboot bootloader", deviceId);
        }

        public static void RebootFastbootD(string deviceId)
        {
            // reboot fastboot enters fastbootd, the userspace mode in which logical partitions can
            // be deleted.
            runCMD($"reboot fastboot", deviceId);
        }

        public static void FastbootDDeleteLogicalPartition(string deviceId, string partition = "product_a")
        {
            // Defaults to product_a and needs the device in fastbootd, which RebootFastbootD
            // reaches.
            runCMD($"delete-logical-partition {partition}", deviceId);
        }

        public static void WipeUserData(string deviceId)
        {
            // -w erases user data on the device; the output is ignored.
            runCMD($"-w", deviceId);
        }

        public static void RebootDevice(string deviceId)
        {
            runCMD($"reboot", deviceId);
        }

        public static void Flash(string deviceId, string flashType, string flashFilePath)
        {
            // flashType is the partition name; the image path is quoted so spaces survive.
            runCMD($"flash {flashType} \"{flashFilePath}\"", deviceId);
        }

        public static string UpdateStockFirmware(string deviceId, string stockFilePath)
        {
            // -w wipes user data as part of the update, and the raw tool output is returned for
            // the caller to read.
            return runCMD($"-w update \"{stockFilePath}\"", deviceId);
        }

        public static string ErasePartition(string deviceId, string partition)
        {
            // Returns fastboot's output text; the partition name is passed unquoted.
            return runCMD($"erase {partition}", deviceId);
        }

        public static string RebootRecovery(string deviceId)
        {
            return runCMD($"reboot recovery", deviceId);
        }
    }
}
