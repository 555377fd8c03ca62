/*
 * Flashes stock firmware onto two device models by running a fixed, model-specific series of
 * fastboot commands against one serial id. FlashStockFirmware picks the flow from the device code.
 * Each flow runs on a thread-pool task and starts by calling its check method, which confirms
 * every input file exists and empties a per-device log file. It then reboots to the bootloader,
 * writes partitions in a set order and waits for the device through ADB. All file locations are
 * static fields built once from the process's current directory when the class is first used; any
 * exception ends a flow as a failed BaseActionResult.
 */
using ValdeTra.Consts;
using ValdeTra.Data;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ValdeTra.Helpers
{
    /// <summary>
    /// The only state is the path fields below. They are computed during static initialization and
    /// only read afterwards, so flows running for different serial ids share them without writing
    /// to them. Each flow gets its own log file because the file name includes the serial id.
    /// </summary>
    public static class FlashStockRomHelper
    {

        #region Configure for all models

        // These paths are base root for directory for stock firmwares inside app
        private static string _baseFlashLogDirPath = string.Concat(Directory.GetCurrentDirectory(), "\\Logs\\stock_firmware\\");

        #endregion


        #region Configure for model sargo

        // Configure all paths root firmware folder for this model
        // Root firmware for sargo: stock_firmware/sargo
        private static string _baseSargoFlashDirPath = Path.Combine(Directory.GetCurrentDirectory(), "Resources", "stock_firmware", "sargo");

        // Configure required file.img for flash stock ROM for model sargo
        private static string _sargoBootloaderFlashFilePath = Path.Combine(_baseSargoFlashDirPath, "bootloader-sargo-b4s4-0.4-8048689.img");

        /// <summary>
        /// The radio image is written to the radio partition between two bootloader reboots. Like
        /// the other sargo paths, it is combined from _baseSargoFlashDirPath, which has to stay
        /// above it. Static initializers run in text order, so a base field declared further down
        /// would still be null here, and Path.Combine would throw during type initialization.
        /// </summary>
        private static string _sargoRadioFlashFilePath = Path.Combine(_baseSargoFlashDirPath, "radio-sargo-g670-00145-220106-b-8048689.img");

        /// <summary>
        /// Unlike the two .img files, which each go to one named partition, this zip archive is
        /// passed whole to FastbootService.UpdateStockFirmware as the last write of the sargo flow.
        /// With a current directory of C:\App it resolves to
        /// C:\App\Resources\stock_firmware\sargo\image-sargo-sp2a.220505.008.zip.
        /// </summary>
        private static string _sargoStockFirmwareFilePath = Path.Combine(_baseSargoFlashDirPath, "image-sargo-sp2a.220505.008.zip"); // stock firmware

        #endregion


        #region Configure for model Tissot

        // Root firmware for tissot: stock_firmware/tissot
        private static string _baseTissotFlashDirPath = Path.Combine(Directory.GetCurrentDirectory(), "Resources", "stock_firmware", "tissot");

        // Configure required file.img for flash stock ROM for model tissot
        private static string _tissotModemFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "modem.img");

        /// <summary>
        /// Every tissot image lives in the images subfolder. sbl1.img is written twice from the
        /// same file, first to sbl1 and then to sbl1bak.
        /// </summary>
        private static string _tissotSbl1FlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "sbl1.img");

        /// <summary>
        /// Written to rpm and then to rpmbak from this one file.
        /// </summary>
        private static string _tissotRpmFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "rpm.img");

        /// <summary>
        /// Written to tz and then to tzbak; it is also the last file the tissot check looks for.
        /// </summary>
        private static string _tissotTzFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "tz.img");

        /// <summary>
        /// Written to devcfg and then to devcfgbak.
        /// </summary>
        private static string _tissotDevcfgFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "devcfg.img");

        /// <summary>
        /// Written only to dsp; no backup partition is written for it.
        /// </summary>
        private static string _tissotDspFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "dsp.img");

        /// <summary>
        /// The only .dat input. It goes to the sec partition once.
        /// </summary>
        private static string _tissotSecFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "sec.dat");

        /// <summary>
        /// Written once to the splash partition.
        /// </summary>
        private static string _tissotSplashFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "splash.img");

        /// <summary>
        /// Written once to the misc partition.
        /// </summary>
        private static string _tissotMiscFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "misc.img");

        /// <summary>
        /// The file name differs from its targets: this image is written to aboot and then to
        /// abootbak, so the check looks for the .mbn file and not for an aboot file.
        /// </summary>
        private static string _tissotEmmcAppsbootFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "emmc_appsboot.mbn");

        /// <summary>
        /// Written to both boot_a and boot_b. This refills the boot_a partition that was erased at
        /// the start of the tissot flow.
        /// </summary>
        private static string _tissotBootFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "boot.img");

        /// <summary>
        /// Goes to system_a only; slot b receives system_other.img instead.
        /// </summary>
        private static string _tissotSystemFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "system.img");

        /// <summary>
        /// Written to system_b, so the two system slots end up holding different images.
        /// </summary>
        private static string _tissotSystemOtherFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "system_other.img");

        /// <summary>
        /// Written to lksecapp and then to lksecappbak.
        /// </summary>
        private static string _tissotLksecappFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "lksecapp.img");

        /// <summary>
        /// Written to cmnlib and cmnlibbak. This is separate from the 64-bit image below.
        /// </summary>
        private static string _tissotCmnlibFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "cmnlib.img");

        /// <summary>
        /// Written to cmnlib64 and cmnlib64bak.
        /// </summary>
        private static string _tissotCmnlib64FlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "cmnlib64.img");

        /// <summary>
        /// Written to keymaster and then to keymasterbak.
        /// </summary>
        private static string _tissotKeymasterFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "keymaster.img");

        /// <summary>
        /// Written once, as the final partition write of the tissot flow. It is also the first file
        /// the tissot check looks for.
        /// </summary>
        private static string _tissotUserdataFlashFilePath = Path.Combine(_baseTissotFlashDirPath, "images", "userdata.img");

        #endregion

        /// <summary>
        /// Dispatches one device to its model flow. It returns right after starting that flow,
        /// because the Task from FlashSargoStockFirmware or FlashTissotStockFirmware is neither
        /// awaited nor kept. The flashing carries on in the background, and its outcome reaches the
        /// caller only through the progress callback.
        /// </summary>
        public static void FlashStockFirmware(DeviceInfo device, UpdateProgressOnUI progress)
        {
            var output = new BaseActionResult();
            // A null device returns here before the callback is ever invoked, so the caller
            // receives no progress message at all in this case.
            if (device == null)
            {
                output.IsSuccess = false;
                output.Message = "Device is null";
                return;
            }

            // The serial id is the only device data the flows receive; every fastboot, ADB and
            // log-path call below is keyed on it.
            var deviceId = device.DeviceId;
            // Only SARGO and TISSOT are handled. With no default branch, any other code falls
            // through without starting a flow and without calling progress.
            switch (device.DeviceCode)
            {
                case DeviceCode.SARGO:
                    FlashSargoStockFirmware(deviceId, progress);
                    break;
                case DeviceCode.TISSOT:
                    FlashTissotStockFirmware(deviceId, progress);
                    break;
            }
            output.IsSuccess = false;
            output.Message = "Device code is not supported by application!";
        }

        /// <summary>
        /// Sargo flow, in order: check files, reboot to bootloader, flash bootloader, reboot, flash
        /// radio, reboot, apply the firmware archive, then wait for Android to come up. The order
        /// matters because each write after the first runs under the bootloader written just before
        /// it. A missing file throws inside the check, so the device is never rebooted in that
        /// case. Any exception is turned into a failed result.
        /// </summary>
        private static Task FlashSargoStockFirmware(string deviceId, UpdateProgressOnUI progress)
        {

            // Task.Run with a value-returning lambda produces a Task<BaseActionResult>, but the
            // declared return type is plain Task, so a caller can read the result only by casting.
            // The whole flow blocks one thread-pool thread with Thread.Sleep: 36 seconds of fixed
            // waits plus the fastboot polls.
            return Task.Run(() =>
            {
                var output = new BaseActionResult();
                try
                {
                    // The two 2-second sleeps here delay the file check by 4 seconds while the
                    // root path is reported.
                    progress?.Invoke(deviceId, "Begin checking require files for sargo...");
                    Thread.Sleep(2000);
                    progress?.Invoke(deviceId, "Root path: " + _baseSargoFlashDirPath);
                    Thread.Sleep(2000);
                    // Besides checking files, this call empties the log file that every later
                    // WriteToFile in this flow appends to.
                    CheckRequireFlashFilesForSargo(deviceId, progress);

                    // Flash success after check require files, begin flash
                    // Flash bootloader to device
                    var _pathLocaLogFileFlashStock = _baseFlashLogDirPath + "\\logs_" + deviceId + "_sargo_stock_firmware.txt";

                    // This path has to be built exactly as in CheckRequireFlashFilesForSargo,
                    // which emptied it. For serial ABC123, both end in
                    // logs_ABC123_sargo_stock_firmware.txt. If the two drift apart, the appended
                    // lines land in a file that was never reset.
                    progress?.Invoke(deviceId, $"Reboot to bootloader again...");
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Start Reboot bootloader first time", FileMode.Append, true);

                    // The first reboot is followed by a fixed 15-second wait rather than an
                    // IsFastboot poll. The bootloader flash is attempted after that time whether
                    // or not the device is in fastboot yet.
                    FastbootService.RebootBootloader(deviceId);
                    Thread.Sleep(15000);

                    progress?.Invoke(deviceId, $"Flash bootloader to device...");
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Starting flash bootloader file to device...", FileMode.Append, true);

                    // Writes the bootloader partition from the checked .img file; the reboot that
                    // follows makes the device run it before the radio write.
                    FastbootService.Flash(deviceId, "bootloader", _sargoBootloaderFlashFilePath);

                    Thread.Sleep(1000);// Wait 1 second if already flashed
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Done flashed bootloader! Try reboot to bootloader again!", FileMode.Append, true);
                    progress?.Invoke(deviceId, $"Reboot to bootloader...");

                    // From here on, each reboot is followed by polling IsFastboot every 5 seconds.
                    // The loop has no attempt limit, so the task stays here for as long as the
                    // device does not appear in fastboot.
                    FastbootService.RebootBootloader(deviceId);
                    while (!FastbootService.IsFastboot(deviceId))
                    {
                        Thread.Sleep(5000);// Wait 5s before check again
                    }

                    // A further 5 seconds is added after the device first shows up in fastboot, so
                    // each polled reboot costs at least 5 seconds more than the poll itself.
                    Thread.Sleep(5000);// Wait 5 seconds after reboot to bootloader
                    progress?.Invoke(deviceId, $"Flash radio to device...");

                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Begin flash radio file to device...", FileMode.Append, true);
                    // The radio image goes to its own partition before the archive; the second
                    // reboot below means the archive is applied with both new images already in
                    // place.
                    FastbootService.Flash(deviceId, "radio", _sargoRadioFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Flash radio to device success! Try reboot to bootloader...", FileMode.Append, true);

                    Thread.Sleep(1000);
                    progress?.Invoke(deviceId, $"Reboot to bootloader...");

                    FastbootService.RebootBootloader(deviceId);
                    while (!FastbootService.IsFastboot(deviceId))
                    {
                        Thread.Sleep(5000);// Wait 5s before check again
                    }
                    Thread.Sleep(5000); // Wait 5 seconds after reboot to bootloader

                    // Flash stock firmware from zip file
                    progress?.Invoke(deviceId, $"Begin flashing stock firmware, please wait...");
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Begin flash firmware, please wait...", FileMode.Append, true);
                    // UpdateStockFirmware applies the whole zip archive. Its returned text is
                    // written to the log as-is and is not inspected, so the success set below
                    // depends only on every call, including WaitForDevice, finishing without an
                    // exception.
                    var _flashStockFirmwareResult = FastbootService.UpdateStockFirmware(deviceId, _sargoStockFirmwareFilePath);

                    Thread.Sleep(5000);//wait 5s after update stock firmware
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, _flashStockFirmwareResult, FileMode.Append, true);
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Flash done! wait for device opened", FileMode.Append, true);

                    // No reboot command is sent from this method after the archive; this call
                    // blocks until ADB sees the serial again, which ends the flow.
                    ADBService.WaitForDevice(deviceId);

                    progress?.Invoke(deviceId, "All progress are done! please checking log file for details!");
                    output.IsSuccess = true;
                    output.Message = "All progress are done! please checking log file for details!";
                    LocalFileHelper.WriteToFile(_pathLocaLogFileFlashStock, $"Device opened! Flash successfully", FileMode.Append, true);
                    return output;
                }
                catch (Exception ex)
                {
                    // This catch receives exceptions from the check, the fastboot, ADB and log
                    // calls, and the callback alike. Partitions already written stay written,
                    // since nothing here undoes earlier steps, and the message goes to the log
                    // nowhere, only to progress.
                    output.IsSuccess = false;
                    output.Message = ex.Message;
                    progress?.Invoke(deviceId, ex.Message);
                    return output;
                }
            });

        }


        /// <summary>
        /// Flash firmware stock for model Tissot
        /// </summary>
        /// <param name="deviceId">Device serial id</param>
        /// <param name="progress">Progress report</param>
        private static Task FlashTissotStockFirmware(string deviceId, UpdateProgressOnUI progress)
        {
            // The tissot flow does one reboot to the bootloader with a fixed 15-second wait and no
            // IsFastboot poll, one erase of boot_a, and 29 partition writes from 18 checked
            // images. It then sets the active slot to a, reboots and waits for ADB. As in the
            // sargo flow, the lambda returns a BaseActionResult hidden behind the plain Task, and
            // fixed sleeps add about 54 seconds on the thread-pool thread.
            return Task.Run(() =>
            {
                var output = new BaseActionResult();
                try
                {
                    progress?.Invoke(deviceId, "Begin checking require files for tissot...");
                    Thread.Sleep(2000);
                    progress?.Invoke(deviceId, "Root path: " + _baseTissotFlashDirPath);
                    Thread.Sleep(2000);
                    // Checks all 18 images this flow writes and empties the tissot log before
                    // anything touches the device. The first missing file throws straight into the
                    // catch below.
                    CheckRequireFlashFilesForTissot(deviceId, progress);

                    // Flash success after check require files, begin flash
                    // Flash bootloader to device
                    var _pathLogFileFlashStock = _baseFlashLogDirPath + "\\logs_" + deviceId + "_tissot_stock_firmware.txt";

                    // The log path built just above has to match the one in
                    // CheckRequireFlashFilesForTissot, or the appended lines go to a file that was
                    // never reset.
                    progress?.Invoke(deviceId, $"Reboot to bootloader again...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Start Reboot bootloader first time", FileMode.Append, true);

                    // Only this single fixed wait separates the reboot from the erase. No reboot
                    // in this method polls IsFastboot, so on a slow device the erase is attempted
                    // after 15 seconds regardless.
                    FastbootService.RebootBootloader(deviceId);
                    Thread.Sleep(15000);

                    #region Prepare for flash stock ROM for tissot

                    // Erase partition boot_a
                    progress?.Invoke(deviceId, $"Erase partition boot_a...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Erase partition boot_a...", FileMode.Append, true);
                    // boot_a is emptied first and rewritten from boot.img much later, after the
                    // aboot writes. If any step in between throws, boot_a is left erased.
                    FastbootService.ErasePartition(deviceId, "boot_a");

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done erase partition boot_a!", FileMode.Append, true);
                    progress?.Invoke(deviceId, $"Done erase boot_a!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash modem to device...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Flash modem_a to device", FileMode.Append, true);

                    // The same modem image goes to modem_a and then modem_b, so both slots end up
                    // with identical modem contents.
                    FastbootService.Flash(deviceId, "modem_a", _tissotModemFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Flash modem_a to device success! then flash modem_b...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "modem_b", _tissotModemFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Flash modem_b to device success!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash modem to device has been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash sbl1 and sbl1bak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash sbl1...", FileMode.Append, true);
                    // From here, most pieces are written twice from one file, first to the named
                    // partition and then to its bak partition. dsp, sec, splash and misc get a
                    // single write each.
                    FastbootService.Flash(deviceId, "sbl1", _tissotSbl1FlashFilePath);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash sbl1! Now flash sbl1bak...", FileMode.Append, true);

                    Thread.Sleep(1000);
                    FastbootService.Flash(deviceId, "sbl1bak", _tissotSbl1FlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash sbl1bak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash sbl1 and sbl1bak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash rpm and rpmbak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash rpm...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "rpm", _tissotRpmFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash rpm! Now flash rpmbak...", FileMode.Append, true);

                    Thread.Sleep(1000);
                    FastbootService.Flash(deviceId, "rpmbak", _tissotRpmFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash rpmbak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash rpm and rpmbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash tz and tzbak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash tz...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "tz", _tissotTzFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash tz! Now flash tzbak...", FileMode.Append, true);

                    Thread.Sleep(1000);
                    FastbootService.Flash(deviceId, "tzbak", _tissotTzFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash tzbak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash tz and tzbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash devcfg and devcfg...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash devcfg...", FileMode.Append, true);
                    FastbootService.Flash(deviceId, "devcfg", _tissotDevcfgFlashFilePath);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash devcfg! Now flash devcfgbak...", FileMode.Append, true);
                    Thread.Sleep(1000);
                    FastbootService.Flash(deviceId, "devcfgbak", _tissotDevcfgFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash devcfgbak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash devcfg and devcfgbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash dsp...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash dsp...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "dsp", _tissotDspFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash dsp!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash dsp has been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash sec...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash sec...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "sec", _tissotSecFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash sec!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash sec has been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash splash...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash splash...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "splash", _tissotSplashFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash splash!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash splash has been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash misc...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash misc...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "misc", _tissotMiscFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash misc!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash misc has been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash aboot and abootbak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash emmc_appsboot to aboot", FileMode.Append, true);

                    // aboot and abootbak both take emmc_appsboot.mbn, written back to back with a
                    // 1-second pause.
                    FastbootService.Flash(deviceId, "aboot", _tissotEmmcAppsbootFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash emmc_appsboot to aboot! continue booting to abootbak...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "abootbak", _tissotEmmcAppsbootFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash emmc_appsboot to abootbak!", FileMode.Append, true);
                    progress?.Invoke(deviceId, $"Flash aboot and abootbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash boot_a...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash boot_a", FileMode.Append, true);

                    // boot.img is written to both slots, refilling the boot_a that was erased at
                    // the start.
                    FastbootService.Flash(deviceId, "boot_a", _tissotBootFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash boot_a!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Done flash boot_a!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash boot_b...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash boot_b", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "boot_b", _tissotBootFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash boot_b!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Done flash boot_b!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash system_a...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash system_a...", FileMode.Append, true);

                    // The two system slots take different files: system_a gets system.img and
                    // system_b gets system_other.img.
                    FastbootService.Flash(deviceId, "system_a", _tissotSystemFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash system_a!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Done flash system_a...");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash system_b...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash system_b...", FileMode.Append, true);
                    FastbootService.Flash(deviceId, "system_b", _tissotSystemOtherFlashFilePath);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash system_b!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Done flash system_b!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash lksecapp and lksecappbak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash lksecapp...", FileMode.Append, true);
                    FastbootService.Flash(deviceId, "lksecapp", _tissotLksecappFlashFilePath);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash lksecapp! booting lksecappbak now...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "lksecappbak", _tissotLksecappFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash lksecappbak!", FileMode.Append, true);
                    progress?.Invoke(deviceId, $"Flash lksecapp and lksecappbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash cmnlib, cmnlibbak, cmnlib64, cmnlib64bak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash cmnlib...", FileMode.Append, true);

                    // cmnlib and cmnlib64 are separate images, each written to its own pair, for
                    // four writes in all.
                    FastbootService.Flash(deviceId, "cmnlib", _tissotCmnlibFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash cmnlib! booting cmnlibbak now...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "cmnlibbak", _tissotCmnlibFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash lksecappbak! then booting cmnlib64...", FileMode.Append, true);
                    
                    progress?.Invoke(deviceId, $"Done flash lksecapp and lksecappbak! Begin flash cmnlib64 and cmnlib64bak...");
                    Thread.Sleep(1000);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash cmnlib64...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "cmnlib64", _tissotCmnlib64FlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash cmnlib64! booting cmnlib64bak now...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "cmnlib64bak", _tissotCmnlib64FlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash cmnlib64bak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash cmnlib64 and cmnlib64bak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash keymaster and keymasterbak...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash keymaster...", FileMode.Append, true);

                    FastbootService.Flash(deviceId, "keymaster", _tissotKeymasterFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash keymaster! booting keymasterbak now...", FileMode.Append, true);
                    Thread.Sleep(1000);

                    FastbootService.Flash(deviceId, "keymasterbak", _tissotKeymasterFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash keymasterbak!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Flash keymaster and keymasterbak have been done!");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Flash userdata...");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Begin flash userdata...", FileMode.Append, true);

                    // userdata is the final partition write and has no bak or slot twin.
                    FastbootService.Flash(deviceId, "userdata", _tissotUserdataFlashFilePath);
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Done flash userdata!", FileMode.Append, true);

                    progress?.Invoke(deviceId, $"Done flash userdata...");
                    Thread.Sleep(1000);

                    progress?.Invoke(deviceId, $"Done all flash progress, now set active boot slot to a");
                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Set active boot slot to a", FileMode.Append, true);

                    // The argument order differs from the other FastbootService calls: the slot
                    // comes first and the serial second. Slot a is set only after both slots have
                    // received boot and system images.
                    FastbootService.SwitchActiveBootSlot("a", deviceId);
                    Thread.Sleep(2000);

                    progress?.Invoke(deviceId, $"Reboot device...");
                    // After this reboot the flow waits through ADB, not fastboot, so the 3-second
                    // pause only precedes WaitForDevice, which blocks until the serial is seen.
                    FastbootService.RebootDevice(deviceId);
                    Thread.Sleep(3000);

                    progress?.Invoke(deviceId, $"Wait for device open and connect to system...");
                    ADBService.WaitForDevice(deviceId);

                    LocalFileHelper.WriteToFile(_pathLogFileFlashStock, $"Device opened! Flash successfully", FileMode.Append, true);
                    #endregion
                    
                    progress?.Invoke(deviceId, $"Flash stock firmware successfully!");
                    
                    // Success is set only after WaitForDevice returns. It means that every step
                    // completed without throwing, not that any step's output was inspected.
                    output.Message = "Flash stock firmware sucessfully!";
                    output.IsSuccess = true;
                    return output;

                }
                catch (Exception ex)
                {
                    // As in the sargo flow, a failure partway leaves the earlier partitions
                    // written. The exception message is reported through progress only.
                    output.IsSuccess = false;
                    output.Message = ex.Message;
                    progress?.Invoke(deviceId, ex.Message);
                    return output;
                }
            });
        }

        /// <summary>
        /// Verifies the folder and the three sargo inputs in this order: directory, bootloader,
        /// radio, archive. It stops at the first one missing by sending a progress message and
        /// throwing RequireFileNotFoundException. When all of them exist, it also empties the
        /// per-device log so each run starts a fresh file.
        /// </summary>
        private static void CheckRequireFlashFilesForSargo(string deviceId, UpdateProgressOnUI progress)
        {
            if (!Directory.Exists(_baseSargoFlashDirPath))
            {
                // A missing directory is created before throwing, so the user has a folder to copy
                // files into. The next run then fails on the bootloader file until those files are
                // present.
                Directory.CreateDirectory(_baseSargoFlashDirPath);
                progress?.Invoke(deviceId, "Not found any require files in " + _baseSargoFlashDirPath + ",please copy flash file for SARGO to this directory!");
                throw new RequireFileNotFoundException("Not found any require files in " + _baseSargoFlashDirPath);
            }

            // Checking if flash file is existing
            if (!File.Exists(_sargoBootloaderFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found Bootloader flash file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found Bootloader flash file");
            }
            progress?.Invoke(deviceId, $"Found bootloader flash file!");

            if (!File.Exists(_sargoRadioFlashFilePath))
            {
                progress?.Invoke(deviceId, $"There's no Radio file for flashing to device!");
                throw new RequireFileNotFoundException("Not found Radio file for flashing!");
            }
            progress?.Invoke(deviceId, $"Found radio flash file!");

            if (!File.Exists(_sargoStockFirmwareFilePath))
            {
                progress?.Invoke(deviceId, $"Not found stock firmware file for flashing to device!");
                throw new RequireFileNotFoundException("Not found stock firmware file for flashing to device!");
            }

            progress?.Invoke(deviceId, $"Found stock firmware file for sargo!");

            // Try create log file before try flash
            // Create log file
            try
            {
                // Failures while setting up the log are not fatal. The catch reports them, pauses
                // 2 seconds and lets the flash proceed; what later appends do then is left to
                // LocalFileHelper.
                progress?.Invoke(deviceId, $"Begin create log file...");
                // The Logs folder is created first, since File.Create and File.WriteAllText do not
                // create missing parent folders.
                if (!Directory.Exists(_baseFlashLogDirPath))
                {
                    Directory.CreateDirectory(_baseFlashLogDirPath);
                }

                // This path has to match the one the sargo flow appends to. Both include the
                // serial id, so each device keeps its own log.
                var _pathLogFileFlashStock = _baseFlashLogDirPath + "\\logs_" + deviceId + "_sargo_stock_firmware.txt";

                // Both branches leave an empty file. File.Create truncates an existing file to
                // zero length, and Dispose releases the handle at once so later appends can open
                // it; the else branch creates a new empty file.
                if (File.Exists(_pathLogFileFlashStock))
                {
                    File.Create(_pathLogFileFlashStock).Dispose();
                }
                else
                {
                    File.WriteAllText(_pathLogFileFlashStock, "");
                }
            }
            catch
            {
                // The 2-second pause after this warning happens only in the sargo check; the
                // tissot check continues at once.
                progress?.Invoke(deviceId, $"Could not create log file! stock firmware still flashing...");
                Thread.Sleep(2000);
            }

            progress?.Invoke(deviceId, $"All require files are existing! begin flash...");
        }

        /// <summary>
        /// Same shape as the sargo check, but covering 18 images in an order unrelated to the flash
        /// order, from userdata first to tz last. Every image is checked before any device step,
        /// and only the first missing one is named per run.
        /// </summary>
        private static void CheckRequireFlashFilesForTissot(string deviceId, UpdateProgressOnUI progress)
        {
            if (!Directory.Exists(_baseTissotFlashDirPath))
            {
                // Creating the missing tissot folder gives the user a place for the images
                // subfolder. The run still fails here, so no file checks follow in this run.
                Directory.CreateDirectory(_baseTissotFlashDirPath);
                progress?.Invoke(deviceId, "Not found any require files in " + _baseTissotFlashDirPath + ",please copy flash file for TISSOT to this directory!");
                throw new RequireFileNotFoundException("Not found any require files in " + _baseTissotFlashDirPath);
            }
            progress?.Invoke(deviceId, $"Found flash directory for tissot!");

            // Checking if flash file is existing
            if (!File.Exists(_tissotUserdataFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found userdata.img flash file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found userdata.img flash file");
            }
            progress?.Invoke(deviceId, $"Found userdata flash file for tissot!");

            if (!File.Exists(_tissotCmnlibFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found cmnlib.img flash file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found cmnlib.img flash file");
            }
            progress?.Invoke(deviceId, $"Found cmnlib flash file for tissot!");

            if (!File.Exists(_tissotKeymasterFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found keymaster.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found keymaster.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found keymaster flash file for tissot!");

            if (!File.Exists(_tissotCmnlib64FlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found cmnlib64.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found cmnlib64.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found cmnlib64 flash file for tissot!");

            if (!File.Exists(_tissotBootFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found boot.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found boot.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found bootloader flash file for tissot!");

            if (!File.Exists(_tissotDevcfgFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found devcfg.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found devcfg.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found devcfg flash file for tissot!");

            if (!File.Exists(_tissotDspFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found dsp.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found dsp.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found dsp flash file for tissot!");

            if (!File.Exists(_tissotEmmcAppsbootFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found emmc_appsboot.mbn file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found emmc_appsboot.mbn flash file!");
            }
            progress?.Invoke(deviceId, $"Found emmc flash file for tissot!");

            if (!File.Exists(_tissotLksecappFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found lksecapp.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found lksecapp.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found lksecapp flash file for tissot!");

            if (!File.Exists(_tissotMiscFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found misc.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found misc.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found misc flash file for tissot!");

            if (!File.Exists(_tissotModemFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found modem.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found modem.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found modem flash file for tissot!");

            if (!File.Exists(_tissotRpmFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found rpm.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found rpm.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found rpm flash file for tissot!");

            if (!File.Exists(_tissotSbl1FlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found sbl1.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found sbl1.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found sbl1 flash file for tissot!");

            if (!File.Exists(_tissotSecFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found sec.dat file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found sec.dat flash file!");
            }
            progress?.Invoke(deviceId, $"Found sec flash file for tissot!");

            if (!File.Exists(_tissotSplashFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found splash.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found splash.dat flash file!");
            }
            progress?.Invoke(deviceId, $"Found splash flash file for tissot!");

            if (!File.Exists(_tissotSystemFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found system.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found system.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found system flash file for tissot!");

            if (!File.Exists(_tissotSystemOtherFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found system_other.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found system_other.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found system_other flash file for tissot!");

            if (!File.Exists(_tissotTzFlashFilePath))
            {
                progress?.Invoke(deviceId, $"Not found tz.img file, please checking this before flash!");
                throw new RequireFileNotFoundException("Not found tz.img flash file!");
            }
            progress?.Invoke(deviceId, $"Found tz flash file for tissot!");

            // Try create log file before try flash
            // Create log file
            try
            {
                progress?.Invoke(deviceId, $"Begin creating log file...");
                if (!Directory.Exists(_baseFlashLogDirPath))
                {
                    Directory.CreateDirectory(_baseFlashLogDirPath);
                }
                // This path has to match the one the tissot flow appends to, for example
                // logs_ABC123_tissot_stock_firmware.txt for serial ABC123.
                var _pathLogFileFlashStock = _baseFlashLogDirPath + "\\logs_" + deviceId + "_tissot_stock_firmware.txt";

                // Truncates an existing log or creates a new one, so after a run the file holds
                // only that run's lines.
                if (File.Exists(_pathLogFileFlashStock))
                {
                    File.Create(_pathLogFileFlashStock).Dispose();
                }
                else
                {
                    File.WriteAllText(_pathLogFileFlashStock, "");
                }
            }
            catch
            {
                // Unlike the sargo check, there is no pause here; flashing continues without a
                // freshly emptied log.
                progress?.Invoke(deviceId, $"Could not create log file, still install stock ROM...");
            }

            progress?.Invoke(deviceId, $"All require files are existing! begin flash...");
        }

    }
}
