/*
 * Checks the rules the jobs rest on: the family picked by serial length in the installer factory
 * and in the adb and fastboot listings, and the ROM date preference. It also covers a Gapps-only
 * install and the failure paths of stock ROM, TWRP and the flash dialog. These tests use the same
 * harness and one-test-at-a-time run as the job tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValdeTra.Handlers;
using ValdeTra.Handlers.Installers;
using Xunit;

namespace ValdeTra.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void InstallerFactoryPicksTheFamilyBySerialLength()
        {
            // 16 characters gives the Starlte installer, 12 gives Tissot and 10 gives Sargo. An
            // empty serial matches no family and yields null.
            Assert.IsType<StarlteROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("ce0917193a2a1b0c"));
            Assert.IsType<TissotROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("a1b2c3d4e5f6"));
            Assert.IsType<SargoROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("89PX0ABCD1"));
            Assert.Null(ROMInstallerFactory.GetRomInstallerByDeviceId(""));
        }

        [Fact]
        public void AdbAndFastbootListingsTellTheFamilyBySerialLength()
        {
            using (var phones = new Phones())
            {
                // Both listings are checked with three fresh phones each. Each pass deletes its
                // phones, so the fastboot pass does not see the adb ones.
                foreach (var mode in new[] { "device", "bootloader" })
                {
                    var samsung = phones.Add(16, mode);
                    var xiaomi = phones.Add(12, mode);
                    var pixel = phones.Add(10, mode);
                    // adb lists only phones in device mode, and fastboot lists only those in
                    // bootloader mode.
                    var listed = mode == "device" ? ADBService.GetConnectedDevices() : FastbootService.GetFastbootDevices();

                    Assert.Equal(new[] { samsung, xiaomi, pixel }.OrderBy(s => s), listed.Select(d => d.DeviceId).OrderBy(s => s));
                    Assert.Equal(DeviceCode.STARLTE, listed.Single(d => d.DeviceId == samsung).DeviceCode);
                    Assert.Equal("Xiaomi", listed.Single(d => d.DeviceId == xiaomi).ManufacturerType);
                    Assert.Equal(DeviceCode.SARGO, listed.Single(d => d.DeviceId == pixel).DeviceCode);
                    Directory.Delete(Path.Combine(phones.Dir, samsung), true);
                    Directory.Delete(Path.Combine(phones.Dir, xiaomi), true);
                    Directory.Delete(Path.Combine(phones.Dir, pixel), true);
                }
            }
        }

        [Fact]
        public void RomVersionPrefersTheLineageDateOverTheAndroidOne()
        {
            using (var phones = new Phones())
            {
                // When both dates are present the lineage date wins; when only the android date is
                // present, that one is returned.
                var both = phones.Add(12, "device", "ro.lineage.DateTime=20240105", "ro.android.DateTime=20230101");
                var android = phones.Add(12, "device", "ro.android.DateTime=20230101");

                Assert.Equal("20240105", ADBService.getROMVersion(both));
                Assert.Equal("20230101", ADBService.getROMVersion(android));
            }
        }

        [Fact]
        public void StockRomWithAMissingFileStopsBeforeAnyFastbootCommandAndNamesIt()
        {
            // The tissot images folder is empty. The job must stop before any fastboot command,
            // name userdata.img in the progress and leave the phone's log empty.
            Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "Resources", "stock_firmware", "tissot", "images"));
            try
            {
                using (var phones = new Phones())
                {
                    var xiaomi = phones.Add(12, "bootloader");
                    var window = new Window();
                    window.Load();
                    window.ClickRow(xiaomi);

                    window.Click("btnFlashStockROM");

                    window.WaitProgress(xiaomi, "Not found userdata.img flash file", 30);
                    Assert.Equal("", phones.Log(xiaomi));
                }
            }
            finally
            {
                Directory.Delete(Path.Combine(Environment.CurrentDirectory, "Resources"), true);
            }
        }

        [Fact]
        public void InstallGappsAloneOnASamsungCopiesItFirst()
        {
            using (var phones = new Phones())
            {
                var samsung = phones.Add(16, "device");
                var window = new Window();
                // ROM is unchecked and Gapps stays on with the other steps off, so on a
                // 16-character phone Gapps is copied and installed alone. The progress text
                // carries the empty ROM part as it is.
                window.Check("checkBoxInstallROM", false);
                window.Check("checkBoxRememberPC", false);
                window.Check("checkBoxMakeSettings", false);
                window.Set("gappsPath", Files.Zip(Files.Temp("gapps.zip"), "system/system/etc/permissions/gapps.xml", "<permissions/>"));
                window.Load();
                window.ClickRow(samsung);

                window.Click("btnInstall");

                window.WaitProgress(samsung, "Install , GApps  finished", 120);
                Assert.True(File.Exists(phones.Fs(samsung, "system/system/etc/permissions/gapps.xml")));
            }
        }

        [Fact]
        public void StockFirmwareDialogSaysWhenTheScriptCannotStart()
        {
            var sargo = Path.Combine(Environment.CurrentDirectory, "Resources", "stock_firmware", "sargo");
            Directory.CreateDirectory(sargo);
            // flash-all.bat is written but never made executable, so the dialog cannot start it.
            File.WriteAllText(Path.Combine(sargo, "flash-all.bat"), "#!/bin/sh\n");
            try
            {
                var dialog = UiThread.Run(() =>
                {
                    var form = new FrmFlashStockFirmware("89PX0ABCD1", DeviceCode.SARGO);
                    form.Show();
                    ((ComboBox)form.Controls.Find("cbbDeviceType", true).Single()).SelectedItem = "Pixel";
                    return form;
                });

                // Post is used instead of Run because the click opens a modal message box, and Run
                // would wait for that box to close.
                UiThread.Post(() => ((Button)dialog.Controls.Find("btnAcceptFlash", true).Single()).PerformClick());

                Form shown = null;
                // Polls for up to 20 s until the last open form is no longer the dialog. That form
                // must be a MessageBoxForm, and it is then closed to free the UI thread.
                UiThread.WaitFor(() => (shown = UiThread.Run(() => Application.OpenForms.Cast<Form>().LastOrDefault())) != dialog, 20, () => "no window");
                Assert.Equal("MessageBoxForm", shown.GetType().Name);
                UiThread.Run(() => shown.Close());
            }
            finally
            {
                Directory.Delete(Path.Combine(Environment.CurrentDirectory, "Resources"), true);
            }
        }

        [Fact]
        public void TwrpWithNoImageFails()
        {
            using (var phones = new Phones())
            {
                // No twrpPath is set, so booting TWRP fails and the phone stays in bootloader
                // mode.
                var xiaomi = phones.Add(12, "bootloader");
                var window = new Window();
                window.Load();
                window.ClickRow(xiaomi);

                window.Click("btnOpenTwrp");

                window.WaitProgress(xiaomi, "Boot TWRP failed!", 30);
                Assert.Equal("bootloader", phones.Mode(xiaomi));
            }
        }
    }
}
