/*
 * Drives Android devices from the host by building adb command lines and running each one through
 * CmdProcess, which launches cmd.exe and returns the captured standard output. Most methods
 * discard that output, pause with Thread.Sleep so the device can settle, and return true whatever
 * adb printed. A flashing run pairs methods through shared device paths: the Copy methods push a
 * ROM, a GApps package and a recovery image under fixed file names, and the Install methods pass
 * those same names to the recovery's twrp command. Methods that take a lockThread object hold it
 * while reading host files or pushing, so threads that share that object take turns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using ValdeTra.Enums;


namespace ValdeTra
{
    public class ADBService
    {
        /// <summary>
        /// pullOrPushFile lowercases these member names and uses them directly as the adb
        /// subcommand, so PUSH becomes "push" and PULL becomes "pull".
        /// </summary>
        public enum FileTransferAction
        {
            PUSH,
            PULL
        }

        #region Executing Methods

        /// <summary>
        /// Prefixes "/C adb" so cmd.exe runs one adb invocation and then exits; the returned string
        /// is whatever adb wrote to standard output.
        /// </summary>
        private static string runCMD(string commandline)
        {
            return CmdProcess.ExecuteCommand($"/C adb {commandline}");
        }

        /// <summary>
        /// Adds "-s deviceId" so adb addresses that one serial when several devices are attached;
        /// nearly every method in this class goes through this overload.
        /// </summary>
        private static string runCMD(string commandline, string deviceId)
        {
            return CmdProcess.ExecuteCommand($"/C adb -s {deviceId} {commandline}");
        }

        /// <summary>
        /// Uses the same cmd.exe route as runCMD, but hands the command line to java -jar instead
        /// of adb.
        /// </summary>
        private static string execJar(string commandline)
        {
            return CmdProcess.ExecuteCommand($"/C java -jar {commandline}");
        }

        #endregion

        /// <summary>
        /// 連接中Device
        /// </summary>
        /// <returns>デバイス情報</returns>    
        public static List<DeviceInfo> GetConnectedDevices(DeviceCode deviceCode)
        {
            // Parses "adb devices" output into DeviceInfo entries, then keeps only the IDs whose
            // length fits the requested device code; each line of that output has the form serial,
            // tab, state.
            var modelList = new List<DeviceInfo> { };
            // Removing the header before splitting leaves one entry per attached device, and
            // RemoveEmptyEntries drops the blank trailing line.
            var deviceList = runCMD("devices").Replace("List of devices attached\r\n", string.Empty).Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in deviceList)
            {
                if (item.Contains("emulator")) continue; //emulator does not return device Id
                // Offline lines are also recorded with Status "device", so callers cannot tell
                // them apart here; only the tab-prefixed state word is stripped, so
                // "0123456789ab\tdevice" becomes "0123456789ab".
                if (item.Contains("device") || item.Contains("offline"))
                {
                    string model = item.Replace("\tdevice", "").Replace("\toffline", "");
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "device" });
                }
                // Recovery lines get their own status, so callers can tell a device sitting in
                // recovery from one that has booted.
                if (item.Contains("recovery"))
                {
                    string model = item.Replace("\trecovery", "");
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "recovery" });
                }
            }
            // The filter goes by serial length alone. STARLTE keeps IDs of exactly 16 characters,
            // while TISSOT and every other code keep IDs of at most 12. For example, asking for
            // TISSOT with serials of lengths 12 and 16 attached returns only the 12-character one.
            if (deviceCode == DeviceCode.STARLTE)
            {
                modelList = modelList.Where(d => d.DeviceId.Length == 16).ToList();
            }
            else if (deviceCode == DeviceCode.TISSOT)
            {
                modelList = modelList.Where(d => d.DeviceId.Length <= 12).ToList();
            }
            else
            {
                modelList = modelList.Where(d => d.DeviceId.Length <= 12).ToList(); //SARGO
            }

            return modelList;
        }

        /// <summary>
        /// Get All device including TISSOT + Samsung S6
        /// </summary>
        /// <returns></returns>
        public static List<DeviceInfo> GetConnectedDevices()
        {
            // モデルリスト
            var modelList = new List<DeviceInfo> { };
            // デバイスリスト
            var deviceList = runCMD("devices").Replace("List of devices attached\r\n", string.Empty).Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Unlike the overload above, this one removes the state word anywhere in the line and
            // trims, also records unauthorized and sideload entries, and applies no length filter;
            // each entry is then classified by serial length below.
            foreach (var item in deviceList)
            {
                if (item.Contains("emulator")) continue;

                if (item.Contains("device") || item.Contains("offline"))
                {
                    // Trim removes the tab left behind once the state word is deleted, so
                    // "0123456789ab\toffline" gives "0123456789ab".
                    string model = item.Replace("device", "").Replace("offline", "").Trim();
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "device" });
                }
                if (item.Contains("recovery"))
                {
                    string model = item.Replace("recovery", "").Trim();
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "recovery" });
                }
                // IsUnauthorizeMode looks for this status; adb reports it for devices that have
                // not accepted this host's debugging key.
                if (item.Contains("unauthorized"))
                {
                    string model = item.Replace("unauthorized", "").Trim();
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "unauthorized" });
                }
                // IsSideLoadMode looks for this status.
                if (item.Contains("sideload"))
                {
                    string model = item.Replace("sideload", "").Trim();
                    modelList.Add(new DeviceInfo { DeviceId = model, Status = "sideload" });
                }
               
            }
            // The lambda edits each DeviceInfo in place and returns the same object, so the list
            // holds the original instances, now classified.
            modelList = modelList.Select(x =>
            {
                
                // Cuts the ID at the first "fastboot" it contains and keeps only the text before
                // that word.
                x.DeviceId = x.DeviceId.Contains("fastboot") ?
                       x.DeviceId.Substring(0, x.DeviceId.IndexOf("fastboot")) : x.DeviceId;
                // Classification goes by ID length only: 16 characters gives STARLTE, exactly 12
                // gives TISSOT, and any other length, such as 13 or 15, falls through to SARGO,
                // each with its matching manufacturer type.
                if (x.DeviceId.Length == 16)
                {
                    x.ManufacturerType = ManufacturerTypes.Samsung;
                    x.DeviceCode = DeviceCode.STARLTE;
                    return x;
                }
                if (x.DeviceId.Length == 12)
                {
                    x.ManufacturerType = ManufacturerTypes.Xiaomi;
                    x.DeviceCode = DeviceCode.TISSOT;
                }
                else
                {
                    x.ManufacturerType = ManufacturerTypes.Pixel;
                    x.DeviceCode = DeviceCode.SARGO;
                }
                return x;
            }).ToList();
            return modelList;
        }

        /// <summary>
        /// 指定した端末が起動完了するまで待機する
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <returns>端末起動完了、エラー</returns>
        /// 
        public static bool WaitForDevice(string deviceId)
        {
            // wait-for-device blocks until adb sees the device, then the shell loop polls
            // sys.boot_completed once a second until it is non-empty, so the call returns only
            // after Android reports that boot has finished; the 3-second sleep adds settling time,
            // and true is returned without any check.
            runCMD("wait-for-device shell \"while [[ -z $(getprop sys.boot_completed) ]]; do sleep 1; done; \"", deviceId);
            Thread.Sleep(3000);
            return true;
        }

        public static bool WaitForRecovery(string deviceId)
        {
            // adb's wait-for-recovery has no timeout of its own, so this returns only once the
            // device is in recovery.
            runCMD("wait-for-recovery", deviceId);
            return true;
        }
        /// <summary>
        /// WipeData
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="isFormatData">Format data for Android 10+</param>
        /// <returns></returns>
        public static bool WipeData(string deviceId, bool onlyGapps = false, bool isFormatData = false)
        {
            // Runs before any of the wipes below, and the longer 3-second pause gives the format
            // time to finish before the next twrp command is sent.
            if (isFormatData)
            {
                runCMD("shell twrp format data", deviceId); //Android 10+ wipe data does not wipe internal and remove encrypted
                Thread.Sleep(3000);
            }

            // This first value is used only when onlyGapps is false; with onlyGapps true, system
            // and data are left alone and only cache and dalvik are wiped.
            string commandLine = "shell twrp wipe /system";
            if (!onlyGapps)
            {
                runCMD(commandLine, deviceId);
                Thread.Sleep(1000);
                commandLine = "shell twrp wipe data";
                runCMD(commandLine, deviceId);
                Thread.Sleep(1000);
            }

            // Cache and dalvik are wiped in every case, each followed by a one-second pause so the
            // commands reach recovery one after another.
            commandLine = "shell twrp wipe cache";
            runCMD(commandLine, deviceId);
            Thread.Sleep(1000);

            commandLine = "shell twrp wipe dalvik";
            runCMD(commandLine, deviceId);
            Thread.Sleep(1000);
            return true;
        }

        /// <summary>
        /// デバイスに指定したファイルをコピーする
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <param name="twrpPath"></param>
        /// <returns>コマンド実行結果</returns>   
        public static bool CopyRequireFiles(string deviceId, string romPath, string gappsPath,
            string twrpPath = "./files_require/XiaomiA1/TWRP.zip")
        {
            // MIROM、Gappsをコピーする
            runCMD($"push \"{romPath}\" //sdcard/files_require/SydaRio_ROM.zip", deviceId);
            // The destination names are fixed because InstallROM, InstallGApps and InstallTWRP
            // install exactly these paths; source paths are quoted so host paths with spaces
            // survive cmd.exe.
            runCMD($"push \"{gappsPath}\" //sdcard/files_require/SydaRio_Gapps_Pico.zip", deviceId);
            // The default twrpPath is relative, so it resolves against the process's current
            // directory.
            runCMD($"push \"{twrpPath}\" //sdcard/files_require/TWRP.zip", deviceId);
            Thread.Sleep(1000);
            return true;
        }
        /// <summary>
        /// Makes the same three pushes as CopyRequireFiles, but into a folder the caller chooses.
        /// Passing the same value as sourcePath to the InstallXFrom methods finds the files,
        /// because both sides prepend one slash; the default gives paths such as
        /// "//storage/files_require/TWRP.zip".
        /// </summary>
        public static bool CopyRequireFilesTo(string deviceId, string romPath, string gappsPath,
    string twrpPath = "./files_require/XiaomiA1/TWRP.zip", string destinationPath = "/storage/files_require")
        {
            // An empty destination falls back to /storage; the leading slash added below gives
            // paths such as "//storage/SydaRio_ROM.zip".
            if (string.IsNullOrEmpty(destinationPath))
            {
                destinationPath = "/storage";
            }

            // MIROM、Gappsをコピーする
            runCMD($"push \"{romPath}\" /{destinationPath}/SydaRio_ROM.zip", deviceId);
            runCMD($"push \"{gappsPath}\" /{destinationPath}/SydaRio_Gapps_Pico.zip", deviceId);
            runCMD($"push \"{twrpPath}\" /{destinationPath}/TWRP.zip", deviceId);
            Thread.Sleep(1000);
            return true;
        }
        /// <summary>
        /// Pushes a host folder literally named gapps, resolved against the current directory, into
        /// //sdcard/files_require.
        /// </summary>
        public static bool CopyGappsFiles(string deviceId)
        {
            // Gappsをコピーする
            runCMD("push gapps //sdcard/files_require", deviceId);
            Thread.Sleep(1000);
            return true;
        }
        /// <summary>
        /// Pushes one GApps package under the fixed name that InstallGApps installs.
        /// </summary>
        public static bool CopyGappsFile(string deviceId, string gappsFilePath)
        {
            // Gappsをコピーする
            runCMD($"push \"{gappsFilePath}\" //sdcard/files_require/SydaRio_Gapps_Pico.zip", deviceId);
            Thread.Sleep(1000);
            return true;
        }

        /// <summary>
        /// Pushes to /sdcard/kernel.img, the exact path InstallKernel reads with dd, and prints
        /// adb's output to the console.
        /// </summary>
        public static void CopyKernelFile(string deviceId, string kernelPath)
        {
            Console.WriteLine(runCMD($"push \"{kernelPath}\" /sdcard/kernel.img", deviceId));
            Thread.Sleep(1000);
        }
        /// <summary>
        /// デバイスにAPPS内部ファイルをコピー
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <param name="folderPath">APPSファイルあるフォルダー</param>
        /// <returns>コマンド実行結果</returns>   
        public static bool CopyApkFiles(string deviceId, string folderPath)
        {
            // The old apps folder is removed first so files that are no longer shipped do not
            // linger.
            DeleteApkFiles(deviceId);
            // The push target is the folder InstallApk reads from, so InstallApk needs only a file
            // name within it.
            string commandLine = $"push \"{folderPath}\" //data/local/tmp/apps";
            // root restarts adbd with root rights and remount makes the system partitions
            // writable; both run before the push.
            runCMD($"root", deviceId);
            runCMD($"remount", deviceId);
            runCMD(commandLine, deviceId);
            Thread.Sleep(1000);
            return true;
        }


        /// <summary>
        /// DeleteRequireFiles
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool DeleteRequireFiles(string deviceId)
        {
            // Removes the whole folder that the Copy methods fill; -f keeps rm quiet when the
            // folder is already gone.
            runCMD("shell rm -rf //sdcard/files_require", deviceId);
            Thread.Sleep(3000);
            return true;
        }

        /// <summary>
        /// APPSファイル削除指定した端末から
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <returns>コマンド実行結果</returns>  
        public static bool DeleteApkFiles(string deviceId)
        {

            // Uses rm -r without -f, so a missing folder makes rm print an error, which is lost
            // because the output is discarded.
            runCMD("shell rm -r //data/local/tmp/apps", deviceId);
            Thread.Sleep(3000);
            return true;
        }


        /// <summary>
        /// Install ROM
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        /// 
        public static bool InstallROM(string deviceId)
        {
            // Installs from the fixed path that CopyRequireFiles pushes to; the 5-second pause
            // after each install gives recovery time before the next command.
            runCMD("shell twrp install //sdcard/files_require/SydaRio_ROM.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        public static bool InstallROMFrom(string deviceId, string sourcePath = "/storage/files_require")
        {
            // sourcePath gets a leading slash, as in CopyRequireFilesTo, so the same argument
            // locates the file pushed there.
            runCMD($"shell twrp install /{sourcePath}/SydaRio_ROM.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        /// <summary>
        /// Install TWRP
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        /// 
        public static bool InstallTWRP(string deviceId)
        {
            // Installs the recovery image zip from the fixed CopyRequireFiles path, followed by
            // the same 5-second pause.
            runCMD("shell twrp install //sdcard/files_require/TWRP.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        public static bool InstallTWRPFrom(string deviceId, string sourcePath = "/storage/files_require")
        {
            runCMD($"shell twrp install /{sourcePath}/TWRP.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        /// <summary>
        /// Installs GApps
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool InstallGApps(string deviceId)
        {
            // The GApps counterpart of InstallROM, with the same fixed folder and 5-second pause.
            runCMD("shell twrp install //sdcard/files_require/SydaRio_Gapps_Pico.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        public static bool InstallGAppsFrom(string deviceId, string sourcePath = "/storage/files_require")
        {
            runCMD($"shell twrp install /{sourcePath}/SydaRio_Gapps_Pico.zip", deviceId);
            Thread.Sleep(5000);
            return true;
        }

        public static void InstallKernel(string deviceId)
        {
            string deiveLine;
            // The boot partition path is chosen by serial length: a 12-character ID, the length
            // GetConnectedDevices maps to TISSOT, gets the first block device, and any other
            // length gets the second.
            if (deviceId.Length == 12)
            {
                deiveLine = "/dev/block/platform/soc/7824900.sdhci/by-name/boot";
            }
            else
            {
                deiveLine = "/dev/block/platform/11120000.ufs/by-name/BOOT";
            }

            // dd copies /sdcard/kernel.img, which CopyKernelFile pushes, onto that boot partition
            // byte for byte; the quotes make the device shell, not cmd.exe, run the command.
            string command = $"shell \"dd if=/sdcard/kernel.img of={deiveLine} \" ";
            runCMD(command, deviceId);
            Thread.Sleep(1000);

        }
        /// <summary>
        /// APPSのをインストール
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <param name="apk_name"></param>
        /// <returns>コマンド実行結果</returns>  
        public static bool InstallApk(string deviceId, string apk_name)
        {
            // Installs from the folder that CopyApkFiles pushes; pm install -r replaces an app
            // that is already installed. No pause follows, and the result is always true.
            runCMD($"shell pm install -r //data/local/tmp/apps/{apk_name}", deviceId);
            return true;
        }

        public static bool InstallApkFromPath(string deviceId, string apkPath)
        {
            // Installs directly from a host path with adb install, so no earlier push is needed.
            runCMD($"install \"{apkPath}\"", deviceId);
            return true;
        }

        /// <summary>
        /// デバイスをリカバリーモードで再起動する
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <returns>コマンド実行結果</returns>  
        public static bool RebootRecovery(string deviceId, bool isWaiting = true)
        {
            // With isWaiting true, the method returns only after adb sees the device in recovery;
            // with false, it returns after the one-second pause while the reboot is still under
            // way.
            string commandLine = "reboot recovery";
            runCMD(commandLine, deviceId);
            Thread.Sleep(1000);
            if (isWaiting)
            {
                runCMD("wait-for-recovery", deviceId);
            }
            return true;
        }

        public static bool Fastboot(string deviceId)
        {
            // After the request and a fixed 10-second head start, IsFastboot is polled once a
            // second for up to 90 seconds measured from the end of that head start. The return
            // value comes from one more check, so a device that appears just after the deadline
            // still counts.
            runCMD("reboot bootloader", deviceId);
            Thread.Sleep(10000);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (!FastbootService.IsFastboot(deviceId) && sw.Elapsed.TotalSeconds < 90)
            {
                Thread.Sleep(1000);
            }
            return FastbootService.IsFastboot(deviceId);
        }
        
        /// <summary>
        /// Reboot phone
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool Reboot(string deviceId)
        {
            // Returns true as soon as adb has been run, without waiting for the device to come
            // back.
            runCMD("reboot", deviceId);
            return true;
        }
        public static void pullOrPushFile(FileTransferAction action, string sourcePath, string destinationPath, string deviceId)
        {
            // For example, PUSH gives "push", so the command becomes push "source" "destination"
            // for the chosen device.
            var actionName = Enum.GetName(typeof(FileTransferAction), action).ToLower();
            runCMD($"{actionName} \"{sourcePath}\" \"{destinationPath}\"", deviceId);
        }
        public static void shellStringReplace(string filePath, string oldStr, string newStr, string deviceId)
        {
            // oldStr and newStr go into the sed expression as written, with / as the delimiter
            // inside single quotes, so they are read as a sed pattern and replacement; every match
            // in filePath is replaced in place.
            runCMD($"shell \"sed -i 's/{oldStr}/{newStr}/g' {filePath}\"", deviceId);
        }
        public static void setPermission(string permission, string devicePath, string deviceId)
        {
            // permission is passed to chmod as given, for example "600".
            runCMD($"shell \"chmod {permission} {devicePath}\"", deviceId);
        }
        public static void setOwnerFile(string UID, string groupID, string path, string deviceId)
        {
            // chown -R changes the owner and group of path and of everything beneath it.
            runCMD($"shell \"chown -R {UID}:{groupID} {path}\"", deviceId);
        }
        public static void connectWifiSSID(string ssid, string password, string deviceId, Object lockThread)
        {
            // root and remount come first to get write access to /data/misc/wifi before the stored
            // config is removed.
            runCMD("root", deviceId);
            Thread.Sleep(500);
            runCMD("remount", deviceId);
            Thread.Sleep(500);
            string path = "//data/misc/wifi/WifiConfigStore.xml";
            // The trailing * also removes every file whose name starts with WifiConfigStore.xml.
            runCMD($"shell \"rm -rf {path}*\"", deviceId);
            // A random name in the host temp folder keeps concurrent calls from writing the same
            // file.
            string configFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // The lock is held while the template is read from the current directory, the temp
                // file is written and the file is pushed.
                lock (lockThread) {
                    string config = File.ReadAllText("WifiConfigStore.xml");
                    // Placeholders are replaced with XML-escaped values, so characters such as &
                    // or < in the SSID or password stay valid XML; null becomes an empty string.
                    config = config.Replace("SSID_NAME", SecurityElement.Escape(ssid ?? string.Empty))
                                   .Replace("SSID_PASSWORD", SecurityElement.Escape(password ?? string.Empty));
                    File.WriteAllText(configFile, config);
                    pullOrPushFile(FileTransferAction.PUSH, configFile, path, deviceId);
                }
            }
            finally
            {
                // The temp file holds the password in clear text and is deleted whether or not the
                // read or the push threw.
                File.Delete(configFile);
            }
            Thread.Sleep(500);
            // The pushed file is given mode 600 and then owner and group 1000.
            setPermission("600", path, deviceId);
            Thread.Sleep(500);
            setOwnerFile("1000", "1000", path, deviceId);
        }
        public static void makeDir(string dirPath, string deviceId)
        {
            // mkdir -p creates any missing parent folders and does not fail when the folder
            // already exists.
            runCMD($"shell \"mkdir -p {dirPath}\"", deviceId);
        }
        public static void makeFile(string fPath, string content, string deviceId)
        {
            // content sits inside single quotes, so it must not contain one; echo -n writes no
            // trailing newline, and > replaces any existing file.
            runCMD($"shell \"echo -n '{content}' > {fPath}\"", deviceId);
        }
        public static void appendFile(string fPath, string content, string deviceId)
        {
            // Unlike makeFile, this appends with >> and echo adds a newline, so each call adds one
            // line, and empty content adds a blank line.
            runCMD($"shell \"echo '{content}' >> {fPath}\"", deviceId);
        }
        public static void mount(string partition, string deviceId)
        {
            // mount is given only a path, so the device's fstab decides which partition goes
            // there.
            runCMD($"shell mount {partition}", deviceId);
        }
        public static void TWRPSettings(string deviceId, Object lockThread)
        {
            // Both partitions are mounted first because every write below targets /data or
            // /system.
            mount("/data", deviceId);
            mount("/system", deviceId);
            Thread.Sleep(1000);
            makeDir("//data/property", deviceId);
            Thread.Sleep(500);
            // Each file is named after a persistent property and holds its value exactly as
            // written here.
            makeFile("//data/property/persist.sys.usb.config", "mtp,adb", deviceId);
            Thread.Sleep(500);
            makeFile("//data/property/persist.service.adb.enable", "1", deviceId);
            Thread.Sleep(500);
            makeFile("//data/property/persist.sys.root_access", "2", deviceId);
            Thread.Sleep(1000);
            // The empty append adds a newline, so the block below starts on its own line even if
            // build.prop lacks a final newline.
            appendFile("//system/system/build.prop", "", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "# Enable ADB", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "persist.service.adb.enable=1", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "persist.service.debuggable=1", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "persist.sys.usb.config=mtp,adb", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "persist.sys.root_access=2", deviceId);
            Thread.Sleep(500);
            appendFile("//system/system/build.prop", "persist.service.adb.enable=1", deviceId);
            Thread.Sleep(500);
            lock (lockThread) {
                // The host's adb public key becomes the device's adb_keys file and replaces its
                // contents; the lock keeps this push from running alongside other pushes that use
                // the same lock object.
                string keyPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}/.android/adbkey.pub";
                pullOrPushFile(FileTransferAction.PUSH, keyPath, "//data/misc/adb/adb_keys", deviceId);
            }
        }

        public static void DeleteKeyPub(string deviceId)
        {
            // Removes the key file that TWRPSettings pushes.
            runCMD("shell rm -rf //data/misc/adb/adb_keys", deviceId);
        }

        public static void StartUpSettings(string deviceId)
        {
            runCMD("root", deviceId);
            Thread.Sleep(500);
            runCMD("remount", deviceId);
            Thread.Sleep(500);
            // checkTurnedOffScreenLock reads this same locksettings value back.
            runCMD("shell locksettings set-disabled true", deviceId);
        }

        public static void restartZygoteService(string deviceId)
        {
            runCMD("root", deviceId);
            // root comes first so that setprop is allowed to restart the zygote service.
            runCMD("shell setprop ctl.restart zygote", deviceId);
        }

        public static void setBrightness(decimal value, string deviceId)
        {
            // value is scaled by 2.55 and rounded, so 100 maps to 255 and 40 maps to 102.
            int brightness = Convert.ToInt32(((float)value) * 2.55);
            runCMD($"shell \"echo {brightness} > /sys/class/leds/lcd-backlight/brightness\"", deviceId);
        }
        
        public static void webviewSigner(string publicKey, string privateKey, string webviewPath)
        {
            // Signs the APK on the host with apksigner using the given key and certificate; no
            // device is involved, so the command goes straight to CmdProcess.
            CmdProcess.ExecuteCommand($"/C apksigner sign --key \"{privateKey}\" --cert \"{publicKey}\" \"{webviewPath}\"");
        }

        public static void installWebview(string deviceId, string webviewPath, string package = "com.android.webview")
        {
            runCMD("root", deviceId);
            runCMD("remount", deviceId);
            Thread.Sleep(500);
            // The existing webview folder is emptied before the install; -r replaces an installed
            // package and -d allows a lower version code.
            runCMD("shell rm -rf /system/product/app/webview/*", deviceId);
            Thread.Sleep(500);
            runCMD($"install -r -d \"{webviewPath}\"", deviceId);
            Thread.Sleep(500);
            string sdkVersion = string.Empty;
            do
            {
                // Polls until getprop returns some text, because int.Parse below throws on empty
                // or non-numeric text.
                sdkVersion = runCMD($"shell getprop ro.build.version.sdk", deviceId).Trim();
            } while (sdkVersion == string.Empty);

            // Above SDK 28 the move pattern looks one folder deeper under /data/app; at 28 or
            // below it matches the package folder directly. Either way, the folder goes into
            // /system/product/app/webview/.
            if (int.Parse(sdkVersion) > 28)
            {
                runCMD($"shell \"mv /data/app/*/{package}*/ /system/product/app/webview/\"", deviceId);
            }
            else
            {
                runCMD($"shell \"mv /data/app/{package}*/ /system/product/app/webview/\"", deviceId);
            }
            Thread.Sleep(500);
            runCMD($"uninstall {package}", deviceId);
        }

        public static void turnOffSuggestKeyboardContact(string deviceId, Object lockThread)
        {
            // pm clear resets the keyboard app's data first, then the prepared preference file is
            // pushed into its shared_prefs folder.
            runCMD("shell pm clear com.android.inputmethod.latin", deviceId);
            lock (lockThread) {
                pullOrPushFile(FileTransferAction.PUSH, "./resources/important_notice_pref.xml", "/data/user_de/0/com.android.inputmethod.latin/shared_prefs/important_notice_pref.xml", deviceId);
            }
        }

        public static bool checkTurnedOffScreenLock(string deviceId)
        {
            var value = runCMD("shell locksettings get-disabled", deviceId);
            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace; any
            // other output, such as an error message, throws FormatException.
            return bool.Parse(value);
        }

        public static string getPackageVersionName(string package, string deviceId)
        {
            var output = runCMD($"shell \"dumpsys package {package} | grep versionName\"", deviceId);
            // Keeps everything after the first '=', so "versionName=1.2.3" gives "1.2.3"; with no
            // '=', IndexOf returns -1 and the whole output is kept.
            var versionName = output?.Substring(output.IndexOf("=") + 1) ?? "";
            return versionName.Trim();
        }

        public static string getROMVersion(string deviceId)
        {
            // Both properties are always read; the first is returned when non-empty, and otherwise
            // the second, which may also be empty.
            var dateTimeMix = runCMD("shell getprop ro.lineage.DateTime", deviceId)?.Trim() ?? "";
            var dateTimeAndroid = runCMD("shell getprop ro.android.DateTime", deviceId)?.Trim() ?? "";
            if (dateTimeMix != "")
            {
                return dateTimeMix;
            }

            return dateTimeAndroid;
        }

        public static string getDisplayVersion(string deviceId)
        {
            var displayMix = runCMD("shell getprop ro.lineage.display.version", deviceId).Trim() ?? "";

            return displayMix;
        }

        public static string getWebviewPackage(string deviceId)
        {
            var output = runCMD("shell \"pm list package | grep webview\"", deviceId);
            // Takes the text after the first ':', so "package:com.android.webview" gives
            // "com.android.webview"; if grep matches several packages, the later lines stay in the
            // result.
            var webviewPackage = output?.Substring(output.IndexOf(":") + 1)?.Trim() ?? "";

            return webviewPackage;
        }

        public static string getKernelVersion(string deviceId)
        {
            // Returns adb's raw output untrimmed, including any trailing newline.
            var kernel = runCMD("shell uname -r", deviceId);
            return kernel;
        }

        public static void RebootBootloader(string deviceId)
        {
            runCMD("reboot bootloader", deviceId);
        }

        public static void RebootDownload(string deviceId)
        {
            runCMD("reboot download", deviceId);
        }
        public static bool IsUnauthorizeMode(string deviceId)
        {
            // Runs a fresh full device listing on each call and matches on both serial and status.
            var devices = GetConnectedDevices();
            if (devices.Any(t => t.DeviceId == deviceId && t.Status == "unauthorized"))
            {
                return true;
            }

            return false;
        }

        public static bool IsSideLoadMode(string deviceId)
        {
            var devices = GetConnectedDevices();
            if (devices.Any(t => t.DeviceId == deviceId && t.Status == "sideload"))
            {
                return true;
            }

            return false;
        }

        public static void SideloadImage(string deviceId, string imagePath)
        {
            // adb sideload needs the device to be in sideload mode, which IsSideLoadMode checks
            // for.
            runCMD($"sideload \"{imagePath}\"", deviceId);
        }
    }
}
