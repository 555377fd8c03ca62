/*
 * Runs a full install sequence on one device by calling ADBService and FastbootService in a fixed,
 * blocking order, with Thread.Sleep pauses between the steps. When the ROM flag is set, it boots
 * the recovery image through fastboot, wipes data, copies the files, flashes the ROM, removes the
 * copied files and reboots into the system. The GApps stage then returns to recovery through the
 * bootloader on its own, so it works with or without the ROM stage. A webview package is installed
 * at the end of every call, and the method returns true once it finishes.
 */
using ValdeTra.Consts;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ValdeTra.Handlers.Installers
{
    public class SargoROMInstaller : IBaseROMInstaller
    {
        /// <summary>
        /// Start install rom, please wait until the device reboot!!!
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="progress"></param>
        /// <param name="romPath"></param>
        /// <param name="isInstallGapps"></param>
        /// <param name="gappsPath"></param>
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
            // The code comes from the id's length: under 12 characters gives SARGO, but other
            // lengths the factory also sends here, such as 14, give UNDEFINED.
            var deviceCode = RomInstallUltils.GetDeviceCodeByDeviceId(deviceId);
            if (isInstallROM)
            {
                //Open recovery
                FastbootService.OpenRecovery(deviceId, deviceCode, twrpPath, progress);
                progress.Invoke(deviceId, "Checking device is in Recovery mode...");
                // A fixed 40 s wait comes before WaitForRecovery, so this step costs at least 40 s
                // even when recovery boots quickly.
                Thread.Sleep(40000);
                ADBService.WaitForRecovery(deviceId);

                //Waiting to load recovery
                progress.Invoke(deviceId, "Done booted into TWRP!");
                Thread.Sleep(10000);

                //Delete password protect
                progress.Invoke(deviceId, "Wiping data...");
                // The second argument is true only when ROM, GApps and kernel are all requested;
                // isFormatData is passed through unchanged.
                ADBService.WipeData(deviceId, (isInstallROM && isInstallGapps && isInstallKernel), isFormatData);
                progress.Invoke(deviceId, "Wipe data finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Copying required files...");
                // One call receives the ROM, GApps and recovery-image paths, and empty defaults
                // are passed as they are.
                ADBService.CopyRequireFiles(deviceId, romPath, gappsPath, twrpPath);
                progress.Invoke(deviceId, "Copy required files finished!");

                //Wait to copy file complete
                Thread.Sleep(3000);

                progress.Invoke(deviceId, "Installing SydaRio ROM...");
                Console.WriteLine("Installing ROM for: {0}", deviceId);
                int retry = 1;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                ADBService.InstallROM(deviceId);

                // With retry at 1, at most one extra flash runs. A first flash of 8 s passes 8 <
                // 20, and retry goes from 1 to 0. A second fast run then fails 0 > 0 and ends the
                // loop. A first flash of 20 s or more skips the loop entirely. The re-run is timed
                // from Restart through its 2 s sleep, so a 17 s re-run counts as 19 s.
                while(stopwatch.Elapsed.TotalSeconds < 20 && retry-- > 0)
                {
                    progress.Invoke(deviceId, "Installed ROM too fast, try installing ROM again!");
                    stopwatch.Restart();
                    ADBService.InstallROM(deviceId);
                    Thread.Sleep(2000);
                }

                progress.Invoke(deviceId, "Deleting require files...");
                ADBService.DeleteRequireFiles(deviceId);
                progress.Invoke(deviceId, "Delete require files finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Install SydaRio ROM finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Rebooting device...");
                // Reboot and WaitForDevice bring the system back up, because the GApps stage next
                // looks for the device in GetConnectedDevices.
                ADBService.Reboot(deviceId);

                Thread.Sleep(4000);
                progress.Invoke(deviceId, "Waiting device on...");
                ADBService.WaitForDevice(deviceId);
                progress.Invoke(deviceId, "Device is openup!!!");
                Thread.Sleep(5000);
            }

            if (isInstallGapps)
            {
                progress.Invoke(deviceId, "Begin installing Gapps process...");

                //Reboot device to bootloader
                if (ADBService.GetConnectedDevices().Any(t => t.DeviceId == deviceId))
                {
                    progress.Invoke(deviceId, "Reboot to bootloader...");
                    // For ids that are not 16 characters, RebootBootloader polls fastboot for up
                    // to about 60 s; its bool result is not read, because the loop below waits
                    // anyway.
                    RomInstallUltils.RebootBootloader(deviceId);
                    Thread.Sleep(15000);
                }

                //Waiting to load bootloader
                while (!FastbootService.IsFastboot(deviceId))
                {
                    Thread.Sleep(5000);
                }
                progress.Invoke(deviceId, "Bootloader is opened!");
                Thread.Sleep(2000);

                //Open recovery
                progress.Invoke(deviceId, "Open recovery");
                // Recovery is booted again here because the ROM stage ends in the booted system.
                FastbootService.OpenRecovery(deviceId, deviceCode, twrpPath, progress);
                progress.Invoke(deviceId, "Waiting to open TWRP...");
                Thread.Sleep(40000);
                ADBService.WaitForRecovery(deviceId);
                progress.Invoke(deviceId, "Recovery is opened");
                Thread.Sleep(3000);

                progress.Invoke(deviceId, "Trying copy Gapps file...");
                ADBService.CopyGappsFile(deviceId, gappsPath);

                progress.Invoke(deviceId, "Installing GApps...");
                Console.WriteLine("Installing GApps for: {0}", deviceId);

                //Check installed GAPPs fast check
                int retry = 3;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                ADBService.InstallGApps(deviceId);
                // With retry at 3, up to four GApps runs happen in total; a run counts as too fast
                // under 10 s, and no sleep falls inside the timing.
                while (stopwatch.Elapsed.TotalSeconds < 10 && retry-- > 0)
                {
                    progress.Invoke(deviceId, "Install GApps too fast, try again...");
                    stopwatch.Restart();
                    ADBService.InstallGApps(deviceId);
                }

                progress.Invoke(deviceId, "Install GApps finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Reboot device...");
                ADBService.Reboot(deviceId);

                Thread.Sleep(3000);
                progress.Invoke(deviceId, "Wait for device is opening...");
                ADBService.WaitForDevice(deviceId);
                Thread.Sleep(5000);
            }

            //Install webview
            progress.Invoke(deviceId, "Performing install webview...");
            // This runs on every call, even with all flags false; the relative path is passed to
            // InstallApkFromPath as it is.
            InstallWebViewSingleFromPath(deviceId, "webviewapp.apk");
            progress.Invoke(deviceId, "Done install webview!");

            // With all flags set, this reads 'Install ROM, GApps and Kernel finished'; the comma
            // and spaces stay in place when parts are empty.
            progress.Invoke(deviceId, $"Install {(isInstallROM ? "ROM" : "")}, {(isInstallGapps ? "GApps" : "")} {(isInstallKernel ? "and Kernel" : "")} finished");
            return true;
        }

        private void InstallWebViewSingleFromPath(string deviceId, string webviewPath)
        {
            ADBService.InstallApkFromPath(deviceId, webviewPath);
        }
    }
}
