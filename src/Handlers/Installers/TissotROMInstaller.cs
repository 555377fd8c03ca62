/*
 * Runs the install sequence using fastboot to boot the recovery image and ADB for the work inside
 * recovery. The ROM, GApps and kernel stages each run only if their flag is set, and each starts
 * from wherever the previous one left the device. The ROM and GApps stages end in the booted
 * system, and the kernel stage checks for fastboot first to choose its route into recovery. A
 * webview package is installed on every call, and the method returns true once it finishes. A
 * private helper holds a ROM flow with a version guard and flash retries.
 */
using ValdeTra.Consts;
using ValdeTra.Enums;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ValdeTra.Handlers.Installers
{
    public class TissotROMInstaller : IBaseROMInstaller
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
            // From the id's length, 12 characters gives TISSOT, which each OpenRecovery call below
            // receives.
            var deviceCode = RomInstallUltils.GetDeviceCodeByDeviceId(deviceId);

            if(isInstallROM)
            {
                progress.Invoke(deviceId, "Begin boot into recovery (TWRP)");
                FastbootService.OpenRecovery(deviceId, deviceCode, twrpPath, progress);
                // No fixed sleep sits between the fastboot boot and WaitForRecovery in this stage,
                // unlike the GApps stage below.
                ADBService.WaitForRecovery(deviceId);
                progress.Invoke(deviceId, "Recovery Opened!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Wiping data...");
                // The second argument is true only when ROM, GApps and kernel are all requested.
                ADBService.WipeData(deviceId, (isInstallROM && isInstallGapps && isInstallKernel), isFormatData);
                progress.Invoke(deviceId, "Wipe data finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Copying required files...");

                //Copy file to require file
                ADBService.CopyRequireFiles(deviceId, romPath, gappsPath, twrpPath);
                progress.Invoke(deviceId, "Copy required files finished!");

                //Wait to copy file complete
                Thread.Sleep(3000);

                progress.Invoke(deviceId, "Installing SydaRio ROM...");
                Console.WriteLine("Installing ROM for: {0}", deviceId);
                // A single flash with no too-fast retry, unlike the helper at the end of this
                // class and the other installers.
                ADBService.InstallROM(deviceId);

                progress.Invoke(deviceId, "Deleting require files...");
                ADBService.DeleteRequireFiles(deviceId);
                progress.Invoke(deviceId, "Delete require files finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Install SydaRio ROM finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Rebooting device...");
                // ModeTypes.Recovery reaches the default branch of Reboot, which calls
                // ADBService.Reboot, sleeps 3 s and waits for the device, so this ends in the
                // booted system rather than recovery.
                RomInstallUltils.Reboot(deviceId, ModeTypes.Recovery);

                // Adds 9 s of sleep on top of the 3 s pause and the wait inside Reboot.
                Thread.Sleep(4000);
                progress.Invoke(deviceId, "Device is openup!!!");
                Thread.Sleep(5000);
            }

            ADBService.getDisplayVersion(deviceId);

            if (isInstallGapps)
            {
                progress.Invoke(deviceId, "Begin installing Gapps process...");

                //Reboot device to bootloader
                if (ADBService.GetConnectedDevices().Any(t => t.DeviceId == deviceId))
                {
                    progress.Invoke(deviceId, "Reboot to bootloader...");
                    // RebootBootloader checks fastboot four times, sleeping 15 s after each check,
                    // before giving up; its result is not read, because the loop below waits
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
                FastbootService.OpenRecovery(deviceId, deviceCode, twrpPath, progress);
                progress.Invoke(deviceId, "Waiting to open TWRP...");
                // When the device starts in the system, the sleeps before the GApps copy add up to
                // 60 s: 15, 2, 40 and 3.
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
                // Example: runs of 4 s, 6 s and 12 s make three runs in total; the 12 s run fails
                // the 10 s test, so retry is left at 1.
                ADBService.InstallGApps(deviceId);
                // Up to three extra runs, each timed by itself against the 10 s window.
                while (stopwatch.Elapsed.TotalSeconds < 10 && retry-- > 0)
                {
                    progress.Invoke(deviceId, "Install GApps too fast, try again...");
                    stopwatch.Restart();
                    ADBService.InstallGApps(deviceId);
                }

                progress.Invoke(deviceId, "Install GApps finished!");
                Thread.Sleep(300);

                progress.Invoke(deviceId, "Reboot device...");
                // Returning to the system means the kernel stage's fastboot check is false, so it
                // takes the ADB reboot route.
                ADBService.Reboot(deviceId);

                Thread.Sleep(3000);
                progress.Invoke(deviceId, "Wait for device is opening...");
                ADBService.WaitForDevice(deviceId);
                Thread.Sleep(5000);

            }

            if (isInstallKernel)
            {
                progress.Invoke(deviceId, "Start to Install Kernel...");
                // The phone is still in the bootloader when neither ROM nor GApps ran.
                if (FastbootService.IsFastboot(deviceId))
                {
                    // Boots the recovery image with twrpPath, the same way as the ROM and GApps
                    // stages.
                    FastbootService.OpenRecovery(deviceId, deviceCode, twrpPath, progress);
                }
                else
                {
                    ADBService.RebootRecovery(deviceId, false);
                }
                // Both routes meet here, and copying starts as soon as WaitForRecovery returns,
                // with no fixed sleep.
                ADBService.WaitForRecovery(deviceId);

                progress.Invoke(deviceId, "Copying kernel file...");
                ADBService.CopyKernelFile(deviceId, kernelPath);
                progress.Invoke(deviceId, "Installing kernel...");
                ADBService.InstallKernel(deviceId);

                progress.Invoke(deviceId, "Rebooting device ...");
                ADBService.Reboot(deviceId);
                // The version is read right after WaitForDevice with no pause, whereas the Starlte
                // flow sleeps 2 s first.
                ADBService.WaitForDevice(deviceId);
                updateCell("cl_kernelVersion", deviceId, ADBService.getKernelVersion(deviceId));
                progress.Invoke(deviceId, "Kernel completed!");
            }

            //Install webview
            progress.Invoke(deviceId, "Performing install webview...");
            // Runs on every call, even when no flag is set.
            InstallWebViewSingleFromPath(deviceId, "webviewapp.apk");
            progress.Invoke(deviceId, "Done install webview!");

            // With ROM and kernel set, this reads 'Install ROM,  and Kernel finished'.
            progress.Invoke(deviceId, $"Install {(isInstallROM ? "ROM" : "")}, {(isInstallGapps ? "GApps" : "")} {(isInstallKernel ? "and Kernel" : "")} finished");
            return true;
        }

        private void InstallWebViewSingleFromPath(string deviceId, string webviewPath)
        {
            ADBService.InstallApkFromPath(deviceId, webviewPath);
        }

        /// <summary>
        /// A stand-alone ROM stage that takes the current version string and returns false, before
        /// touching the device, when that string matches the check below.
        /// </summary>
        private bool InstallROM(string deviceId, 
            string currentVersion, 
            string romPath, 
            string gappsPath, 
            string twrpPath, 
            bool isInstallROM, 
            bool isInstallGapps, 
            bool isInstallKernel, 
            bool isFormatData, 
            UpdateProgressOnUI progress)
        {
            // currentVersion must not be null, because Contains is called on it directly.
            if (currentVersion.Contains("lineage-20"))
            {
                progress.Invoke(deviceId, $"Current ROM is lineage-20, you must flash stock firmware to install lower version!");
                // Returns before any wipe or copy, so the device is left as it was.
                return false;
            }

            progress.Invoke(deviceId, "Wiping data...");
            ADBService.WipeData(deviceId, (isInstallROM && isInstallGapps && isInstallKernel), isFormatData);
            progress.Invoke(deviceId, "Wipe data finished!");
            Thread.Sleep(300);

            progress.Invoke(deviceId, "Copying required files...");

            //Copy file to require file
            ADBService.CopyRequireFiles(deviceId, romPath, gappsPath, twrpPath);
            progress.Invoke(deviceId, "Copy required files finished!");

            //Wait to copy file complete
            Thread.Sleep(3000);

            progress.Invoke(deviceId, "Installing SydaRio ROM...");
            Console.WriteLine("Installing ROM for: {0}", deviceId);

            int retry = 3;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            ADBService.InstallROM(deviceId);

            // Example: runs of 5, 10 and 25 s. 5 < 20 retries, 10 + 2 = 12 < 20 retries, and 25 +
            // 2 = 27 stops, giving three flashes with retry left at 1.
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
            // Recovery mode reaches Reboot's default branch, so this ends in the system, as in the
            // ROM stage of StartInstall.
            RomInstallUltils.Reboot(deviceId, ModeTypes.Recovery);

            Thread.Sleep(4000);
            progress.Invoke(deviceId, "Device is openup!!!");
            Thread.Sleep(5000);
            // Also true when the loop used every retry; only the version guard returns false.
            return true;
        }
    }
}
