/*
 * Static helpers that decide device handling from the id's string length and move a device between
 * modes through ADBService and FastbootService. The length rule (16 characters, 12 characters or
 * shorter) is repeated across several methods here and in ROMInstallerFactory, so a change to it
 * must be made in each place. Most methods block with Thread.Sleep and wait calls. Several report
 * only which path they took, not whether the device reached the target mode.
 */
using ValdeTra.Enums;
using System.Linq;
using System.Threading;

namespace ValdeTra.Handlers
{
    public static class RomInstallUltils
    {
        /// <summary>
        /// Example: a 16-character id gives STARLTE, 12 gives TISSOT and 8 gives SARGO, while 13 to
        /// 15 or more than 16 give UNDEFINED.
        /// </summary>
        public static DeviceCode GetDeviceCodeByDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return DeviceCode.UNDEFINED;
            }

            if (deviceId.Length == 16)
            {
                return DeviceCode.STARLTE;
            }

            if (deviceId.Length == 12)
            {
                return DeviceCode.TISSOT;
            }

            if (deviceId.Length < 12)
            {
                return DeviceCode.SARGO;
            }

            return DeviceCode.UNDEFINED;
        }

        public static bool RebootBootloader(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return false;
            }

            // A 16-character id returns false without any reboot command being sent.
            if (deviceId.Length == 16)
            {
                return false;
            }

            //Reboot to bootloader
            ADBService.RebootBootloader(deviceId);

            int retry = 3;
            // With retry at 3, fastboot is checked four times with a 15 s sleep after each check,
            // so a device that never appears returns false after about 60 s.
            while (true)
            {
                //Delay wait for rebooting
                if (FastbootService.IsFastboot(deviceId))
                {
                    return true;
                }

                Thread.Sleep(15000);

                if (retry-- <= 0)
                {
                    return false;
                }
            }
        }

        public static bool RebootDownload(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return false;
            }

            //Reboot to download mode
            if (deviceId.Length == 16)
            {
               // Only 16-character ids get the download-mode command; every other id returns false
               // without a call.
               ADBService.RebootDownload(deviceId);
                return true;
            }

            return false;
        }

        public static bool Reboot(string deviceId, ModeTypes mode)
        {
            // Every branch sleeps 3 s and then blocks in WaitForDevice, and the result is always
            // true.
            switch (mode)
            {
                case ModeTypes.Device:
                    ADBService.Reboot(deviceId);
                    //Sleeping for rebooting
                    Thread.Sleep(3000);
                    ADBService.WaitForDevice(deviceId);
                    break;

                case ModeTypes.Bootloader:
                    // The device is in fastboot here, so the reboot goes through FastbootService,
                    // followed by the same ADB wait as the other branches.
                    FastbootService.RebootDevice(deviceId);
                    //Sleeping for rebooting
                    Thread.Sleep(3000);
                    ADBService.WaitForDevice(deviceId);
                    break;

                default:
                    // Recovery, Sideload and every other mode take the same ADB reboot as Device.
                    ADBService.Reboot(deviceId);
                    //Sleeping for rebooting
                    Thread.Sleep(3000);
                    ADBService.WaitForDevice(deviceId);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Boot to recovery
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="mode"></param>
        /// <param name="isBootTwrp">true: boot twrp, false: boot stock</param>
        public static bool BootToRecovery(string deviceId, ModeTypes mode, bool isBootTwrp = true)
        {          
            switch (mode)
            {
                case ModeTypes.Sideload:
                case ModeTypes.Offline:
                case ModeTypes.Unauthorized:
                    return false;
                case ModeTypes.Device:
                    //Not install twrp yet
                    if (!isBootTwrp)
                    {
                        ADBService.RebootRecovery(deviceId, true);
                        Thread.Sleep(2000);
                        ADBService.WaitForRecovery(deviceId);
                        return true;
                    }
                    else
                    {
                        //Force reboot to bootloader
                        ADBService.RebootBootloader(deviceId);

                        int retry = 5;
                        // At most five 5 s sleeps, 25 s in total; after that OpenRecovery runs
                        // whether or not fastboot was seen.
                        while (!FastbootService.IsFastboot(deviceId) && retry-- > 0)
                        {
                            //Delay wait for rebooting
                            Thread.Sleep(5000);
                        }

                        // Passes an empty recovery-image path and null as the progress callback.
                        FastbootService.OpenRecovery(deviceId, GetDeviceCodeByDeviceId(deviceId), "", null);

                        //Sleeping for rebooting
                        Thread.Sleep(5000);
                        ADBService.WaitForRecovery(deviceId);
                        return true;
                    }
                case ModeTypes.Bootloader:
                    //Force open recovery
                    FastbootService.OpenRecovery(deviceId, GetDeviceCodeByDeviceId(deviceId), "", null);

                    //Sleeping for rebooting
                    Thread.Sleep(5000);
                    ADBService.WaitForRecovery(deviceId);
                    return true;
                default:
                    // Recovery mode lands here, so a device already in recovery gets false.
                    return false;
            }
        }

        public static bool SideloadImage(string deviceId, string imagePath)
        {
            // The image is sent only when the device already reports sideload mode; no mode change
            // is attempted.
            var isInSideload = ADBService.IsSideLoadMode(deviceId);
            if (isInSideload)
            {
                ADBService.SideloadImage(deviceId, imagePath);
                return true;
            }

            return false;
        }
    }
}
