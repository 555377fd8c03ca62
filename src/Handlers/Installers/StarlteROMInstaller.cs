/*
 * Runs the install sequence inside a recovery session reached by an ADB reboot; this class makes
 * no fastboot calls. Recovery is entered once at the start, then the ROM, GApps and kernel stages
 * run in that order, each only if its flag is set. The kernel stage reboots to the system to read
 * the kernel version and show it in a cell. A final reboot and wait close every call, so with the
 * kernel flag set the device boots to the system twice. The method returns true once it finishes.
 */
using ValdeTra.Consts;
using System;
using System.Diagnostics;
using System.Threading;

namespace ValdeTra.Handlers.Installers
{
    public class StarlteROMInstaller : IBaseROMInstaller
    {
        /// <summary>
        /// Start install rom, please wait until the device reboot!!!
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="progress"></param>
        /// <param name="romPath"></param>
        /// <param name="isInstallGapps"></param>
        /// <param name="gappsPath"></param>
        /// <param name="isInstallKernel"></param>
        /// <param name="kernelPath"></param>
        /// <returns>true: success, false: fail</returns>
        public bool StartInstall(string deviceId, 
            UpdateProgressOnUI progress, 
            UpdateCellContent updateCell, 
            bool isInstallROM = false, 
            string romPath = "", 
            bool isInstallGapps = false, 
            string gappsPath = "",
            bool isInstallKernel = false, 
            string kernelPath = "",
            string twrpPath = "",
            bool isFormatData = false)
        {
            var deviceCode = RomInstallUltils.GetDeviceCodeByDeviceId(deviceId);

            var displayedVersion = ADBService.getDisplayVersion(deviceId);
            progress.Invoke(deviceId, "Start rebooting to recovery...");
            // Recovery is entered before any flag is checked, so a call with all flags false still
            // goes into recovery and back.
            ADBService.RebootRecovery(deviceId, true);

            progress.Invoke(deviceId, "Wait for recovery...");
            ADBService.WaitForRecovery(deviceId);
            progress.Invoke(deviceId, "Recovery Opened!");
            Thread.Sleep(300);

            if (isInstallROM)
            {
                progress.Invoke(deviceId, "Wiping data...");
                // The second argument is true only for a full ROM, GApps and kernel request.
                ADBService.WipeData(deviceId, (isInstallROM && isInstallGapps && isInstallKernel), isFormatData);
                progress.Invoke(deviceId, "Wipe data finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Copying required files...");

                //Copy file to require file
                ADBService.CopyRequireFiles(deviceId, romPath, gappsPath, twrpPath);

                //Wait to copy file complete
                Thread.Sleep(3000);

                progress.Invoke(deviceId, "Installing SydaRio ROM...");
                int retry = 3;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                ADBService.InstallROM(deviceId);

                // With retry at 3, up to four flashes run. Each re-run is timed through its 2 s
                // sleep, so a 17 s re-run counts as 19 s and retries again, while a 19 s re-run
                // counts as 21 s and ends the loop. No delete step follows, unlike the other
                // installers' ROM stages.
                while(stopwatch.Elapsed.TotalSeconds < 20 && retry-- > 0)
                {
                    progress.Invoke(deviceId, "Installed ROM too fast, try installing ROM again!");
                    stopwatch.Restart();
                    ADBService.InstallROM(deviceId);
                    Thread.Sleep(2000);
                }
                progress.Invoke(deviceId, "Install SydaRio ROM finished!");
                Thread.Sleep(300);
            }

            if (isInstallGapps)
            {
                progress.Invoke(deviceId, "Installing GApps...");
                Console.WriteLine("Installing GApps for: {0}", deviceId);
                // The ROM step copies GApps with the ROM; without it the file is copied here.
                if (!isInstallROM)
                {
                    ADBService.CopyGappsFile(deviceId, gappsPath);
                }
                // Reads from the on-device folder /sdcard/files_require, the same path whichever
                // copy branch above ran.
                ADBService.InstallGAppsFrom(deviceId, "/sdcard/files_require");
                progress.Invoke(deviceId, "Install GApps finished!");
                Thread.Sleep(300);
            }

            if (isInstallKernel)
            {
                progress.Invoke(deviceId, "Start to Install Kernel...");
                progress.Invoke(deviceId, "Copying kernel file...");
                ADBService.CopyKernelFile(deviceId, kernelPath);
                progress.Invoke(deviceId, "Copy required files finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Installing kernel...");
                Console.WriteLine("Installing Kernel for: {0}", deviceId);
                ADBService.InstallKernel(deviceId);

                progress.Invoke(deviceId, "Rebooting device ...");
                // This reboot leaves recovery, so the version read below comes from the booted
                // system; the final reboot after this block then restarts the device once more.
                ADBService.Reboot(deviceId);
                ADBService.WaitForDevice(deviceId);
                Thread.Sleep(2000);

                var kernelVersion = ADBService.getKernelVersion(deviceId);
                // Writes into the cell named cl_kernelVersion for this device; forceColor keeps
                // its default.
                updateCell("cl_kernelVersion", deviceId, kernelVersion);
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Kernel completed!");
            }

            progress.Invoke(deviceId, "Rebooting device...");
            // Runs on every call, so even a call with no flags ends with a reboot and a wait for
            // the device.
            ADBService.Reboot(deviceId);

            Thread.Sleep(4000);
            progress.Invoke(deviceId, "Waiting device on...");
            ADBService.WaitForDevice(deviceId);
            progress.Invoke(deviceId, "Device is openup!!!");
            Thread.Sleep(5000);

            // With only GApps set, the text reads 'Install , GApps  finished', keeping the leading
            // comma.
            progress.Invoke(deviceId, $"Install {(isInstallROM ? "ROM" : "")}, {(isInstallGapps ? "GApps" : "")} {(isInstallKernel ? "and Kernel" : "")} finished");
            return true;
        }
    }
}
