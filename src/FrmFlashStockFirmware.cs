/*
 * Lets the user confirm a stock-firmware flash for one device by picking an entry in the combo box
 * and pressing Flash. The serial and device code come from the constructor; the click handler only
 * checks that the pick is Pixel or Xiaomi, and the device code alone decides which vendor flash
 * script runs. The script is started in its own folder and waited on, and a nonzero exit code or a
 * start failure is reported with a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ValdeTra.Enums;

namespace ValdeTra
{
    public partial class FrmFlashStockFirmware : Form
    {
        string _deviceId;
        DeviceCode _deviceCode;
        public FrmFlashStockFirmware(string deviceId, DeviceCode code)
        {
            InitializeComponent();
            _deviceId = deviceId;
            _deviceCode = code;
        }

        private void btnAcceptFlash_Click(object sender, EventArgs e)
        {
            if (cbbDeviceType.SelectedIndex >= 0)
            {
                // Case labels are ManufacturerTypes constants, so an item text matching neither
                // does nothing.
                switch(cbbDeviceType.SelectedItem as string)
                {
                    case ManufacturerTypes.Pixel:
                    case ManufacturerTypes.Xiaomi:
                        {
                            FlashStockFirmware(_deviceId, _deviceCode);
                        }
                        break;
                }
            }
        }

        private void FlashStockFirmware(string deviceId, DeviceCode deviceCode)
        {
            string flashFile = "";
            // Only SARGO and TISSOT have scripts; any other code returns without a message.
            if (deviceCode == DeviceCode.SARGO)
            {
                flashFile = Directory.GetCurrentDirectory() + "\\Resources\\stock_firmware\\sargo\\flash-all.bat";
            }
            else if (deviceCode == DeviceCode.TISSOT)
            {
                // The TISSOT script name uses an underscore, the SARGO one a hyphen.
                flashFile = Directory.GetCurrentDirectory() + "\\Resources\\stock_firmware\\tissot\\flash_all.bat";
            } else
            {
                return;
            }
            if (!File.Exists(flashFile))
            {
                MessageBox.Show($"Flash file \"{Path.GetFileName(flashFile)}\" is not existing in {Directory.GetParent(flashFile)}");
                return;
            }

            

            Process p = new Process();
            p.StartInfo.CreateNoWindow = true;
            // With UseShellExecute true, output cannot be redirected. Setting
            // RedirectStandardOutput to true on the line below would make Start throw, so it is
            // reset to false further down.
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.FileName = flashFile;
            // Relative paths inside the script resolve against its own folder.
            p.StartInfo.WorkingDirectory = Directory.GetParent(flashFile).FullName;
            p.StartInfo.Arguments = "";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            p.StartInfo.RedirectStandardInput = false;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = false;
            try
            {
                p.Start();
                Thread.Sleep(2000);
                // Blocks the UI thread until the script finishes.
                p.WaitForExit();
                var exitCode = p.ExitCode;
                // With no output captured, a nonzero exit code is the only failure signal.
                if (exitCode != 0)
                {
                    MessageBox.Show("Install failed");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Install failed");
            }
            finally
            {
                p.Dispose();
            }
        }
    }
}
