/*
 * Shows a window that lists the phones reported by adb and by fastboot in a grid, and runs
 * flashing, reboot, kernel, APK and webview jobs on each selected phone. Grid clicks flip the
 * Selected flag on the DeviceInfo entries held in fastboot_list and device_list, and every action
 * button works only on the flagged entries. Each job runs on its own background thread or pool
 * task and reports through UpdateProgress or UpdateCellContent, which post to the UI thread and
 * find the row by device id. Jobs raise and lower shared counters with Interlocked. A watcher
 * thread polls those counters and re-enables the buttons once they fall to zero. File paths picked
 * through the dialogs are kept in fields that the jobs read when they start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValdeTra.Consts;
using ValdeTra.Enums;
using ValdeTra.Handlers;
using ValdeTra.Helpers;

namespace ValdeTra
{
	public class FrmMain : Form
	{
		/// <summary>
		/// Devices reported by fastboot. UpdateList puts their rows first, and btnInstall_Click and
		/// the TWRP and stock ROM buttons act on the selected ones.
		/// </summary>
		private List<DeviceInfo> fastboot_list;
		/// <summary>
		/// Devices reported by adb. Their Selected flags are kept in step with the grid's check
		/// column by dgvDevices_CellMouseDown and buttonSelectAll_Click.
		/// </summary>
		private List<DeviceInfo> device_list;
		/// <summary>
		/// APK file paths found by CheckAPKFile. The per-device threads in StartInstallApps iterate
		/// this list, so it must be filled before they start.
		/// </summary>
		private List<string> apk_list;
		/// <summary>
		/// Number of running full-install and kernel jobs. It is changed only through Interlocked,
		/// and the watchers in btnInstall_Click and buttonInstallKernel_Click wait for it to reach
		/// zero.
		/// </summary>
		private int installFullThreadCount;
		private int installGAppsThreadCount;
		/// <summary>
		/// Number of running APK jobs, polled by the watcher in btnInstallAPK_Click.
		/// </summary>
		private int installApkThreadCount;
		/// <summary>
		/// Number of running webview jobs. buttonManualInstallWebview_Click's watcher polls it, and
		/// buttonSelectAll_Click checks it before it enables the buttons.
		/// </summary>
		private int installWebviewThreadCount;
		/// <summary>
		/// Set by buttonPickROM_Click and reset to the empty string when the ROM box is unchecked.
		/// CheckRequireInputFile and StartInstall read it.
		/// </summary>
		private string romPath;
		private string gappsPath;
		private string twrpPath;
		/// <summary>
		/// The kernel .img path. When the kernel box is unchecked this is the empty string, and
		/// buttonInstallKernel_Click then shows its message because File.Exists fails.
		/// </summary>
		private string kernelPath;
		/// <summary>
		/// Maps each device code to the name shown in comboBoxDeviceCode. The combo's selected text
		/// is looked back up in this map to find the code.
		/// </summary>
		private SortedDictionary<DeviceCode, string> devicesDict;
		/// <summary>
		/// Maps the text shown in comboBoxAndroidVersion to its version number, for example
		/// "Android 11" to 11.
		/// </summary>
		private SortedDictionary<string, int> androidVersionsDict;
		private int androidVersion;
		/// <summary>
		/// Set to true by CheckRequireInputFile when the ROM file name matches its pattern.
		/// </summary>
		private bool IsInstallRom13Flag;
		private readonly Serilog.ILogger _logger;
		private IContainer components;
		private Panel panel1;
		private Button btnLoad;
		private Button btnInstall;
		private DataGridView dgvDevices;
		private Button btnFastbootAll;
		private Button btnInstallAPK;
		private TextBox textBoxSSIDPassword;
		private TextBox textBoxSSID;
		private Label label1;
		private Label label2;
		private CheckBox checkBoxInstallROM;
		private CheckBox checkBoxInstallGapps;
		private OpenFileDialog openFileDialog;
		private Button buttonPickGapps;
		private Button buttonPickPk8;
		private Button buttonPickROM;
		private Button buttonPickWebview;
		private Button buttonPickPem;
		private Label labelWebviewFilename;
		private Label labelPk8;
		private Label labelPem;
		private Label labelROMfilename;
		private Label labelGappFilename;
		private Button buttonSelectAll;
		private Button buttonManualInstallWebview;
		private CheckBox checkBoxMakeSettings;
		private TextBox textBoxWebviewPackage;
		private CheckBox checkBoxRememberPC;
		private Button btnRecoveryAll;
		private ComboBox comboBoxDeviceCode;
		private ComboBox comboBoxAndroidVersion;
		private CheckBox checkBoxInstallKernel;
		private Button buttonPickKernel;
		private Label labelKernelFilename;
		private Button buttonInstallKernel;
		private DataGridViewCheckBoxColumn cl_Checked;
		private DataGridViewTextBoxColumn cl_Index;
		private DataGridViewTextBoxColumn cl_Id;
		private DataGridViewTextBoxColumn cl_Manufacturer;
		private DataGridViewTextBoxColumn cl_Status;
		private DataGridViewTextBoxColumn cl_Progress;
		private DataGridViewTextBoxColumn cl_RomVersion;
		private DataGridViewTextBoxColumn cl_Package;
		private DataGridViewTextBoxColumn cl_Version;
		private DataGridViewTextBoxColumn cl_KernelVersion;
		private CheckBox cbFormatData;
		private Button btnFlashStockROM;
		private Button btnOpenTwrp;
		private Label lblPickTwrp;
		private Button btnPickTwrp;
		/// <summary>
		/// The four lock objects are passed to ADBService calls that several device threads make at
		/// once. One object is shared by every thread doing the same step.
		/// </summary>
		private readonly object lockThreadWifiConnect = new object();
		private readonly object lockThreadTWRPSettings = new object();
		private readonly object lockThreadTurnOnOffSuggest = new object();
		private readonly object lockThreadInstallWebview = new object();
		/// <summary>
		/// The key paths stay empty until a .pem or .pk8 file is picked. InstallWebviewSingle signs
		/// the APK only when both are set.
		/// </summary>
		private string publicKeyPath = "";
		private string privateKeyPath = "";
		/// <summary>
		/// A relative name, so CheckWebviewFiles resolves it against the startup folder until a
		/// picked absolute path replaces it.
		/// </summary>
		private string webviewPath = "webviewapp.apk";
		/// <summary>
		/// The executable's own config file. FrmMain_Load reads the "ssid" and "password" entries
		/// from its appSettings.
		/// </summary>
		private Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
		/// <summary>
		/// Updated by comboBoxDeviceCode_SelectedIndexChanged. buttonSelectAll_Click switches on it
		/// to decide which buttons to enable.
		/// </summary>
		private DeviceCode deviceCode = DeviceCode.TISSOT;

		public FrmMain()
		{
			// Both fields point to one shared empty list until btnLoad_Click replaces them.
			// Handlers that run earlier therefore see an empty list, not null.
			this.fastboot_list = (this.device_list = new List<DeviceInfo>());

            // The dictionaries are filled before InitializeComponent wires the handlers.
            // loadComboBox binds them in FrmMain_Load.
            devicesDict = new SortedDictionary<DeviceCode, string>
            {
                {DeviceCode.STARLTE, "Samsung S9"},
                {DeviceCode.TISSOT, "Xiaomi A1"},
            };

            androidVersionsDict = new SortedDictionary<string, int>
            {
                {"Android 9", 9 },
                {"Android 11", 11 }
            };
            InitializeComponent();
		}

		/// <summary>
		/// A missing settings key gives null through ?. and leaves the text box unchanged. A
		/// present value is trimmed before it is shown.
		/// </summary>
		private void FrmMain_Load(object sender, EventArgs e)
		{
            // Read configure value of SSID
            string ssid = configuration.AppSettings.Settings["ssid"]?.Value;
            string password = configuration.AppSettings.Settings["password"]?.Value;

            if (ssid != null) {
                this.textBoxSSID.Text = ssid.Trim();
            }
            if (password != null) {
                this.textBoxSSIDPassword.Text = password.Trim();
            }

			// All four job counters start at zero, so the watchers and buttonSelectAll_Click see
			// no running jobs.
			this.installFullThreadCount = (this.installGAppsThreadCount = (this.installApkThreadCount = (this.installWebviewThreadCount=0)));
            
            this.loadComboBox();
        }

        /// <summary>
        /// BindingSource over a SortedDictionary lists KeyValuePair items. The device combo
        /// therefore shows Value and yields the DeviceCode Key, while the version combo shows the
        /// Key text and yields the int Value.
        /// </summary>
        private void loadComboBox()
        {
            comboBoxDeviceCode.DataSource = new System.Windows.Forms.BindingSource(this.devicesDict, null);
            comboBoxDeviceCode.DisplayMember = "Value";
            comboBoxDeviceCode.ValueMember = "Key";
            comboBoxDeviceCode.SelectedValue = DeviceCode.TISSOT;

            comboBoxAndroidVersion.DataSource = new System.Windows.Forms.BindingSource(this.androidVersionsDict, null);
            comboBoxAndroidVersion.DisplayMember = "Key";
            comboBoxAndroidVersion.ValueMember = "Value";
            // comboBoxDeviceCode_SelectedIndexChanged turns this combo back on.
            comboBoxAndroidVersion.Enabled = false;
        }

        /// <summary>
        /// Both lists are replaced with fresh query results, so any earlier selection is dropped
        /// and every row is rebuilt unchecked.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
		{
			this.device_list = ADBService.GetConnectedDevices();
			this.fastboot_list = FastbootService.GetFastbootDevices();
			// If no devices are found, the grid is cleared and the switch and APK buttons are
			// disabled.
			if (this.device_list.Count > 0 || this.fastboot_list.Count > 0)
			{
                this.UpdateList(this.device_list, this.fastboot_list);
			}
			else
			{
				this.dgvDevices.Rows.Clear();
				this.btnFastbootAll.Enabled = false;
                this.btnRecoveryAll.Enabled = false;
                this.btnInstallAPK.Enabled = false;
			}
		}

		/// <summary>
		/// Rows are numbered from 1, fastboot devices first. After a row is added, index is two
		/// more than that row's zero-based position. Example: with two fastboot rows, the first adb
		/// row is added with index 3, index becomes 4, and the row sits at position 4 - 2 = 2.
		/// </summary>
		private void UpdateList(List<DeviceInfo> devices, List<DeviceInfo> fastboots)
		{   
            // Captured here on the UI thread so the continuations given uiContext run there and
            // may touch the grid directly.
            TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();
            this.dgvDevices.Rows.Clear();
			int index = 1;
			foreach (DeviceInfo deviceInfo in fastboots)
			{
			
				this.dgvDevices.Rows.Add(new object[]
				{
					false,
					index++,
					deviceInfo.DeviceId,
					deviceInfo.ManufacturerType,
					deviceInfo.Status,
					"ready!!!"
				});
			}
			foreach (DeviceInfo device in devices)
			{


				this.dgvDevices.Rows.Add(new object[]
				{
					false,
					index++,
					device.DeviceId,
					device.ManufacturerType,
					device.Status,
					"switch to fastboot for install ROM!!!"
				});
                
                // Marks adb rows, which still need a switch to fastboot, in red.
                this.dgvDevices.Rows[index - 2].Cells["cl_progress"].Style.ForeColor = Color.Red;

                // A per-iteration copy of the counter, so each continuation addresses its own row
                // and not the value index has when the task finishes.
                var currentRowIndex = index;

				// Three separate queries run on pool threads for each adb device, so the package,
				// ROM and kernel columns fill in whatever order the results arrive.
				Task.Run(
                    () => ADBService.getWebviewPackage(device.DeviceId)
                ).ContinueWith(
                    result => {
                        // Result rethrows the query's failure as an AggregateException, which then
                        // faults this continuation and the one after it.
                        string packageValue = result.Result;
                        // This continuation runs on a pool thread, so it writes the grid through
                        // UpdateCellContent. An empty package name ends the chain with an empty version
                        // string. The version cell is then set to "".
                        if (String.IsNullOrEmpty(packageValue)) {
                            this.UpdateCellContent("cl_Package", device.DeviceId, "Not found", Color.Red);
                            return string.Empty;
                        }
                        // The version is asked for only once a package name came back, using that
                        // name.
                        string versionValue = ADBService.getPackageVersionName(packageValue, device.DeviceId);
                        this.UpdateCellContent("cl_Package", device.DeviceId, packageValue, Color.Green);
                        return versionValue;
                    } 
                ).ContinueWith(
                    result => {
                        string versionValue = result.Result;
                        // Runs on the UI thread, so the cell is written directly at the row
                        // position worked out from currentRowIndex.
                        this.dgvDevices.Rows[currentRowIndex - 2].Cells["cl_Version"].Value = versionValue;
                    },
                    uiContext
                );

                Task.Run(
                    () => ADBService.getROMVersion(device.DeviceId)
                ).ContinueWith(
                    task => {
                        this.dgvDevices.Rows[currentRowIndex - 2].Cells["cl_RomVersion"].Value = task.Result;
                    },
                    uiContext
                );
                
                Task.Run(
                    () => ADBService.getKernelVersion(device.DeviceId)
                ).ContinueWith(
                    task => {
                        this.dgvDevices.Rows[currentRowIndex - 2].Cells["cl_KernelVersion"].Value = task.Result;
                    },
                    uiContext
                );
            }
		}

		private void btnFastbootAll_Click(object sender, EventArgs e)
        {
			// Nothing happens unless at least one adb device is selected.
			if (this.device_list != null && this.device_list.Any((DeviceInfo d) => d.Selected))
			{
                btnInstall.Enabled = false;
                this.btnFastbootAll.Enabled = false;
				foreach (DeviceInfo device in this.device_list)
				{
					if (device.Selected)
					{
						string manufacturerType = device.ManufacturerType;

                        // Only devices whose manufacturer type equals one of these two
                        // ManufacturerTypes constants are switched. Other selected devices are
                        // skipped without a message.
                        if (manufacturerType == ManufacturerTypes.Xiaomi || manufacturerType == ManufacturerTypes.Pixel)
                        {
                            try
                            {
                                // StartFastboot only creates and starts a thread. The catch
                                // restores the two buttons if starting it throws.
                                this.StartFastboot(device.DeviceId);
                            }
                            catch (Exception) {
                                System.Console.WriteLine("An error was happened when start fastboot mode of " + device.DeviceId);
                                btnInstall.Enabled = true;
                                this.btnFastbootAll.Enabled = true;
                            }

                            // Staggers the start of each device thread by 100 ms.
                            Thread.Sleep(100);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs the switch on a background thread so the UI stays responsive and the process can
		/// exit without waiting. The row shows a neutral message first, then green or red depending
		/// on the bool that ADBService.Fastboot returns.
		/// </summary>
		private void StartFastboot(string deviceId)
		{
			new Thread(delegate ()
				{
					this.UpdateProgress(deviceId, "Switching to fastboot...", default(Color));
					if (ADBService.Fastboot(deviceId))
					{
						this.UpdateProgress(deviceId, "fastboot", Color.Green);
					}
					else
					{
						this.UpdateProgress(deviceId, "can't fastboot", Color.Red);
					}
				})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Same pattern as StartFastboot, with ADBService.RebootRecovery deciding between the green
		/// and red result.
		/// </summary>
		private void StartRecovery(string deviceId)
		{
			new Thread(delegate ()
				{
					this.UpdateProgress(deviceId, "Switching to recovery...", default(Color));
					if (ADBService.RebootRecovery(deviceId, true))
					{
						this.UpdateProgress(deviceId, "recovery", Color.Green);
					}
					else
					{
						this.UpdateProgress(deviceId, "can't recovery", Color.Red);
					}
				})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Counts itself in installFullThreadCount, so buttonInstallKernel_Click's watcher waits
		/// for it. The steps run in a fixed order: recovery, copy kernel, install, reboot, wait for
		/// the device, read the new kernel version. The ADBService results are not checked, so
		/// progress moves on whatever they return.
		/// </summary>
		private void StartInstallKernel(string deviceId) {
			new Thread(delegate ()
				{
					Interlocked.Increment(ref installFullThreadCount);

					this.UpdateProgress(deviceId, "Opening Recovery...", default(Color));
					ADBService.RebootRecovery(deviceId, true);
					this.UpdateProgress(deviceId, "Recovery Opened!", default(Color));
					Thread.Sleep(300);

					this.UpdateProgress(deviceId, "Copying kernel file...", default(Color));
					ADBService.CopyKernelFile(deviceId, this.kernelPath);

					this.UpdateProgress(deviceId, "Copy required files finished!", default(Color));
					Thread.Sleep(300);

					this.UpdateProgress(deviceId, "Installing kernel...", default(Color));
					Console.WriteLine("Installing Kernel for: {0}", deviceId);
					ADBService.InstallKernel(deviceId);

					this.UpdateProgress(deviceId, "Rebooting device ...", default(Color));
					ADBService.Reboot(deviceId);

					// The device must be back on adb before its kernel version can be read. The
					// extra 2 s allows for a device that is listed but not yet ready.
					ADBService.WaitForDevice(deviceId);
					Thread.Sleep(2000);
						
					string kernelVersion = ADBService.getKernelVersion(deviceId);
					this.UpdateCellContent("cl_kernelVersion", deviceId, kernelVersion, default(Color));

					Thread.Sleep(300);

					this.UpdateProgress(deviceId, "Kernel completed!", default(Color));

					Interlocked.Decrement(ref installFullThreadCount);
				})
			{
				IsBackground = true
			}.Start();
		}

		private void buttonInstallKernel_Click(object sender, EventArgs e)
		{
			Console.WriteLine(kernelPath);
			// File.Exists returns false for a null or empty path, so an unpicked kernel falls
			// through to the message box.
			if (File.Exists(kernelPath))
			{
				if (this.device_list != null && this.device_list.Any((DeviceInfo d) => d.Selected))
				{
					this.btnLoad.Enabled = false;
					this.btnInstall.Enabled = false;
					this.btnFastbootAll.Enabled = false;
					foreach (DeviceInfo device in this.device_list)
					{
						if (device.Selected)
						{
							Console.WriteLine("Installing Kernel for device: {0}", device.DeviceId);
							this.StartInstallKernel(device.DeviceId);
							Thread.Sleep(100);
						}
					}

					// The watcher waits 10 s first because each worker raises the counter only
					// once its thread runs, so an immediate check could read zero. It then polls
					// every second and posts the re-enable to the UI thread.
					new Thread(delegate ()
						{
							Thread.Sleep(10000);
							while (this.installFullThreadCount > 0)
							{
								Thread.Sleep(1000);
							}
							this.BeginInvoke(new Action(delegate ()
							{
								btnLoad.Enabled = true;
							}));
						})
					{
						IsBackground = true
					}.Start();
				}
			}
			else
			{
				MessageBox.Show("Check kernel", "Thiếu kernel path", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void btnInstall_Click(object sender, EventArgs e)
		{
            Console.WriteLine(webviewPath);
            Console.WriteLine(romPath);
            Console.WriteLine(privateKeyPath);
            Console.WriteLine(publicKeyPath);
            Console.WriteLine(gappsPath);
            Console.WriteLine(kernelPath);

            // CheckRequireInputFile shows its own message and returns false when a required file
            // is missing, and nothing is started.
            if (CheckRequireInputFile()) {
                btnLoad.Enabled = false;
                btnInstall.Enabled = false;
                // Selected fastboot devices take priority. Selected adb devices are installed only
                // when no fastboot device is selected.
                if (fastboot_list != null && fastboot_list.Any((DeviceInfo d) => d.Selected))
                {
                    btnFastbootAll.Enabled = false;
                    foreach (DeviceInfo device in fastboot_list)
                    {
                        if (device.Selected)
                        {
                            Console.WriteLine("Installing ROM for device: {0}", device.DeviceId);
                            StartInstall(device.DeviceId, device.DeviceCode);
                            Thread.Sleep(100);
                        }
                    }
                }
                else if (device_list != null && device_list.Any((DeviceInfo d) => d.Selected))
                {
                    btnRecoveryAll.Enabled = false;
                    foreach (DeviceInfo device in device_list)
                    {
                        if (device.Selected)
                        {
                            Console.WriteLine("Installing ROM for device: {0}", device.DeviceId);
                            StartInstall(device.DeviceId, device.DeviceCode);
                            Thread.Sleep(100);
                        }
                    }
                }
                else if (fastboot_list != null)
                {
                    btnFastbootAll.Enabled = false;
                    foreach (DeviceInfo device in fastboot_list)
                    {
                        if (device.Selected)
                        {
                            Console.WriteLine("Installing ROM for device: {0}", device.DeviceId);
                            StartInstall(device.DeviceId, device.DeviceCode);
                            Thread.Sleep(100);
                        }
                    }
                };

                // Same watcher pattern as in buttonInstallKernel_Click. It re-enables both Load
                // and Install once installFullThreadCount has stayed above zero and then dropped
                // to zero.
                new Thread(delegate ()
                         {
                             Thread.Sleep(10000);
                             while (this.installFullThreadCount > 0)
                             {
                                 Thread.Sleep(1000);
                             };
                             this.BeginInvoke(new Action(delegate ()
                             {
                                 btnLoad.Enabled = true;
                                 btnInstall.Enabled = true;
                             }));
                         })
                {
                    IsBackground = true
                }.Start();
            }
		}

		/// <summary>
		/// Each device gets its own task, and the installer is chosen by device id.
		/// installFullThreadCount is raised here and lowered when the installer returns. The finish
		/// watcher in btnInstall_Click waits on this counter.
		/// </summary>
		private void StartInstall(string deviceId, DeviceCode deviceCode)
		{

			Task.Run(new Action(
                        delegate ()
                        {
                            // The counter is raised inside the task, which is why the watcher in
                            // btnInstall_Click waits 10 s before its first check.
                            Interlocked.Increment(ref this.installFullThreadCount);
                            // The factory picks the installer from the device id. The installer
                            // gets UpdateProgress and UpdateCellContent as callbacks, so it can
                            // report into this device's row from its pool thread.
                            ROMInstallerFactory.GetRomInstallerByDeviceId(deviceId).StartInstall(
                                deviceId,
                                this.UpdateProgress,
                                this.UpdateCellContent,
                                this.checkBoxInstallROM.Checked,
                                this.romPath,
                                this.checkBoxInstallGapps.Checked,
                                this.gappsPath,
                                this.checkBoxInstallKernel.Checked,
                                this.kernelPath,
                                this.twrpPath,
                                this.cbFormatData.Checked
                            );
                            // The phone is up in Android again once its installer returns.
                            if (this.checkBoxRememberPC.Checked)
                            {
                                // The steps run in order: recovery, TWRP settings under the shared
                                // lock, reboot, then wait for the device. The settings step below
                                // needs the phone running again.
                                this.UpdateProgress(deviceId, "Remembering this PC...", default(Color));
                                ADBService.RebootRecovery(deviceId, true);
                                ADBService.TWRPSettings(deviceId, this.lockThreadTWRPSettings);
                                ADBService.Reboot(deviceId);
                                ADBService.WaitForDevice(deviceId);
                                this.UpdateProgress(deviceId, "Remember this PC finished!", default(Color));
                            }
                            if (this.checkBoxMakeSettings.Checked)
                            {
                                // Reads the SSID and password text boxes from the pool thread at
                                // this moment, so edits made after the install started are used.
                                this.UpdateProgress(deviceId, "Making settings...", default(Color));
                                ADBService.StartUpSettings(deviceId);
                                ADBService.connectWifiSSID(this.textBoxSSID.Text, this.textBoxSSIDPassword.Text, deviceId, this.lockThreadWifiConnect);
                                ADBService.turnOffSuggestKeyboardContact(deviceId, this.lockThreadTurnOnOffSuggest);
                                this.UpdateProgress(deviceId, "Make settings finished!", default(Color));
                            }
                            Interlocked.Decrement(ref this.installFullThreadCount);
                        }
                    )).ConfigureAwait(false);
		}

		/// <summary>
		/// A device already in fastboot goes straight to fastbootd. Otherwise it is sent there
		/// through adb, and this waits in 2 s steps, with no limit, until fastboot lists it. The
		/// fixed 10 s wait gives fastbootd time to come up before product_a and then product_b are
		/// deleted, and the device is sent back to the bootloader.
		/// </summary>
		private void DeleteDevicePartitionAction(string deviceId)
		{
			this.UpdateProgress(deviceId, "Reboot to FastbootD...", default(Color));
			if (FastbootService.IsFastboot(deviceId))
			{
				FastbootService.RebootFastbootD(deviceId);
			}
			else
			{
				ADBService.Fastboot(deviceId);
				while (!FastbootService.IsFastboot(deviceId))
				{
					Thread.Sleep(2000);
				}
				FastbootService.RebootFastbootD(deviceId);
			}
			Thread.Sleep(10000);
			this.UpdateProgress(deviceId, "FastbootD is opened!", default(Color));
			Thread.Sleep(2000);
			this.UpdateProgress(deviceId, "Begin delete logical partition product_a...", default(Color));
			FastbootService.FastbootDDeleteLogicalPartition(deviceId, "product_a");
			Thread.Sleep(1000);
			this.UpdateProgress(deviceId, "Delete logical partition product_b...", default(Color));
			FastbootService.FastbootDDeleteLogicalPartition(deviceId, "product_b");
			Thread.Sleep(1000);
			this.UpdateProgress(deviceId, "Done, reboot to bootloader...", default(Color));
			FastbootService.RebootBootloader(deviceId);
		}

		/// <summary>
		/// BeginInvoke queues the update on the UI thread and returns at once, so worker threads
		/// never block on the grid. Only the first row whose device id matches is changed, and an
		/// id not in the grid changes nothing. default(Color) is Color.Empty, which leaves the
		/// cell's fore color unset so it falls back to the grid's default.
		/// </summary>
		private void UpdateProgress(string deviceId, string message, Color forceColor = default(Color))
		{
			this.BeginInvoke(new Action(delegate ()
			{
				foreach (DataGridViewRow row in this.dgvDevices.Rows)
				{
					if (row.Cells["cl_Id"].Value.ToString().Equals(deviceId))
					{
						row.Cells["cl_Progress"].Value = message;
						row.Cells["cl_Progress"].Style.ForeColor = forceColor;
						break;
					}
				}
			}));
		}

		/// <summary>
		/// Works like UpdateProgress but writes any column named by cellName, for example
		/// "cl_Package" with a red "Not found".
		/// </summary>
		private void UpdateCellContent(string cellName, string deviceId, string value, Color forceColor = default(Color))
		{
			this.BeginInvoke(new Action(delegate ()
			{
				foreach (DataGridViewRow row in this.dgvDevices.Rows)
				{
					if (row.Cells["cl_Id"].Value.ToString().Equals(deviceId))
					{
						row.Cells[cellName].Value = value;
						row.Cells[cellName].Style.ForeColor = forceColor;
						break;
					}
				}
			}));
		}

		/// <summary>
		/// Requires an "environment" folder under the startup path holding all four adb and
		/// fastboot files. A missing folder and a missing file each show one message and return
		/// false.
		/// </summary>
		private bool CheckEnviroment()
		{
			bool result;
			if (Directory.Exists(Path.Combine(Application.StartupPath, "environment")))
			{
				bool filesExist = File.Exists(Path.Combine(Application.StartupPath, "environment\\adb.exe")) && File.Exists(Path.Combine(Application.StartupPath, "environment\\AdbWinApi.dll")) && File.Exists(Path.Combine(Application.StartupPath, "environment\\AdbWinUsbApi.dll")) && File.Exists(Path.Combine(Application.StartupPath, "environment\\fastboot.exe"));
                if (!filesExist)
				{
					MessageBox.Show("Kiểm tra các file:\n1) adb.exe\n2) fastboot.exe\n3) AdbWinApi.dll\n4) AdbWinUsbApi.dll\nTại thư mục: environment", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				result = filesExist;
			}
			else
			{
				MessageBox.Show("Thiếu thư mục environment", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Succeeds only when the gapps folder holds the one fixed zip name.
		/// </summary>
		private bool CheckGAppsFile()
		{
			bool result;
			if (Directory.Exists(Path.Combine(Application.StartupPath, "gapps")))
			{
				bool fileExists = File.Exists(Path.Combine(Application.StartupPath, "gapps\\SydaRio_Gapps_Pico.zip"));
                if (!fileExists)
				{
					MessageBox.Show("Kiểm tra file:SydaRio_Gapps_Pico.zip tại thư mục: gapps", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				result = fileExists;
			}
			else
			{
				MessageBox.Show("Thiếu thư mục gapps", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The folder test uses "resources", but the file test combines the startup path with
		/// webviewPath. Path.Combine returns a rooted webviewPath unchanged, so a picked absolute
		/// path is checked as given, while the default relative name is looked up in the startup
		/// folder.
		/// </summary>
		private bool CheckWebviewFiles()
		{
			bool result;
			if (Directory.Exists(Path.Combine(Application.StartupPath, "resources")))
			{
				bool fileExists = File.Exists(Path.Combine(Application.StartupPath, webviewPath));
				if (!fileExists)
				{
					MessageBox.Show("Kiểm tra các file:\n1) Webview.apk\n2) key.pk8\n3) key.pem", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				result = fileExists;
			}
			else
			{
				MessageBox.Show("Thiếu file", "Thiếu data webview", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds apk_list from the *.apk files in the "apps" folder as a side effect. A missing
		/// folder and an empty folder both give false with one message.
		/// </summary>
		private bool CheckAPKFile()
		{
			string appDir = Path.Combine(Application.StartupPath, "apps");
			bool hasApks = false;
			if (Directory.Exists(appDir))
			{
				this.apk_list = Directory.GetFiles(appDir, "*.apk").ToList<string>();
				hasApks = this.apk_list.Count > 0;
			}
			if (!hasApks)
			{
				MessageBox.Show("Không có APK để cài đặt", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return hasApks;
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			
		}

		private void btnInstallAPK_Click(object sender, EventArgs e)
		{
            // CheckAPKFile must run first because it fills apk_list, which the started threads
            // read.
            if (this.CheckAPKFile())
            {
                if (device_list != null && device_list.Any((DeviceInfo d) => d.Selected))
                {
                    this.btnLoad.Enabled = false;
                    this.btnInstall.Enabled = false;
                    this.btnFastbootAll.Enabled = false;
                    foreach (DeviceInfo device in device_list)
                    {
                        if (device.Selected)
                        {
                            Console.WriteLine("Installing apk for device: {0}", device.DeviceId);
                            this.StartInstallApps(device.DeviceId);

							Thread.Sleep(100);
                        }
                    };

					// Watches installApkThreadCount the same way, and re-enables only Load.
					new Thread(delegate ()
					 {
						 Thread.Sleep(10000);
						 while (this.installApkThreadCount > 0)
						 {
							 Thread.Sleep(1000);
						 };
						 this.BeginInvoke(new Action(delegate ()
						 {
							 btnLoad.Enabled = true;
						 }));
					 })
					{
						IsBackground = true
					}.Start();

				}
				else {
					MessageBox.Show("Please checking device connection before install apk!", "Error");
				}
            }
		}

        /// <summary>
        /// Copies the whole "apps" folder to the device, then installs each APK by file name alone,
        /// in apk_list order. The install results are not checked, so one failure does not stop the
        /// rest.
        /// </summary>
        private void StartInstallApps(string deviceId)
		{
			new Thread(delegate ()
				{
                    Interlocked.Increment(ref installApkThreadCount);

					this.UpdateProgress(deviceId, "Copying apk files...", default(Color));
					ADBService.CopyApkFiles(deviceId, Path.Combine(Application.StartupPath, "apps"));
					this.UpdateProgress(deviceId, "Copy apk files finished!", default(Color));
					Thread.Sleep(300);

					foreach (string file in this.apk_list) {
						string filename = Path.GetFileName(file);

						this.UpdateProgress(deviceId, "Installing " + filename + "...", default(Color));
						ADBService.InstallApk(deviceId, filename);						
						
					}

					this.UpdateProgress(deviceId, "Install apk files finished!", default(Color));
					Thread.Sleep(300);
                    Interlocked.Decrement(ref installApkThreadCount);
                })
			{
				IsBackground = true
			}.Start();
		}

		private void checkBoxInstallGapps_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps at least one of the three install boxes checked. Unchecking Gapps while ROM
			// and Kernel are both off rechecks ROM, which raises ROM's own CheckedChanged handler.
			if (this.checkBoxInstallGapps.CheckState == CheckState.Unchecked && !this.checkBoxInstallROM.Checked && !this.checkBoxInstallKernel.Checked)
			{
				this.checkBoxInstallROM.Checked = true;
			}
			if (this.checkBoxInstallGapps.CheckState == CheckState.Checked)
			{
				this.buttonPickGapps.Enabled = true;
                this.labelGappFilename.Text = "GAPPS filename";

            }
			else
			{
				this.buttonPickGapps.Enabled = false;
                this.labelGappFilename.Text = string.Empty;
                // Clearing the path makes CheckRequireInputFile ask for a new pick after the box
                // is checked again, since the Pick button is re-enabled with an empty path.
                this.gappsPath = string.Empty;
            }
        }

		private void checkBoxInstallROM_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking ROM while Gapps and Kernel are off rechecks Gapps. Gapps' handler then
			// sees itself checked and enables its Pick button.
			if (this.checkBoxInstallROM.CheckState == CheckState.Unchecked && !this.checkBoxInstallGapps.Checked && !this.checkBoxInstallKernel.Checked)
			{
				this.checkBoxInstallGapps.Checked = true;
			}
			if (this.checkBoxInstallROM.CheckState == CheckState.Checked)
			{
				this.buttonPickROM.Enabled = true;
				this.labelROMfilename.Text = "ROM filename";
				
			}
			else
			{
				this.buttonPickROM.Enabled = false;
				this.labelROMfilename.Text = string.Empty;
                this.romPath = string.Empty;
            }
        }

		private void checkBoxInstallKernel_CheckedChanged(object sender, EventArgs e)
		{
			// Here the box rechecks itself, which runs this handler again, now in the Checked
			// state, and re-enables the kernel Pick button.
			if (this.checkBoxInstallKernel.CheckState == CheckState.Unchecked && !this.checkBoxInstallROM.Checked && !this.checkBoxInstallGapps.Checked)
			{
				this.checkBoxInstallKernel.Checked = true;
			}
			if (this.checkBoxInstallKernel.CheckState == CheckState.Checked)
			{
				this.buttonPickKernel.Enabled = true;
				this.labelKernelFilename.Text = "Kernel filename";
			}
			else
			{
				this.buttonPickKernel.Enabled = false;
				this.labelKernelFilename.Text = string.Empty;
				this.kernelPath = string.Empty;
			}
		}

		private void buttonPickWebview_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a Webview.apk";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// The extension is lowercased, so "Web.APK" passes. On a wrong extension the
				// earlier path and label are kept.
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(".apk"))
				{
					MessageBox.Show("File format not correct. Should be APK");
				}
				else
				{
					this.labelWebviewFilename.Text = Path.GetFileName(this.openFileDialog.FileName);
					this.webviewPath = this.openFileDialog.FileName;
				}
			}
		}

		private void buttonPickPk8_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a PrivateKey.pk8";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(".pk8"))
				{
					MessageBox.Show("File format not correct. Should be .PK8");
				}
				else
				{
					this.labelPk8.Text = Path.GetFileName(this.openFileDialog.FileName);
					this.privateKeyPath = this.openFileDialog.FileName;
				}
			}
		}

		private void buttonPickPem_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a Publickey.pem";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(".pem"))
				{
					MessageBox.Show("File format not correct. Should be .PEM");
				}
				else
				{
					this.labelPem.Text = Path.GetFileName(this.openFileDialog.FileName);
					this.publicKeyPath = this.openFileDialog.FileName;
				}
			}
		}

		private void buttonPickROM_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a ROM.zip";
			// The dialog is shared by all pickers. Title, DefaultExt and Filter set here stay in
			// force for later pickers that do not set them, such as the webview, key and kernel
			// pickers.
			this.openFileDialog.DefaultExt = FileExtensionTypes.ZIP;
			this.openFileDialog.Filter = FileDialogExtensionTypes.JoinExtensions(FileDialogExtensionTypes.ZIP, FileDialogExtensionTypes.DEFAULT);
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(FileExtensionTypes.ZIP))
				{
					MessageBox.Show("File format not correct. Should be .ZIP");
				}
				else
				{
					string filename = Path.GetFileName(this.openFileDialog.FileName);
					// Names over 16 characters are shown as their first 13 characters plus "..."
					// (16 in all), with the full name in a tooltip. A 25-character name shows 13
					// characters and the ellipsis.
					if (filename.Length > 16)
					{
						ToolTipHelper.GenerateToolTip(ToolTipIcon.Info, true, true).SetToolTip(this.labelROMfilename, filename);
						this.labelROMfilename.Text = filename.Substring(0, 13) + "...";
					}
					else
					{
						this.labelROMfilename.Text = filename;
					}
                    this.romPath = this.openFileDialog.FileName;
                }
			}
		}

		private void buttonPickGapps_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a Gapps.zip";
			this.openFileDialog.DefaultExt = FileExtensionTypes.ZIP;
			this.openFileDialog.Filter = FileDialogExtensionTypes.JoinExtensions(FileDialogExtensionTypes.ZIP, FileDialogExtensionTypes.DEFAULT);
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(FileExtensionTypes.ZIP))
				{
					MessageBox.Show("File format not correct. Should be .ZIP");
				}
				else
				{
					string filename = Path.GetFileName(this.openFileDialog.FileName);
					if (filename.Length > 16)
					{
						ToolTipHelper.GenerateToolTip(ToolTipIcon.Info, true, true).SetToolTip(this.labelGappFilename, filename);
						this.labelGappFilename.Text = filename.Substring(0, 13) + "...";
					}
					else
					{
						this.labelGappFilename.Text = filename;
					}
                    this.gappsPath = this.openFileDialog.FileName;
                }
			}
		}

		private void dgvDevices_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
            
			// RowIndex is -1 for the header row, which is ignored. The grid is read-only, so the
			// check cell is flipped here by code, not by the grid.
			if (e.RowIndex >= 0)
			{
				
				bool actionValue = !(bool)this.dgvDevices.Rows[e.RowIndex].Cells["cl_Checked"].Value;
				this.dgvDevices.Rows[e.RowIndex].Cells["cl_Checked"].Value = actionValue;
				// The clicked row's id is looked up in fastboot_list first, then in device_list,
				// and the matching entry's Selected flag mirrors the cell.
				if (this.fastboot_list.Any((DeviceInfo d) => d.DeviceId.Equals(this.dgvDevices.Rows[e.RowIndex].Cells["cl_Id"].Value)))
				{
					this.fastboot_list.Where((DeviceInfo t) => t.DeviceId.Equals(this.dgvDevices.Rows[e.RowIndex].Cells["cl_Id"].Value)).FirstOrDefault<DeviceInfo>().Selected = actionValue;
				}
				else
				{
					this.device_list.Where((DeviceInfo t) => t.DeviceId.Equals(this.dgvDevices.Rows[e.RowIndex].Cells["cl_Id"].Value)).FirstOrDefault<DeviceInfo>().Selected = actionValue;
				}
				// The text reads "UnSelect All" only when every entry in both lists is selected.
				this.buttonSelectAll.Text = ((!this.fastboot_list.All((DeviceInfo d) => d.Selected) || !this.device_list.All((DeviceInfo d) => d.Selected)) ? "Select All Devices" : "UnSelect All");
				List<DeviceInfo> fastboots = (from t in this.fastboot_list.ToList<DeviceInfo>()
				where t.Selected
				select t).ToList<DeviceInfo>();
				List<DeviceInfo> devices = (from t in this.device_list.ToList<DeviceInfo>()
				where t.Selected
				select t).ToList<DeviceInfo>();
				// Install is first enabled by any selected fastboot device. The adb checks below
				// can change it again.
				if (fastboots.Count > 0)
				{
					this.btnInstall.Enabled = true;
				}
				else
				{
					this.btnInstall.Enabled = false;
				}
				if (devices.Count > 0)
				{
					List<DeviceInfo> tissotDevices = (from t in devices
					where t.DeviceCode == DeviceCode.TISSOT
					select t).ToList<DeviceInfo>();
					List<DeviceInfo> starlteDevices = (from t in devices
					where t.DeviceCode == DeviceCode.STARLTE
					select t).ToList<DeviceInfo>();
					// Both checks below always run, and the STARLTE check runs last, so its values
					// win for every button both set. Example: with only TISSOT adb devices
					// selected, the end result is Fastboot enabled and Install, APK and Webview
					// disabled.
					if (tissotDevices.Count > 0)
					{
						this.btnFastbootAll.Enabled = true;
                        this.btnInstallAPK.Enabled = true;
                        this.buttonManualInstallWebview.Enabled = true;
                    }
					else
					{
						this.btnFastbootAll.Enabled = false;
                        this.btnInstallAPK.Enabled = false;
                        this.buttonManualInstallWebview.Enabled = false;
                    }
					if (starlteDevices.Count > 0)
					{
						this.btnInstall.Enabled = true;
						this.btnFastbootAll.Enabled = false;
                        this.btnRecoveryAll.Enabled = true;
                        this.btnInstallAPK.Enabled = true;
                        this.buttonManualInstallWebview.Enabled = true;
                    }
					else
					{
						this.btnInstall.Enabled = false;
						this.btnFastbootAll.Enabled = true;
                        this.btnRecoveryAll.Enabled = false;
                        this.btnInstallAPK.Enabled = false;
                        this.buttonManualInstallWebview.Enabled = false;
                    }
				}
			}
		}

		private void buttonSelectAll_Click(object sender, EventArgs e)
		{
			// Does nothing when both lists are null or empty.
			if ((this.fastboot_list != null && this.fastboot_list.Count > 0) || (this.device_list != null && this.device_list.Count > 0))
			{
				if (this.fastboot_list == null || this.fastboot_list.Count <= 0)
				{
					this.fastboot_list = new List<DeviceInfo>();
				}
				if (this.device_list == null || this.device_list.Count <= 0)
				{
					this.device_list = new List<DeviceInfo>();
				}
				// True unless every entry is already selected, so one click selects everything and
				// the next clears everything.
				bool actionValue = !this.fastboot_list.All((DeviceInfo d) => d.Selected) || !this.device_list.All((DeviceInfo d) => d.Selected);
				foreach (DataGridViewRow gv in this.dgvDevices.Rows)
				{
					gv.Cells["cl_Checked"].Value = actionValue;
				}
				// Select is used for its side effect on each DeviceInfo. ToList builds new list
				// objects that hold the same entries.
				this.fastboot_list = this.fastboot_list.Select((DeviceInfo d) =>
				{
					d.Selected = actionValue;
					return d;
				}).ToList<DeviceInfo>();
				this.device_list = this.device_list.Select((DeviceInfo d) =>
				{
					d.Selected = actionValue;
					return d;
				}).ToList<DeviceInfo>();
				this.buttonSelectAll.Text = ((!this.fastboot_list.All((DeviceInfo d) => d.Selected) || !this.device_list.All((DeviceInfo d) => d.Selected)) ? "Select All Devices" : "UnSelect All");
                // While any job counter is above zero, the job buttons stay off whatever the
                // selection.
                if (this.installWebviewThreadCount > 0 || this.installFullThreadCount > 0 || installApkThreadCount > 0)
                {
                    this.btnInstall.Enabled = (this.btnFastbootAll.Enabled = this.buttonManualInstallWebview.Enabled = false);
                    return;
                }
				// Fastboot and Webview follow the adb selection and Install follows the fastboot
				// selection. The switch then refines this using the code chosen in the combo, not
				// each device's own DeviceCode.
				this.btnFastbootAll.Enabled = (this.buttonManualInstallWebview.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected));
				this.btnInstall.Enabled = this.fastboot_list.Any((DeviceInfo d) => d.Selected);
                switch (deviceCode)
                {
                    case DeviceCode.STARLTE:
                        this.btnRecoveryAll.Enabled = (this.buttonManualInstallWebview.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected));
                        this.btnInstall.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected);
                        this.btnInstallAPK.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected);
                        return;
                    case DeviceCode.TISSOT:
                        this.btnFastbootAll.Enabled = (this.buttonManualInstallWebview.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected));
                        this.btnInstall.Enabled = this.fastboot_list.Any((DeviceInfo d) => d.Selected);
                        this.btnInstallAPK.Enabled = this.device_list.Any((DeviceInfo d) => d.Selected);
                        return;
                    // Any other code keeps the values set just above the switch.
                    default:
                        break;
                }
			}
        }

		private void buttonManualInstallWebview_Click(object sender, EventArgs e)
		{
			if (this.CheckWebviewFiles())
			{
				
				if (this.device_list != null && this.device_list.Any((DeviceInfo d) => d.Selected))
				{
                    this.btnLoad.Enabled = false;
                    this.btnInstall.Enabled = false;
                    this.btnFastbootAll.Enabled = false;
					this.buttonManualInstallWebview.Enabled = false;
					List<DeviceInfo> devices = (from t in this.device_list
					where t.Selected
					select t).ToList<DeviceInfo>();
					foreach (DeviceInfo device in devices)
					{
						// Only devices in the "device" state that are not already busy get a
						// thread. InProgress lives on the shared DeviceInfo, so a later click
						// skips a device still being handled.
						if (device.Status.Equals("device") && !device.InProgress)
						{
							Console.WriteLine("Installing Webview for device: {0}", device.DeviceId);
							new Thread(delegate ()
								{
									device.InProgress = true;
                                    Interlocked.Increment(ref this.installWebviewThreadCount);
									this.InstallWebviewSingle(device.DeviceId);
									device.InProgress = false;
                                    Interlocked.Decrement(ref this.installWebviewThreadCount);
									Thread.Sleep(100);
                                })
							{
								IsBackground = true
							}.Start();
						}
					}
					// Waits on installWebviewThreadCount, then re-enables Load and the webview
					// button.
					new Thread(delegate ()
						{
							Thread.Sleep(10000);
							while (this.installWebviewThreadCount > 0)
							{
								Thread.Sleep(1000);
							}
							this.BeginInvoke(new Action(delegate ()
							{
								this.btnLoad.Enabled = true;
								this.buttonManualInstallWebview.Enabled = true;

                            }));
						})
					{
						IsBackground = true
					}.Start();
				}
				else
				{
					MessageBox.Show("Vui lòng connect phone để cài đặt APK", "Thông báo");
				}
			}
		}

		private void CheckDeviceCode(DeviceCode deviceCode, int androidVersion)
		{
		}

        private void btnRecoveryAll_Click(object sender, EventArgs e)
        {
            // Starts a recovery thread for each selected adb device, 100 ms apart.
            if (this.device_list != null && this.device_list.Any((DeviceInfo d) => d.Selected))
            {
                this.btnInstall.Enabled = false;
                this.btnRecoveryAll.Enabled = false;
                foreach (DeviceInfo device in this.device_list)
                {
                    if (device.Selected)
                    {
                        this.StartRecovery(device.DeviceId);
                        Thread.Sleep(100);
                    }
                }

            }
        }

        private void comboBoxDeviceCode_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The device code is found by matching the combo's display text. With no match,
            // FirstOrDefault yields a default pair whose Key is the enum's zero value.
            this.deviceCode = this.devicesDict.FirstOrDefault(d => d.Value == comboBoxDeviceCode.Text).Key;

            if (!this.comboBoxAndroidVersion.Enabled)
            {
                this.comboBoxAndroidVersion.Enabled = true;
            }


            // Forcing the version to 11 raises comboBoxAndroidVersion_SelectedIndexChanged, which
            // refreshes androidVersion.
            this.comboBoxAndroidVersion.SelectedValue = 11;
            this.CheckDeviceCode(this.deviceCode, this.androidVersion);

        }

        private void comboBoxAndroidVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no matching text this gives 0.
            this.androidVersion = this.androidVersionsDict.FirstOrDefault(a => a.Key == comboBoxAndroidVersion.Text).Value;
            this.CheckDeviceCode(this.deviceCode, this.androidVersion);
        }

        private bool CheckRequireFile(DeviceCode deviceCode, int androidVersion = 11)
        {
            // The lower-case enum name is used in folder and file names. For TISSOT and version 11
            // the ROM path is files_require\ROM\tissot\SydaRio_ROM_tissot_A11.zip.
            string deviceCodeText = Enum.GetName(typeof(DeviceCode), deviceCode).ToLower();

            string gappPath = Path.Combine(Application.StartupPath, $"files_require\\Gapp\\SydaRio_Gapps_Pico_A{androidVersion}.zip");
            string romPath = Path.Combine(Application.StartupPath, $"files_require\\ROM\\{deviceCodeText}\\SydaRio_ROM_{deviceCodeText}_A{androidVersion}.zip");
            string twrpPath = Path.Combine(Application.StartupPath, $"files_require\\TWRP\\{deviceCodeText}\\TWRP_{deviceCodeText}.zip");
            // The folders are created on every call, so the expected layout exists for files to be
            // dropped in even when the check fails.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "files_require"));
            // create directories if those aren't existed
            Directory.CreateDirectory(Path.GetDirectoryName(gappPath));
            Directory.CreateDirectory(Path.GetDirectoryName(romPath));
            Directory.CreateDirectory(Path.GetDirectoryName(twrpPath));

            bool filesExist = File.Exists(gappPath) && File.Exists(romPath);
            // A TWRP zip is required for every device code except STARLTE.
            if (deviceCode != DeviceCode.STARLTE)
            {
                filesExist = filesExist && File.Exists(twrpPath);
            }

            if (!filesExist)
            {
                MessageBox.Show($"Kiểm tra các file:\n1) Gapp\\SydaRio_Gapps_Pico_A{androidVersion}.zip\n2) ROM\\{deviceCodeText}\\SydaRio_ROM_{deviceCodeText}_A{androidVersion}.zip\n3) TWRP\\{deviceCodeText}\\TWRP_{deviceCodeText}.zip\nTại thư mục: files_require", "Thiếu data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return filesExist;
        }

        /// <summary>
        /// A file is required only when its Pick button is enabled. The checkbox handlers keep that
        /// button in step with its checkbox. Paths are checked only for being non-empty, not for
        /// existing on disk.
        /// </summary>
        private bool CheckRequireInputFile() {

            if (this.buttonPickGapps.Enabled && string.IsNullOrEmpty(this.gappsPath))
            {
                MessageBox.Show("Chọn Gapps file để install", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.None);

                return false;
            }
            if (this.buttonPickROM.Enabled && string.IsNullOrEmpty(this.romPath))
            {
                MessageBox.Show("Chọn ROM file để install", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.None);
                return false;
            }

            if (this.buttonPickKernel.Enabled && string.IsNullOrEmpty(this.kernelPath))
            {
                MessageBox.Show("Chọn Kernel file để install", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.None);
                return false;
            }

            // "e+" allows repeated e's and "[-]*" any number of dashes, so "Lineage20" and
            // "lineage--20" both match.
            var lineage20Regex = new Regex("[lL]ineage+[-]*20");

            // By this point romPath is either a picked path or the empty string set when the ROM
            // box was unchecked. An empty name matches neither test, and the flag is left as it
            // was.
            string romFilename = Path.GetFileNameWithoutExtension(this.romPath);
            if (romFilename.Contains("lineage-20") || lineage20Regex.IsMatch(romFilename))
                this.IsInstallRom13Flag = true;

            return true;
        }

        /// <summary>
        /// Picks three bundled files under the project's Resources folder for the given device and
        /// copies them on a pool task that no caller waits for. The copy results are ignored.
        /// </summary>
        private void RestoreDeviceResouces(DeviceNameEnums deviceName, string desFolder) {
            var contextPath = EnvironmentConsts.ProjectDirPath;

            var defaultResourceFolder = Path.Combine(contextPath, "Resources");

            var defaultRomPath = Path.Combine(defaultResourceFolder, "ROM");
            var defaultGappsPath = Path.Combine(defaultResourceFolder, "Gapps");
            var defaultTwrpPath = Path.Combine(defaultResourceFolder, "Twrp");

            switch (deviceName)
            {
                case DeviceNameEnums.Tissot:
                    defaultRomPath = Path.Combine(defaultRomPath, DeviceNameEnums.Tissot.ToString(), "lineage-18.1-20220531-nightly-tissot-signed.zip");
                    defaultGappsPath = Path.Combine(defaultGappsPath, DeviceNameEnums.Tissot.ToString(), "MindTheGapps-11.0.0-arm64-20220217_100228.zip");
                    defaultTwrpPath = Path.Combine(defaultTwrpPath, DeviceNameEnums.Tissot.ToString(), "twrp-installer-3.7.0_9-0-tissot.zip");
                    Task.Run(delegate
                    {
                        CopyFileToDir(defaultRomPath, desFolder);
                        CopyFileToDir(defaultGappsPath, desFolder);
                        CopyFileToDir(defaultTwrpPath, desFolder);
                    });
                    break;
                case DeviceNameEnums.Starlte:
                    defaultRomPath = Path.Combine(defaultRomPath, DeviceNameEnums.Starlte.ToString(), "lineage-18.1-20210223-UNOFFICIAL-starlte.zip");
                    defaultGappsPath = Path.Combine(defaultGappsPath, DeviceNameEnums.Starlte.ToString(), "open_gapps-arm64-11.0-pico-20220211.zip");
                    defaultTwrpPath = Path.Combine(defaultTwrpPath, DeviceNameEnums.Starlte.ToString(), "twrp-3.7.0_9-0-starlte.img.tar");
                    Task.Run(delegate
                    {
                        CopyFileToDir(defaultRomPath, desFolder);
                        CopyFileToDir(defaultGappsPath, desFolder);
                        CopyFileToDir(defaultTwrpPath, desFolder);
                    });
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Returns false when the source is missing or File.Copy throws. File.Copy without
        /// overwrite throws when the destination file already exists, so an existing target also
        /// gives false.
        /// </summary>
        private bool CopyFileToDir(string sourcePath, string desPath) {
            if (!File.Exists(Path.Combine(sourcePath))) {
                return false;
            }
            try
            {
                File.Copy(Path.Combine(sourcePath), Path.Combine(desPath));
                Console.WriteLine($"Load file {sourcePath} successfully");
                return true;
            }
            catch
            {
                Console.WriteLine("Cannot load file " + sourcePath + " to " + desPath + ", please check file is existed");
                return false;
            }
        }

        /// <summary>
        /// Same as the two-argument overload, but writes the file under destinationPath with the
        /// name alterName.
        /// </summary>
        private bool CopyFileToDir(string sourceFilePath, string destinationPath, string alterName) {
            if (!File.Exists(Path.Combine(sourceFilePath)))
            {
                return false;
            }

            try
            {
                File.Copy(sourceFilePath, Path.Combine(destinationPath, alterName));
                Console.WriteLine($"Load file {sourceFilePath} successfully");
                return true;
            }
            catch
            {
                Console.WriteLine($"Cannot load file {sourceFilePath}, please check file is existed");
                return false;
            }
        }

        private void InstallWebviewSingle(string deviceId) {
            // Runs on a worker thread, so the text box is read through Invoke, which waits for the
            // UI thread to return the value.
            string packageName = ((string)this.Invoke(new Func<string>(() => this.textBoxWebviewPackage.Text))).Trim();

            // The paths are copied at the start so a file picked while this runs does not change
            // this install.
            string curPublicKeyPath = publicKeyPath;
            string curPrivateKeyPath = privateKeyPath;
            string curWebviewPath = webviewPath;

            if (String.IsNullOrEmpty(curWebviewPath))
            {
                return;
            }

            // If the package name is null, use default webview package name
            if (String.IsNullOrEmpty(packageName))
            {
                packageName = "com.android.webview";
            }

            // The APK is signed only when both key files have been picked. Otherwise it is
            // installed as it is.
            if (!String.IsNullOrEmpty(curPublicKeyPath) && !String.IsNullOrEmpty(curPrivateKeyPath))
            {
                ADBService.webviewSigner(curPublicKeyPath, curPrivateKeyPath, curWebviewPath);
            }

            this.UpdateProgress(deviceId, "Installing Webview...", default(Color));
            ADBService.installWebview(deviceId, curWebviewPath, packageName);

            this.UpdateProgress(deviceId, "Restarting...", default(Color));
            ADBService.restartZygoteService(deviceId);

            // Wait for 10s
            Thread.Sleep(10 * 1000);

            this.UpdateProgress(deviceId, "Webview Installed!", default(Color));
            string versionUpdateAfter = ADBService.getPackageVersionName(packageName, deviceId);
            // An empty answer or "unknown" counts as not installed. The version cell is cleared
            // and the package cell shows "Not found".
            if (String.IsNullOrEmpty(versionUpdateAfter) || versionUpdateAfter.Equals("unknown"))
            {
                this.UpdateCellContent("cl_Version", deviceId, "", default(Color));
                this.UpdateCellContent("cl_Package", deviceId, "Not found", Color.Red);
            }
            else {
                this.UpdateCellContent("cl_Version", deviceId, versionUpdateAfter, default(Color));
                this.UpdateCellContent("cl_Package", deviceId, packageName, Color.Red);
            }

        }

        private void InstallWebViewSingleFromPath(string path, string deviceId) {

            ADBService.InstallApkFromPath(deviceId, path);
        }

        /// <summary>
        /// After storing the path, pushes the image to /sdcard/kernel.img with adb. Path.Combine
        /// adds no separator because "/sdcard/" already ends with one.
        /// </summary>
        private void buttonPickKernel_Click(object sender, EventArgs e)
        {
            this.openFileDialog.Title = "Pick a kernel file .img";
            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(FileExtensionTypes.IMG))
                {
                    MessageBox.Show("File format not correct. Should be .img");
                    return;
                }
                this.labelKernelFilename.Text = Path.GetFileName(this.openFileDialog.FileName);
                this.kernelPath = this.openFileDialog.FileName;
                Console.WriteLine(kernelPath);

                string destination = System.IO.Path.Combine("/sdcard/", "kernel.img");
                string arguments = "push " + "\"" + this.kernelPath + "\"" + " " + "\"" + destination + "\"";
                // adb is started by name, not from the environment folder, and no device serial is
                // passed, so adb chooses the target device itself. WaitForExit blocks the UI
                // thread until the push ends.
                ProcessStartInfo pInfo = new ProcessStartInfo("adb", arguments);
                pInfo.RedirectStandardOutput = true;
                pInfo.UseShellExecute = false;
                pInfo.CreateNoWindow = true;

                using (Process process = new Process())
                {
                    process.StartInfo = pInfo;
                    process.Start();
                    process.WaitForExit();
                }
            }
        }

        private void labelKernelFilename_Click(object sender, EventArgs e)
        {

        }

        private void dgvDevices_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

		private void cbFormatData_CheckedChanged(object sender, EventArgs e)
		{
			
		}

		private void btnFlashStockROM_Click(object sender, EventArgs e)
		{
			// Only selected fastboot devices with code TISSOT or SARGO qualify. Other selected
			// devices are ignored.
			List<DeviceInfo> fastboots = (from t in this.fastboot_list.ToList<DeviceInfo>()
				where t.Selected
                      && (t.DeviceCode == DeviceCode.TISSOT || t.DeviceCode == DeviceCode.SARGO)
				select t).ToList<DeviceInfo>();

			if (fastboots.Count == 0)
			{
				MessageBox.Show("There's no device selected to flash stock ROM! Please select one", "Alert!!!" );
				return;
			}

			this.btnFlashStockROM.Enabled = false;

			// Devices are handled one after another on the UI thread, and the button stays
			// disabled for as long as the loop takes.
			foreach (DeviceInfo device in fastboots)
			{
				FlashStockRomHelper.FlashStockFirmware(device, this.UpdateProgress);
			}

            this.btnFlashStockROM.Enabled = true;
		}

		// Start device by TWRP
		private void btnOpenTwrp_Click(object sender, EventArgs e)
		{
			List<DeviceInfo> fastboots = (from t in this.fastboot_list.ToList<DeviceInfo>()
										  where t.Selected
										  select t).ToList<DeviceInfo>();

			// The tasks from StartBootTwrp are not awaited, so all selected devices boot at once
			// and the handler returns immediately.
			foreach (DeviceInfo device in fastboots)
			{
				this.StartBootTwrp(device.DeviceId, device.DeviceCode);
			}

		}

		/// <summary>
		/// Counts as success only when OpenRecovery returned true and the device has left fastboot,
		/// and it then waits for recovery before reporting. For SARGO, a fixed 35 s wait comes
		/// before that check.
		/// </summary>
		private Task StartBootTwrp(string deviceId, DeviceCode deviceCode)
		{
			return Task.Run(delegate ()
			{
				bool opened = FastbootService.OpenRecovery(deviceId, deviceCode, 
							this.twrpPath,
                            this.UpdateProgress);
				if (deviceCode == DeviceCode.SARGO)
				{
					Thread.Sleep(35000);
				}
				if (opened && !FastbootService.IsFastboot(deviceId))
				{
					ADBService.WaitForRecovery(deviceId);
                    this.UpdateProgress(deviceId, "Boot TWRP success!", default(Color));
                }
                else
                {
                    this.UpdateProgress(deviceId, "Boot TWRP failed!", default(Color));
                }
			});

		}

		private void btnPickTwrp_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Title = "Pick a TWRP.img";
			this.openFileDialog.DefaultExt = FileExtensionTypes.IMG;
			this.openFileDialog.Filter = FileDialogExtensionTypes.JoinExtensions(FileDialogExtensionTypes.IMG, FileDialogExtensionTypes.DEFAULT);
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Same extension check and 13-character truncation as the ROM picker. The path is
				// stored only for an .img file.
				if (!Path.GetExtension(this.openFileDialog.FileName).ToLower().Equals(FileExtensionTypes.IMG))
				{
					MessageBox.Show("File format not correct. Should be .IMG");
				}
				else
				{
					string filename = Path.GetFileName(this.openFileDialog.FileName);
					if (filename.Length > 16)
					{
						ToolTipHelper.GenerateToolTip(ToolTipIcon.Info, true, true).SetToolTip(this.lblPickTwrp, filename);
						this.lblPickTwrp.Text = filename.Substring(0, 13) + "...";
					} else
					{
						this.lblPickTwrp.Text = filename;
					}
					this.twrpPath = this.openFileDialog.FileName;
				}
			}
		}

		/// <summary>
		/// Disposes the designer's component container before the base form's own disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires every handler. Install, Fastboot, Recovery, APK and Pick
		/// Kernel start disabled, and ROM, Gapps, Make Settings and Remember this PC start checked.
		/// The grid is read-only, and the column Names are the string keys used in the code (for
		/// example "cl_Id").
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmMain));
			this.panel1 = new Panel();
			this.btnOpenTwrp = new Button();
			this.btnFlashStockROM = new Button();
			this.btnRecoveryAll = new Button();
			this.btnInstallAPK = new Button();
			this.btnInstall = new Button();
			this.buttonPickWebview = new Button();
			this.btnFastbootAll = new Button();
			this.btnLoad = new Button();
			this.labelWebviewFilename = new Label();
			this.buttonInstallKernel = new Button();
			this.dgvDevices = new DataGridView();
			this.cl_Checked = new DataGridViewCheckBoxColumn();
			this.cl_Index = new DataGridViewTextBoxColumn();
			this.cl_Id = new DataGridViewTextBoxColumn();
			this.cl_Manufacturer = new DataGridViewTextBoxColumn();
			this.cl_Status = new DataGridViewTextBoxColumn();
			this.cl_Progress = new DataGridViewTextBoxColumn();
			this.cl_RomVersion = new DataGridViewTextBoxColumn();
			this.cl_Package = new DataGridViewTextBoxColumn();
			this.cl_Version = new DataGridViewTextBoxColumn();
			this.cl_KernelVersion = new DataGridViewTextBoxColumn();
			this.textBoxSSIDPassword = new TextBox();
			this.textBoxSSID = new TextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.checkBoxInstallROM = new CheckBox();
			this.checkBoxInstallGapps = new CheckBox();
			this.openFileDialog = new OpenFileDialog();
			this.buttonPickGapps = new Button();
			this.buttonPickPk8 = new Button();
			this.buttonPickROM = new Button();
			this.buttonPickPem = new Button();
			this.labelPk8 = new Label();
			this.labelPem = new Label();
			this.labelROMfilename = new Label();
			this.labelGappFilename = new Label();
			this.buttonSelectAll = new Button();
			this.buttonManualInstallWebview = new Button();
			this.checkBoxMakeSettings = new CheckBox();
			this.textBoxWebviewPackage = new TextBox();
			this.checkBoxRememberPC = new CheckBox();
			this.comboBoxDeviceCode = new ComboBox();
			this.comboBoxAndroidVersion = new ComboBox();
			this.checkBoxInstallKernel = new CheckBox();
			this.buttonPickKernel = new Button();
			this.labelKernelFilename = new Label();
			this.cbFormatData = new CheckBox();
			this.lblPickTwrp = new Label();
			this.btnPickTwrp = new Button();
			this.panel1.SuspendLayout();
			((ISupportInitialize)(this.dgvDevices)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnOpenTwrp);
			this.panel1.Controls.Add(this.btnFlashStockROM);
			this.panel1.Controls.Add(this.btnRecoveryAll);
			this.panel1.Controls.Add(this.btnInstallAPK);
			this.panel1.Controls.Add(this.btnInstall);
			this.panel1.Controls.Add(this.buttonPickWebview);
			this.panel1.Controls.Add(this.btnFastbootAll);
			this.panel1.Controls.Add(this.btnLoad);
			this.panel1.Controls.Add(this.labelWebviewFilename);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(1127, 55);
			this.panel1.TabIndex = 0;
			// 
			// btnOpenTwrp
			// 
			this.btnOpenTwrp.Location = new Point(425, 8);
			this.btnOpenTwrp.Name = "btnOpenTwrp";
			this.btnOpenTwrp.Size = new Size(105, 41);
			this.btnOpenTwrp.TabIndex = 14;
			this.btnOpenTwrp.Text = "TWRP";
			this.btnOpenTwrp.UseVisualStyleBackColor = true;
			this.btnOpenTwrp.Click += new EventHandler(this.btnOpenTwrp_Click);
			// 
			// btnFlashStockROM
			// 
			this.btnFlashStockROM.Location = new Point(314, 8);
			this.btnFlashStockROM.Name = "btnFlashStockROM";
			this.btnFlashStockROM.Size = new Size(105, 41);
			this.btnFlashStockROM.TabIndex = 14;
			this.btnFlashStockROM.Text = "Stock ROM";
			this.btnFlashStockROM.UseVisualStyleBackColor = true;
			this.btnFlashStockROM.Click += new EventHandler(this.btnFlashStockROM_Click);
			// 
			// btnRecoveryAll
			// 
			this.btnRecoveryAll.Enabled = false;
			this.btnRecoveryAll.Location = new Point(203, 8);
			this.btnRecoveryAll.Name = "btnRecoveryAll";
			this.btnRecoveryAll.Size = new Size(105, 41);
			this.btnRecoveryAll.TabIndex = 14;
			this.btnRecoveryAll.Text = "Recovery";
			this.btnRecoveryAll.UseVisualStyleBackColor = true;
			this.btnRecoveryAll.Click += new EventHandler(this.btnRecoveryAll_Click);
			// 
			// btnInstallAPK
			// 
			this.btnInstallAPK.Enabled = false;
			this.btnInstallAPK.Location = new Point(1005, 7);
			this.btnInstallAPK.Name = "btnInstallAPK";
			this.btnInstallAPK.Size = new Size(110, 41);
			this.btnInstallAPK.TabIndex = 1;
			this.btnInstallAPK.Text = "Install APK";
			this.btnInstallAPK.UseVisualStyleBackColor = true;
			this.btnInstallAPK.Click += new EventHandler(this.btnInstallAPK_Click);
			// 
			// btnInstall
			// 
			this.btnInstall.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btnInstall.BackColor = Color.SeaGreen;
			this.btnInstall.Enabled = false;
			this.btnInstall.Font = new Font("Arial Black", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.btnInstall.ForeColor = SystemColors.ControlLightLight;
			this.btnInstall.Location = new Point(853, 8);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new Size(146, 41);
			this.btnInstall.TabIndex = 0;
			this.btnInstall.Text = "Install";
			this.btnInstall.UseVisualStyleBackColor = false;
			this.btnInstall.Click += new EventHandler(this.btnInstall_Click);
			// 
			// buttonPickWebview
			// 
			this.buttonPickWebview.AutoSize = true;
			this.buttonPickWebview.Location = new Point(536, 14);
			this.buttonPickWebview.Name = "buttonPickWebview";
			this.buttonPickWebview.Size = new Size(104, 27);
			this.buttonPickWebview.TabIndex = 12;
			this.buttonPickWebview.Text = "Pick Webview";
			this.buttonPickWebview.UseVisualStyleBackColor = true;
			this.buttonPickWebview.Click += new EventHandler(this.buttonPickWebview_Click);
			// 
			// btnFastbootAll
			// 
			this.btnFastbootAll.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btnFastbootAll.Enabled = false;
			this.btnFastbootAll.Location = new Point(106, 8);
			this.btnFastbootAll.Name = "btnFastbootAll";
			this.btnFastbootAll.Size = new Size(91, 41);
			this.btnFastbootAll.TabIndex = 0;
			this.btnFastbootAll.Text = "Fastboot";
			this.btnFastbootAll.UseVisualStyleBackColor = true;
			this.btnFastbootAll.Click += new EventHandler(this.btnFastbootAll_Click);
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new Point(3, 8);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new Size(97, 41);
			this.btnLoad.TabIndex = 0;
			this.btnLoad.Text = "LOAD";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new EventHandler(this.btnLoad_Click);
			// 
			// labelWebviewFilename
			// 
			this.labelWebviewFilename.AutoSize = true;
			this.labelWebviewFilename.Location = new Point(646, 22);
			this.labelWebviewFilename.Name = "labelWebviewFilename";
			this.labelWebviewFilename.Size = new Size(113, 16);
			this.labelWebviewFilename.TabIndex = 13;
			this.labelWebviewFilename.Text = "webview filename";
			// 
			// buttonInstallKernel
			// 
			this.buttonInstallKernel.Location = new Point(368, 125);
			this.buttonInstallKernel.Name = "buttonInstallKernel";
			this.buttonInstallKernel.Size = new Size(100, 31);
			this.buttonInstallKernel.TabIndex = 28;
			this.buttonInstallKernel.Text = "Install Kernel";
			this.buttonInstallKernel.UseVisualStyleBackColor = true;
			this.buttonInstallKernel.Click += new EventHandler(this.buttonInstallKernel_Click);
			// 
			// dgvDevices
			// 
			this.dgvDevices.AllowUserToAddRows = false;
			this.dgvDevices.AllowUserToDeleteRows = false;
			this.dgvDevices.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = SystemColors.ControlLight;
			this.dgvDevices.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvDevices.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvDevices.Columns.AddRange(new DataGridViewColumn[] {
			this.cl_Checked,
			this.cl_Index,
			this.cl_Id,
			this.cl_Manufacturer,
			this.cl_Status,
			this.cl_Progress,
			this.cl_RomVersion,
			this.cl_Package,
			this.cl_Version,
			this.cl_KernelVersion});
			this.dgvDevices.Location = new Point(0, 176);
			this.dgvDevices.Name = "dgvDevices";
			this.dgvDevices.ReadOnly = true;
			this.dgvDevices.RowHeadersVisible = false;
			this.dgvDevices.RowHeadersWidth = 51;
			this.dgvDevices.RowTemplate.Height = 24;
			this.dgvDevices.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvDevices.Size = new Size(1127, 403);
			this.dgvDevices.TabIndex = 1;
			this.dgvDevices.CellContentClick += new DataGridViewCellEventHandler(this.dgvDevices_CellContentClick);
			this.dgvDevices.CellMouseDown += new DataGridViewCellMouseEventHandler(this.dgvDevices_CellMouseDown);
			// 
			// cl_Checked
			// 
			this.cl_Checked.Frozen = true;
			this.cl_Checked.HeaderText = "#";
			this.cl_Checked.MinimumWidth = 6;
			this.cl_Checked.Name = "cl_Checked";
			this.cl_Checked.ReadOnly = true;
			this.cl_Checked.Width = 40;
			// 
			// cl_Index
			// 
			this.cl_Index.Frozen = true;
			this.cl_Index.HeaderText = "Index";
			this.cl_Index.MinimumWidth = 30;
			this.cl_Index.Name = "cl_Index";
			this.cl_Index.ReadOnly = true;
			this.cl_Index.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.cl_Index.Width = 40;
			// 
			// cl_Id
			// 
			this.cl_Id.HeaderText = "Device Id";
			this.cl_Id.MinimumWidth = 100;
			this.cl_Id.Name = "cl_Id";
			this.cl_Id.ReadOnly = true;
			this.cl_Id.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.cl_Id.Width = 125;
			// 
			// cl_Manufacturer
			// 
			this.cl_Manufacturer.HeaderText = "Manufacturer";
			this.cl_Manufacturer.MinimumWidth = 6;
			this.cl_Manufacturer.Name = "cl_Manufacturer";
			this.cl_Manufacturer.ReadOnly = true;
			this.cl_Manufacturer.Width = 125;
			// 
			// cl_Status
			// 
			this.cl_Status.HeaderText = "Status";
			this.cl_Status.MinimumWidth = 60;
			this.cl_Status.Name = "cl_Status";
			this.cl_Status.ReadOnly = true;
			this.cl_Status.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.cl_Status.Width = 70;
			// 
			// cl_Progress
			// 
			this.cl_Progress.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.cl_Progress.HeaderText = "Progress";
			this.cl_Progress.MinimumWidth = 6;
			this.cl_Progress.Name = "cl_Progress";
			this.cl_Progress.ReadOnly = true;
			this.cl_Progress.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// cl_RomVersion
			// 
			this.cl_RomVersion.HeaderText = "Rom Version";
			this.cl_RomVersion.MinimumWidth = 6;
			this.cl_RomVersion.Name = "cl_RomVersion";
			this.cl_RomVersion.ReadOnly = true;
			this.cl_RomVersion.Width = 80;
			// 
			// cl_Package
			// 
			this.cl_Package.HeaderText = "Webview Package";
			this.cl_Package.MinimumWidth = 6;
			this.cl_Package.Name = "cl_Package";
			this.cl_Package.ReadOnly = true;
			this.cl_Package.Width = 80;
			// 
			// cl_Version
			// 
			this.cl_Version.HeaderText = "Webview Version";
			this.cl_Version.MinimumWidth = 6;
			this.cl_Version.Name = "cl_Version";
			this.cl_Version.ReadOnly = true;
			this.cl_Version.Width = 80;
			// 
			// cl_KernelVersion
			// 
			this.cl_KernelVersion.HeaderText = "Kernel version";
			this.cl_KernelVersion.MinimumWidth = 6;
			this.cl_KernelVersion.Name = "cl_KernelVersion";
			this.cl_KernelVersion.ReadOnly = true;
			this.cl_KernelVersion.Width = 80;
			// 
			// textBoxSSIDPassword
			// 
			this.textBoxSSIDPassword.Location = new Point(976, 93);
			this.textBoxSSIDPassword.Name = "textBoxSSIDPassword";
			this.textBoxSSIDPassword.Size = new Size(139, 22);
			this.textBoxSSIDPassword.TabIndex = 4;
			// 
			// textBoxSSID
			// 
			this.textBoxSSID.Location = new Point(976, 62);
			this.textBoxSSID.Name = "textBoxSSID";
			this.textBoxSSID.Size = new Size(139, 22);
			this.textBoxSSID.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(904, 65);
			this.label1.Name = "label1";
			this.label1.Size = new Size(63, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Wifi SSID";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(874, 96);
			this.label2.Name = "label2";
			this.label2.Size = new Size(92, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Wifi Password";
			// 
			// checkBoxInstallROM
			// 
			this.checkBoxInstallROM.AutoSize = true;
			this.checkBoxInstallROM.Checked = true;
			this.checkBoxInstallROM.CheckState = CheckState.Checked;
			this.checkBoxInstallROM.Location = new Point(22, 61);
			this.checkBoxInstallROM.Name = "checkBoxInstallROM";
			this.checkBoxInstallROM.Size = new Size(97, 20);
			this.checkBoxInstallROM.TabIndex = 6;
			this.checkBoxInstallROM.Text = "Install ROM";
			this.checkBoxInstallROM.UseVisualStyleBackColor = true;
			this.checkBoxInstallROM.CheckedChanged += new EventHandler(this.checkBoxInstallROM_CheckedChanged);
			// 
			// checkBoxInstallGapps
			// 
			this.checkBoxInstallGapps.AutoSize = true;
			this.checkBoxInstallGapps.Checked = true;
			this.checkBoxInstallGapps.CheckState = CheckState.Checked;
			this.checkBoxInstallGapps.Location = new Point(22, 84);
			this.checkBoxInstallGapps.Name = "checkBoxInstallGapps";
			this.checkBoxInstallGapps.Size = new Size(107, 20);
			this.checkBoxInstallGapps.TabIndex = 7;
			this.checkBoxInstallGapps.Text = "Install Gapps";
			this.checkBoxInstallGapps.UseVisualStyleBackColor = true;
			this.checkBoxInstallGapps.CheckedChanged += new EventHandler(this.checkBoxInstallGapps_CheckedChanged);
			// 
			// openFileDialog
			// 
			this.openFileDialog.Title = "Select File";
			// 
			// buttonPickGapps
			// 
			this.buttonPickGapps.AutoSize = true;
			this.buttonPickGapps.Location = new Point(159, 84);
			this.buttonPickGapps.Name = "buttonPickGapps";
			this.buttonPickGapps.Size = new Size(90, 27);
			this.buttonPickGapps.TabIndex = 9;
			this.buttonPickGapps.Text = "Pick Gapps";
			this.buttonPickGapps.UseVisualStyleBackColor = true;
			this.buttonPickGapps.Click += new EventHandler(this.buttonPickGapps_Click);
			// 
			// buttonPickPk8
			// 
			this.buttonPickPk8.AutoSize = true;
			this.buttonPickPk8.Location = new Point(520, 53);
			this.buttonPickPk8.Name = "buttonPickPk8";
			this.buttonPickPk8.Size = new Size(80, 27);
			this.buttonPickPk8.TabIndex = 10;
			this.buttonPickPk8.Text = "Pick Pk8";
			this.buttonPickPk8.UseVisualStyleBackColor = true;
			this.buttonPickPk8.Click += new EventHandler(this.buttonPickPk8_Click);
			// 
			// buttonPickROM
			// 
			this.buttonPickROM.AutoSize = true;
			this.buttonPickROM.Location = new Point(159, 57);
			this.buttonPickROM.Name = "buttonPickROM";
			this.buttonPickROM.Size = new Size(90, 26);
			this.buttonPickROM.TabIndex = 11;
			this.buttonPickROM.Text = "Pick ROM";
			this.buttonPickROM.UseVisualStyleBackColor = true;
			this.buttonPickROM.Click += new EventHandler(this.buttonPickROM_Click);
			// 
			// buttonPickPem
			// 
			this.buttonPickPem.AutoSize = true;
			this.buttonPickPem.Location = new Point(520, 83);
			this.buttonPickPem.Name = "buttonPickPem";
			this.buttonPickPem.Size = new Size(80, 27);
			this.buttonPickPem.TabIndex = 13;
			this.buttonPickPem.Text = "Pick Pem";
			this.buttonPickPem.UseVisualStyleBackColor = true;
			this.buttonPickPem.Click += new EventHandler(this.buttonPickPem_Click);
			// 
			// labelPk8
			// 
			this.labelPk8.AutoSize = true;
			this.labelPk8.Location = new Point(606, 59);
			this.labelPk8.Name = "labelPk8";
			this.labelPk8.Size = new Size(86, 16);
			this.labelPk8.TabIndex = 14;
			this.labelPk8.Text = ".pk8 filename";
			// 
			// labelPem
			// 
			this.labelPem.AutoSize = true;
			this.labelPem.Location = new Point(606, 87);
			this.labelPem.Name = "labelPem";
			this.labelPem.Size = new Size(91, 16);
			this.labelPem.TabIndex = 15;
			this.labelPem.Text = ".pem filename";
			// 
			// labelROMfilename
			// 
			this.labelROMfilename.AutoSize = true;
			this.labelROMfilename.Location = new Point(254, 63);
			this.labelROMfilename.Name = "labelROMfilename";
			this.labelROMfilename.Size = new Size(92, 16);
			this.labelROMfilename.TabIndex = 16;
			this.labelROMfilename.Text = "ROM filename";
			// 
			// labelGappFilename
			// 
			this.labelGappFilename.AutoSize = true;
			this.labelGappFilename.Location = new Point(254, 89);
			this.labelGappFilename.Name = "labelGappFilename";
			this.labelGappFilename.Size = new Size(93, 16);
			this.labelGappFilename.TabIndex = 17;
			this.labelGappFilename.Text = "gapp filename";
			// 
			// buttonSelectAll
			// 
			this.buttonSelectAll.AutoSize = true;
			this.buttonSelectAll.Location = new Point(22, 134);
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.Size = new Size(126, 30);
			this.buttonSelectAll.TabIndex = 18;
			this.buttonSelectAll.Text = "Select All Devices";
			this.buttonSelectAll.UseVisualStyleBackColor = true;
			this.buttonSelectAll.Click += new EventHandler(this.buttonSelectAll_Click);
			// 
			// buttonManualInstallWebview
			// 
			this.buttonManualInstallWebview.AutoSize = true;
			this.buttonManualInstallWebview.Location = new Point(520, 125);
			this.buttonManualInstallWebview.Name = "buttonManualInstallWebview";
			this.buttonManualInstallWebview.Size = new Size(129, 39);
			this.buttonManualInstallWebview.TabIndex = 19;
			this.buttonManualInstallWebview.Text = "Install Webview";
			this.buttonManualInstallWebview.UseVisualStyleBackColor = true;
			this.buttonManualInstallWebview.Click += new EventHandler(this.buttonManualInstallWebview_Click);
			// 
			// checkBoxMakeSettings
			// 
			this.checkBoxMakeSettings.AutoSize = true;
			this.checkBoxMakeSettings.Checked = true;
			this.checkBoxMakeSettings.CheckState = CheckState.Checked;
			this.checkBoxMakeSettings.Location = new Point(889, 136);
			this.checkBoxMakeSettings.Name = "checkBoxMakeSettings";
			this.checkBoxMakeSettings.Size = new Size(114, 20);
			this.checkBoxMakeSettings.TabIndex = 20;
			this.checkBoxMakeSettings.Text = "Make Settings";
			this.checkBoxMakeSettings.UseVisualStyleBackColor = true;
			// 
			// textBoxWebviewPackage
			// 
			this.textBoxWebviewPackage.Location = new Point(655, 135);
			this.textBoxWebviewPackage.Name = "textBoxWebviewPackage";
			this.textBoxWebviewPackage.Size = new Size(219, 22);
			this.textBoxWebviewPackage.TabIndex = 21;
			this.textBoxWebviewPackage.Text = "com.google.android.webview";
			// 
			// checkBoxRememberPC
			// 
			this.checkBoxRememberPC.AutoSize = true;
			this.checkBoxRememberPC.Checked = true;
			this.checkBoxRememberPC.CheckState = CheckState.Checked;
			this.checkBoxRememberPC.Location = new Point(714, 60);
			this.checkBoxRememberPC.Name = "checkBoxRememberPC";
			this.checkBoxRememberPC.Size = new Size(141, 20);
			this.checkBoxRememberPC.TabIndex = 22;
			this.checkBoxRememberPC.Text = "Remember this PC";
			this.checkBoxRememberPC.UseVisualStyleBackColor = true;
			// 
			// comboBoxDeviceCode
			// 
			this.comboBoxDeviceCode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDeviceCode.FormattingEnabled = true;
			this.comboBoxDeviceCode.Location = new Point(368, 57);
			this.comboBoxDeviceCode.Name = "comboBoxDeviceCode";
			this.comboBoxDeviceCode.Size = new Size(121, 24);
			this.comboBoxDeviceCode.TabIndex = 23;
			this.comboBoxDeviceCode.SelectedIndexChanged += new EventHandler(this.comboBoxDeviceCode_SelectedIndexChanged);
			// 
			// comboBoxAndroidVersion
			// 
			this.comboBoxAndroidVersion.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxAndroidVersion.FormattingEnabled = true;
			this.comboBoxAndroidVersion.Location = new Point(368, 87);
			this.comboBoxAndroidVersion.Name = "comboBoxAndroidVersion";
			this.comboBoxAndroidVersion.Size = new Size(121, 24);
			this.comboBoxAndroidVersion.TabIndex = 24;
			this.comboBoxAndroidVersion.SelectedIndexChanged += new EventHandler(this.comboBoxAndroidVersion_SelectedIndexChanged);
			// 
			// checkBoxInstallKernel
			// 
			this.checkBoxInstallKernel.AutoSize = true;
			this.checkBoxInstallKernel.Location = new Point(22, 110);
			this.checkBoxInstallKernel.Name = "checkBoxInstallKernel";
			this.checkBoxInstallKernel.Size = new Size(104, 20);
			this.checkBoxInstallKernel.TabIndex = 25;
			this.checkBoxInstallKernel.Text = "Install Kernel";
			this.checkBoxInstallKernel.UseVisualStyleBackColor = true;
			this.checkBoxInstallKernel.CheckedChanged += new EventHandler(this.checkBoxInstallKernel_CheckedChanged);
			// 
			// buttonPickKernel
			// 
			this.buttonPickKernel.Enabled = false;
			this.buttonPickKernel.Location = new Point(159, 113);
			this.buttonPickKernel.Name = "buttonPickKernel";
			this.buttonPickKernel.Size = new Size(91, 24);
			this.buttonPickKernel.TabIndex = 26;
			this.buttonPickKernel.Text = "Pick Kernel";
			this.buttonPickKernel.UseVisualStyleBackColor = true;
			this.buttonPickKernel.Click += new EventHandler(this.buttonPickKernel_Click);
			// 
			// labelKernelFilename
			// 
			this.labelKernelFilename.AutoSize = true;
			this.labelKernelFilename.Location = new Point(254, 117);
			this.labelKernelFilename.Name = "labelKernelFilename";
			this.labelKernelFilename.Size = new Size(0, 16);
			this.labelKernelFilename.TabIndex = 27;
			this.labelKernelFilename.Click += new EventHandler(this.labelKernelFilename_Click);
			// 
			// cbFormatData
			// 
			this.cbFormatData.AutoSize = true;
			this.cbFormatData.Location = new Point(1010, 136);
			this.cbFormatData.Name = "cbFormatData";
			this.cbFormatData.Size = new Size(103, 20);
			this.cbFormatData.TabIndex = 29;
			this.cbFormatData.Text = "Format Data";
			this.cbFormatData.UseVisualStyleBackColor = true;
			this.cbFormatData.CheckedChanged += new EventHandler(this.cbFormatData_CheckedChanged);
			// 
			// lblPickTwrp
			// 
			this.lblPickTwrp.AutoSize = true;
			this.lblPickTwrp.Location = new Point(254, 142);
			this.lblPickTwrp.Name = "lblPickTwrp";
			this.lblPickTwrp.Size = new Size(85, 16);
			this.lblPickTwrp.TabIndex = 17;
			this.lblPickTwrp.Text = "twrp filename";
			// 
			// btnPickTwrp
			// 
			this.btnPickTwrp.AutoSize = true;
			this.btnPickTwrp.Location = new Point(159, 137);
			this.btnPickTwrp.Name = "btnPickTwrp";
			this.btnPickTwrp.Size = new Size(90, 27);
			this.btnPickTwrp.TabIndex = 9;
			this.btnPickTwrp.Text = "Pick TWRP";
			this.btnPickTwrp.UseVisualStyleBackColor = true;
			this.btnPickTwrp.Click += new EventHandler(this.btnPickTwrp_Click);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new SizeF(120F, 120F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(1127, 573);
			this.Controls.Add(this.cbFormatData);
			this.Controls.Add(this.buttonInstallKernel);
			this.Controls.Add(this.labelKernelFilename);
			this.Controls.Add(this.buttonPickKernel);
			this.Controls.Add(this.checkBoxInstallKernel);
			this.Controls.Add(this.comboBoxAndroidVersion);
			this.Controls.Add(this.comboBoxDeviceCode);
			this.Controls.Add(this.buttonSelectAll);
			this.Controls.Add(this.textBoxWebviewPackage);
			this.Controls.Add(this.checkBoxRememberPC);
			this.Controls.Add(this.checkBoxMakeSettings);
			this.Controls.Add(this.buttonManualInstallWebview);
			this.Controls.Add(this.textBoxSSIDPassword);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelPem);
			this.Controls.Add(this.buttonPickPem);
			this.Controls.Add(this.textBoxSSID);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonPickPk8);
			this.Controls.Add(this.labelPk8);
			this.Controls.Add(this.buttonPickROM);
			this.Controls.Add(this.checkBoxInstallGapps);
			this.Controls.Add(this.btnPickTwrp);
			this.Controls.Add(this.buttonPickGapps);
			this.Controls.Add(this.checkBoxInstallROM);
			this.Controls.Add(this.dgvDevices);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblPickTwrp);
			this.Controls.Add(this.labelROMfilename);
			this.Controls.Add(this.labelGappFilename);
			this.Cursor = Cursors.Default;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmMain";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "SydaRio - ROM & GApps - v1.1";
			this.FormClosing += new FormClosingEventHandler(this.FrmMain_FormClosing);
			this.Load += new EventHandler(this.FrmMain_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((ISupportInitialize)(this.dgvDevices)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
