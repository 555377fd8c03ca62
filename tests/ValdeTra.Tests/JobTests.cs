/*
 * Drives FrmMain end to end through the harness. Each test builds a PHONES folder of phones and
 * opens a Window on the shared UI thread. It then presses Load, selects rows, clicks a job button
 * and polls the row's progress cell. Finally it checks what the phone folder, the program's log
 * files and the grid show. The program tells a phone's family from its serial length alone. Tests
 * that write config, keys, apps, resources or firmware beside the program undo that in finally,
 * because every run shares one working folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValdeTra.Tests
{
    /// <summary>One short test for each job in shared/jobs.md, run from the window as its users run it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Serial lengths passed to Phones.Add. The program picks the family from the length alone:
        /// 16 characters lists as STARLTE, 12 as the second family and 10 as SARGO.
        /// </summary>
        private const int Samsung = 16, Xiaomi = 12, Pixel = 10;

        [Fact]
        public void StartOpensTheWindowWithItsListsAndTheWifiSettings()
        {
            // The window reads ssid and password from the assembly's .config file when it opens.
            // The file is therefore edited before new Window() and restored in finally, even if an
            // assertion fails.
            var config = typeof(FrmMain).Assembly.Location + ".config";
            var original = File.ReadAllText(config);
            // The config is XML, so the password is written as p&amp;ss and the text box must show
            // the unescaped p&ss. Each Replace matches only the empty value in the shipped file.
            File.WriteAllText(config, original.Replace("key=\"ssid\" value=\"\"", "key=\"ssid\" value=\"Office Net\"")
                                              .Replace("key=\"password\" value=\"\"", "key=\"password\" value=\"p&amp;ss\""));
            try
            {
                var window = new Window();

                // The device grid has its ten columns before any Load has run.
                Assert.Equal(10, UiThread.Run(() => window.Get<DataGridView>("dgvDevices").Columns.Count));
                Assert.Equal("Xiaomi A1", UiThread.Run(() => window.Get<ComboBox>("comboBoxDeviceCode").Text));
                Assert.Equal("Office Net", UiThread.Run(() => window.Get<TextBox>("textBoxSSID").Text));
                Assert.Equal("p&ss", UiThread.Run(() => window.Get<TextBox>("textBoxSSIDPassword").Text));
            }
            finally
            {
                File.WriteAllText(config, original);
            }
        }

        /// <summary>
        /// After Load the android version combo stays disabled. It becomes enabled, together with
        /// the recovery and install buttons, only once a model code is chosen and Select All is
        /// pressed.
        /// </summary>
        [Fact]
        public void ModelSetsTheCodeThatSelectAllFollows()
        {
            using (var phones = new Phones())
            {
                phones.Add(Samsung, "device");
                var window = new Window();
                window.Load();
                Assert.False(window.Enabled("comboBoxAndroidVersion"));

                // The code is chosen by SelectedValue, a DeviceCode, not by the display text.
                UiThread.Run(() => window.Get<ComboBox>("comboBoxDeviceCode").SelectedValue = DeviceCode.STARLTE);
                window.Click("buttonSelectAll");

                Assert.True(window.Enabled("comboBoxAndroidVersion"));
                Assert.True(window.Enabled("btnRecoveryAll"));
                Assert.True(window.Enabled("btnInstall"));
            }
        }

        [Fact]
        public void LoadListsAdbAndFastbootPhonesWithWhatTheyRun()
        {
            using (var phones = new Phones())
            {
                // The adb phone carries a ROM date prop, a kernel release prop and a webview APK
                // at the system path, so its package and version can be read. The second phone
                // sits in bootloader mode.
                var android = phones.Add(Xiaomi, "device", "ro.lineage.DateTime=20240105", "uname.r=4.9.337-perf");
                Files.Apk(phones.Fs(android, "system/product/app/webview/webview.apk"), "com.google.android.webview", "119.0.6045");
                var fastboot = phones.Add(Xiaomi, "bootloader");
                var window = new Window();

                window.Load();

                // For a fastboot phone, Load itself fills the manufacturer, status and ready
                // progress; no info query is needed.
                Assert.Equal("Xiaomi", window.Cell(fastboot, "cl_Manufacturer"));
                Assert.Equal("fastboot", window.Cell(fastboot, "cl_Status"));
                Assert.Equal("ready!!!", window.Cell(fastboot, "cl_Progress"));
                Assert.Equal("Xiaomi", window.Cell(android, "cl_Manufacturer"));
                Assert.Equal("device", window.Cell(android, "cl_Status"));
                // The version, kernel and ROM cells of the adb phone fill after Load returns, so
                // they are polled for up to 20 s before being compared.
                UiThread.WaitFor(() => window.Cell(android, "cl_Version") != null && window.Cell(android, "cl_KernelVersion") != null
                                       && window.Cell(android, "cl_RomVersion") != null, 20, () => "info cells empty");
                Assert.Equal("20240105", window.Cell(android, "cl_RomVersion"));
                Assert.Equal("com.google.android.webview", window.Cell(android, "cl_Package"));
                Assert.Equal("119.0.6045", window.Cell(android, "cl_Version"));
                // Trim lets the kernel cell carry whitespace around the release text.
                Assert.Equal("4.9.337-perf", window.Cell(android, "cl_KernelVersion").Trim());

                // With both phone folders gone, a second Load must drop the rows. Cell returns
                // null when no row has the serial.
                Directory.Delete(Path.Combine(phones.Dir, android), true);
                Directory.Delete(Path.Combine(phones.Dir, fastboot), true);
                window.Load();
                Assert.Null(window.Cell(android, "cl_Id"));
            }
        }

        [Fact]
        public void RowClickTogglesSelectionAndTheActions()
        {
            using (var phones = new Phones())
            {
                var fastboot = phones.Add(Xiaomi, "bootloader");
                var window = new Window();
                window.Load();

                // Each ClickRow sends one left mouse-down to the row. The first sets cl_Checked to
                // True and enables Install; the second clears both.
                window.ClickRow(fastboot);
                Assert.Equal("True", window.Cell(fastboot, "cl_Checked"));
                Assert.True(window.Enabled("btnInstall"));

                window.ClickRow(fastboot);
                Assert.Equal("False", window.Cell(fastboot, "cl_Checked"));
                Assert.False(window.Enabled("btnInstall"));
            }
        }

        [Fact]
        public void FastbootRebootsTheSelectedXiaomiToTheBootloader()
        {
            using (var phones = new Phones())
            {
                // The phone starts in adb mode. The job must move its mode file to bootloader and
                // the row's progress to fastboot within 60 s.
                var xiaomi = phones.Add(Xiaomi, "device");
                var window = new Window();
                window.Load();
                window.ClickRow(xiaomi);

                window.Click("btnFastbootAll");

                window.WaitProgress(xiaomi, "fastboot", 60);
                Assert.Equal("bootloader", phones.Mode(xiaomi));
            }
        }

        [Fact]
        public void RecoveryRebootsTheSelectedPhoneToRecovery()
        {
            using (var phones = new Phones())
            {
                // The phone starts in adb mode and must end with its mode file and progress both
                // reading recovery.
                var samsung = phones.Add(Samsung, "device");
                var window = new Window();
                window.Load();
                window.ClickRow(samsung);

                window.Click("btnRecoveryAll");

                window.WaitProgress(samsung, "recovery", 30);
                Assert.Equal("recovery", phones.Mode(samsung));
            }
        }

        [Fact]
        public void OneOfRomGappsAndKernelStaysCheckedAndUncheckingClearsItsPath()
        {
            // No phones are needed, since only the check boxes and the window's private path
            // fields are touched.
            var window = new Window();
            window.Set("gappsPath", "/tmp/gapps.zip");

            // Unchecking Gapps clears gappsPath to an empty string and disables its pick button.
            window.Check("checkBoxInstallGapps", false);
            Assert.Equal("", window.Field("gappsPath"));
            Assert.False(window.Enabled("buttonPickGapps"));

            // With Gapps already off, unchecking ROM would leave none of the three checked, so the
            // window turns Gapps back on.
            window.Check("checkBoxInstallROM", false);
            Assert.True(UiThread.Run(() => window.Get<CheckBox>("checkBoxInstallGapps").Checked));

            // At this point ROM is off and Gapps is on. Checking Kernel lets Gapps be unchecked,
            // which leaves Kernel as the only one, so unchecking Kernel is refused and it stays
            // checked.
            window.Check("checkBoxInstallKernel", true);
            window.Check("checkBoxInstallGapps", false);
            window.Check("checkBoxInstallKernel", false);
            Assert.True(UiThread.Run(() => window.Get<CheckBox>("checkBoxInstallKernel").Checked));
        }

        [Fact]
        public void InstallPutsTheRomOnAXiaomiInFastbootAndComesBack()
        {
            using (var phones = new Phones())
            {
                var xiaomi = phones.Add(Xiaomi, "bootloader");
                var window = new Window();
                // Gapps, Remember this PC and Make settings are turned off so only ROM and Kernel
                // run. The later asserts rely on this: no locksettings command is logged and no
                // Wi-Fi config is written.
                window.Check("checkBoxInstallGapps", false);
                window.Check("checkBoxRememberPC", false);
                window.Check("checkBoxMakeSettings", false);
                // The ROM zip holds a build.prop whose lineage date must end up in the phone's
                // props after the install.
                window.Set("romPath", Files.Zip(Files.Temp("rom.zip"), "system/system/build.prop", "ro.lineage.DateTime=20241212\n"));
                window.Set("twrpPath", Files.Temp("twrp.img", "TWRP"));
                window.Check("checkBoxInstallKernel", true);
                // The kernel image carries its release text between NUL bytes, and after the job
                // the row must show 4.9.999-test.
                window.Set("kernelPath", Files.Temp("kernel.img", "\0\0Linux version 4.9.999-test (gcc) #1 SMP\0"));
                window.Load();
                window.ClickRow(xiaomi);

                window.Click("btnInstall");

                // Waits up to 180 s for Load and Install to be enabled again, which marks the end
                // of the job. On timeout the progress cell is reported.
                UiThread.WaitFor(() => window.Enabled("btnLoad") && window.Enabled("btnInstall"), 180, () => window.Cell(xiaomi, "cl_Progress"));
                // The pattern allows any run of spaces between the comma and "and" in the finished
                // text.
                Assert.Matches("^Install ROM, +and Kernel finished$", window.Cell(xiaomi, "cl_Progress"));
                Assert.Equal("4.9.999-test", window.Cell(xiaomi, "cl_KernelVersion").Trim());
                // The fastboot phone is booted into the picked TWRP with fastboot boot, and the
                // ROM is then installed over adb from the exact sdcard path below. The phone must
                // end in device mode.
                Assert.Contains("fastboot boot", phones.Log(xiaomi));
                Assert.Contains("adb shell twrp install //sdcard/files_require/SydaRio_ROM.zip", phones.Log(xiaomi));
                Assert.Contains("ro.lineage.DateTime=20241212", phones.Read(xiaomi, "props"));
                Assert.Equal("device", phones.Mode(xiaomi));
                Assert.DoesNotContain("locksettings", phones.Log(xiaomi));
                Assert.False(File.Exists(phones.Fs(xiaomi, "data/misc/wifi/WifiConfigStore.xml")));
            }
        }

        [Fact]
        public void MakeSettingsAndRememberThisPcFollowASamsungInstall()
        {
            // Remember this PC copies the user's adb public key to the phone. A key file is made
            // only if none exists, and in that case only it is deleted in finally.
            var key = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".android", "adbkey.pub");
            var madeKey = !File.Exists(key);
            if (madeKey)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(key));
                // The content does not matter, because the test only compares the phone's adb_keys
                // with this file.
                File.WriteAllText(key, "QAAAA this-pc@test\n");
            }
            try
            {
                using (var phones = new Phones())
                {
                    var samsung = phones.Add(Samsung, "device");
                    var window = new Window();
                    window.Set("romPath", Files.Zip(Files.Temp("rom.zip"), "system/system/build.prop", "ro.lineage.DateTime=20241212\n"));
                    window.Set("gappsPath", Files.Zip(Files.Temp("gapps.zip"), "system/system/etc/permissions/gapps.xml", "<permissions/>"));
                    // The SSID and password are typed into the boxes. WifiConfigStore.xml must
                    // then hold them quoted and XML-escaped, with quotes as &quot; and & as &amp;.
                    UiThread.Run(() => window.Get<TextBox>("textBoxSSID").Text = "Office Net");
                    UiThread.Run(() => window.Get<TextBox>("textBoxSSIDPassword").Text = "p&ss");
                    window.Load();
                    window.ClickRow(samsung);

                    window.Click("btnInstall");

                    // Make settings runs last, so its finished text marks the end of every step
                    // checked below; up to 300 s are allowed.
                    window.WaitProgress(samsung, "Make settings finished!", 300);
                    var log = phones.Log(samsung);
                    Assert.Contains("adb shell twrp install //sdcard/files_require/SydaRio_Gapps_Pico.zip", log);
                    Assert.True(File.Exists(phones.Fs(samsung, "system/system/etc/permissions/gapps.xml")));
                    Assert.Contains("locksettings set-disabled true", log);
                    var wifi = File.ReadAllText(phones.Fs(samsung, "data/misc/wifi/WifiConfigStore.xml"));
                    Assert.Contains("&quot;Office Net&quot;", wifi);
                    Assert.Contains("&quot;p&amp;ss&quot;", wifi);
                    // Settings written on the phone: USB config mtp,adb, adb enabled in
                    // build.prop, the lock screen disabled and a keyboard notice prefs file.
                    Assert.Equal("mtp,adb", File.ReadAllText(phones.Fs(samsung, "data/property/persist.sys.usb.config")));
                    Assert.Contains("persist.service.adb.enable=1", File.ReadAllText(phones.Fs(samsung, "system/system/build.prop")));
                    Assert.Equal(File.ReadAllText(key), File.ReadAllText(phones.Fs(samsung, "data/misc/adb/adb_keys")));
                    Assert.True(File.Exists(phones.Fs(samsung, "data/user_de/0/com.android.inputmethod.latin/shared_prefs/important_notice_pref.xml")));
                    // Waits for Load to come back so the job has ended before Dispose deletes the
                    // phone folder.
                    window.WaitEnabled("btnLoad", 30);
                }
            }
            finally
            {
                if (madeKey)
                {
                    File.Delete(key);
                }
            }
        }

        [Fact]
        public void InstallKernelWritesTheBootPartitionAndShowsTheVersion()
        {
            using (var phones = new Phones())
            {
                var xiaomi = phones.Add(Xiaomi, "device");
                var window = new Window();
                window.Set("kernelPath", Files.Temp("my kernel.img", "\0\0Linux version 4.9.999-test (gcc) #1 SMP\0"));
                window.Load();
                window.ClickRow(xiaomi);

                // A kernel install on its own writes the image to the boot partition's by-name
                // path and must show the new release in the row.
                window.Click("buttonInstallKernel");

                window.WaitProgress(xiaomi, "Kernel completed!", 60);
                Assert.Equal("4.9.999-test", window.Cell(xiaomi, "cl_KernelVersion").Trim());
                Assert.True(File.Exists(phones.Fs(xiaomi, "dev/block/platform/soc/7824900.sdhci/by-name/boot")));
                window.WaitEnabled("btnLoad", 30);
            }
        }

        [Fact]
        public void InstallApkInstallsEachAppBesideTheProgram()
        {
            // APKs go into an apps folder beside the program, and the program folder becomes the
            // working folder. Both are undone in finally.
            var program = Application.StartupPath;
            var apps = Path.Combine(program, "apps");
            var cwd = Environment.CurrentDirectory;
            Files.Apk(Path.Combine(apps, "one.apk"), "com.example.one", "1.0");
            Files.Apk(Path.Combine(apps, "two.apk"), "com.example.two", "2.0");
            Environment.CurrentDirectory = program;
            try
            {
                using (var phones = new Phones())
                {
                    var samsung = phones.Add(Samsung, "device", "ro.build.version.sdk=30");
                    var window = new Window();
                    window.Load();
                    window.ClickRow(samsung);

                    window.Click("btnInstallAPK");

                    window.WaitProgress(samsung, "Install apk files finished!", 60);
                    // Each APK is pushed to /data/local/tmp/apps and then installed with pm
                    // install -r.
                    Assert.Contains("adb shell pm install -r //data/local/tmp/apps/two.apk", phones.Log(samsung));
                    var installed = Directory.GetFiles(phones.Fs(samsung, "data/app"), "base.apk", SearchOption.AllDirectories);
                    // Installed folders are named by package plus a dash suffix, so splitting at
                    // the first '-' gives the package. For example, com.example.one-x yields
                    // com.example.one.
                    Assert.Equal(new[] { "com.example.one", "com.example.two" },
                                 installed.Select(p => Path.GetFileName(Path.GetDirectoryName(p)).Split('-')[0]).OrderBy(p => p));
                    window.WaitEnabled("btnLoad", 30);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(apps, true);
            }
        }

        [Fact]
        public void InstallWebviewMakesItASystemAppAndShowsItsVersion()
        {
            // A resources folder beside the program is made if it is absent, and deleted only when
            // this test made it.
            var resources = Path.Combine(Application.StartupPath, "resources");
            var madeResources = !Directory.Exists(resources);
            Directory.CreateDirectory(resources);
            try
            {
                using (var phones = new Phones())
                {
                    var samsung = phones.Add(Samsung, "device", "ro.build.version.sdk=30");
                    // The phone already has webview 100.0 at the system path, and the picked
                    // 120.0.1 must replace it there.
                    Files.Apk(phones.Fs(samsung, "system/product/app/webview/webview.apk"), "com.google.android.webview", "100.0");
                    var window = new Window();
                    window.Set("webviewPath", Files.Apk(Files.Temp("webview.apk"), "com.google.android.webview", "120.0.1"));
                    window.Load();
                    window.ClickRow(samsung);

                    window.Click("buttonManualInstallWebview");

                    // Completion shows as the version cell turning 120.0.1; on timeout the
                    // progress cell is reported.
                    UiThread.WaitFor(() => window.Cell(samsung, "cl_Version") == "120.0.1", 60, () => window.Cell(samsung, "cl_Progress"));
                    Assert.Equal("com.google.android.webview", window.Cell(samsung, "cl_Package"));
                    // Afterwards the system webview folder must hold exactly one base.apk, the old
                    // webview.apk must be gone, and nothing may be installed under data/app.
                    Assert.Single(Directory.GetFiles(phones.Fs(samsung, "system/product/app/webview"), "base.apk", SearchOption.AllDirectories));
                    Assert.False(File.Exists(phones.Fs(samsung, "system/product/app/webview/webview.apk")));
                    Assert.Empty(Directory.GetFiles(phones.Fs(samsung, "data/app"), "*.apk", SearchOption.AllDirectories));
                    window.WaitEnabled("btnLoad", 30);
                }
            }
            finally
            {
                if (madeResources)
                {
                    Directory.Delete(resources, true);
                }
            }
        }

        [Fact]
        public void StockRomFlashesAPixelInOrderAndLogsIt()
        {
            // Stock firmware is read from Resources/stock_firmware/<model> under the working
            // folder, with sargo for the 10-character family. The folder holds bootloader and
            // radio images plus an image zip containing boot and system. The whole Resources
            // folder is deleted in finally.
            var sargo = Path.Combine(Environment.CurrentDirectory, "Resources", "stock_firmware", "sargo");
            Directory.CreateDirectory(sargo);
            File.WriteAllText(Path.Combine(sargo, "bootloader-sargo-b4s4-0.4-8048689.img"), "bootloader");
            File.WriteAllText(Path.Combine(sargo, "radio-sargo-g670-00145-220106-b-8048689.img"), "radio");
            Files.Zip(Path.Combine(sargo, "image-sargo-sp2a.220505.008.zip"), "boot.img", "boot", "system.img", "system");
            try
            {
                using (var phones = new Phones())
                {
                    var pixel = phones.Add(Pixel, "bootloader");
                    var window = new Window();
                    window.Load();
                    window.ClickRow(pixel);

                    window.Click("btnFlashStockROM");

                    // Waits up to 120 s for the job's final progress text.
                    window.WaitProgress(pixel, "All progress are done! please checking log file for details!", 120);
                    var partitions = Path.Combine(phones.Dir, pixel, "partitions");
                    Assert.Equal("radio", File.ReadAllText(Path.Combine(partitions, "radio")));
                    Assert.Equal("system", File.ReadAllText(Path.Combine(partitions, "system")));
                    var log = phones.Log(pixel);
                    // The phone's log must show the bootloader flashed first, then the radio, then
                    // the -w update with the image zip.
                    Assert.True(log.IndexOf("flash bootloader") < log.IndexOf("flash radio") && log.IndexOf("flash radio") < log.IndexOf("-w update"), log);
                    Assert.Equal("device", phones.Mode(pixel));
                    // The job keeps its own log under Logs/stock_firmware, named from the serial
                    // and model, as logs_<serial>_sargo_stock_firmware.txt.
                    var flashLog = File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "Logs", "stock_firmware", $"logs_{pixel}_sargo_stock_firmware.txt"));
                    Assert.Contains("Writing 'system'", flashLog);
                    Assert.Contains("Device opened! Flash successfully", flashLog);
                }
            }
            finally
            {
                Directory.Delete(Path.Combine(Environment.CurrentDirectory, "Resources"), true);
            }
        }

        [Fact]
        public void TwrpBootsThePickedImageOnAFastbootPhone()
        {
            using (var phones = new Phones())
            {
                var xiaomi = phones.Add(Xiaomi, "bootloader");
                var window = new Window();
                // The picked TWRP image is booted on the fastboot phone, which must then report
                // recovery mode.
                window.Set("twrpPath", Files.Temp("twrp.img", "TWRP"));
                window.Load();
                window.ClickRow(xiaomi);

                window.Click("btnOpenTwrp");

                window.WaitProgress(xiaomi, "Boot TWRP success!", 60);
                Assert.Equal("recovery", phones.Mode(xiaomi));
            }
        }

        [Fact]
        public void StockFirmwareDialogRunsTheModelsFlashScript()
        {
            // The dialog runs the model folder's flash-all.bat. Here that file is a shell script
            // made executable with chmod, so the test needs chmod and sh on the system.
            var sargo = Path.Combine(Environment.CurrentDirectory, "Resources", "stock_firmware", "sargo");
            Directory.CreateDirectory(sargo);
            var script = Path.Combine(sargo, "flash-all.bat");
            File.WriteAllText(script, "#!/bin/sh\necho flashed > flashed.txt\n");
            System.Diagnostics.Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            try
            {
                UiThread.Run(() =>
                {
                    // The dialog is driven synchronously: it is shown, Pixel is chosen and the
                    // flash is accepted. flashed.txt is read right after the click returns, so the
                    // script must have finished by then.
                    var dialog = new FrmFlashStockFirmware("89PX0ABCD1", DeviceCode.SARGO);
                    dialog.Show();
                    ((ComboBox)dialog.Controls.Find("cbbDeviceType", true).Single()).SelectedItem = "Pixel";
                    ((Button)dialog.Controls.Find("btnAcceptFlash", true).Single()).PerformClick();
                });

                // The script writes flashed.txt by a relative path, so it lands in the sargo
                // folder only when the script runs with that folder as its working directory.
                Assert.Equal("flashed", File.ReadAllText(Path.Combine(sargo, "flashed.txt")).Trim());
            }
            finally
            {
                Directory.Delete(Path.Combine(Environment.CurrentDirectory, "Resources"), true);
            }
        }

        [Fact]
        public void LoggerWritesToTheLogFileThreeFoldersUp()
        {
            // The GUID makes the line unique among lines left in the same file by earlier runs.
            var line = "log line " + Guid.NewGuid();

            LoggerHelper.Logger.Information(line);

            // The path is three levels above the working folder. From /a/b/c/d, GetParent gives
            // /a/b/c and the two Parent steps give /a/b and then /a, so the file is
            // /a/Logs/auto-rom.txt.
            var file = Path.Combine(Directory.GetParent(Environment.CurrentDirectory).Parent.Parent.FullName, "Logs", "auto-rom.txt");
            // ReadWrite sharing lets this read open the file while the logger may still hold it
            // open for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains(line, reader.ReadToEnd());
            }
        }
    }
}
