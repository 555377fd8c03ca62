using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The jobs sleep for real and share the working folder, PATH and PHONES: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValdeTra.Tests
{
    /// <summary>
    /// One thread with a message loop for the whole run, as Program.Main gives the window; every
    /// window is made and driven on it. Windows are left open, since their worker threads report
    /// to them after a job ends.
    /// </summary>
    static class UiThread
    {
        private static readonly Lazy<Control> marshal = new Lazy<Control>(Start);

        private static Control Start()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                var handle = control.Handle;
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                }
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        public static T Run<T>(Func<T> func) => (T)marshal.Value.Invoke(func);

        public static void Run(Action action) => marshal.Value.Invoke(action);

        /// <summary>Queues the action and returns at once, as for a click that opens a modal box.</summary>
        public static void Post(Action action) => marshal.Value.BeginInvoke(action);

        public static void WaitFor(Func<bool> condition, int seconds, Func<string> seen)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new Xunit.Sdk.XunitException($"not within {seconds} s; seen: {seen()}");
                }
                Thread.Sleep(200);
            }
        }
    }

    /// <summary>FrmMain shown on the UI thread, driven through its own controls.</summary>
    sealed class Window
    {
        public readonly FrmMain Form = UiThread.Run(() =>
        {
            var form = new FrmMain();
            form.Show();
            return form;
        });

        public T Get<T>(string name) where T : Control => UiThread.Run(() => (T)Form.Controls.Find(name, true).Single());

        public bool Enabled(string name) => UiThread.Run(() => Get<Control>(name).Enabled);

        public void Click(string button) => UiThread.Run(() => Get<Button>(button).PerformClick());

        public void Check(string checkBox, bool value) => UiThread.Run(() => Get<CheckBox>(checkBox).Checked = value);

        /// <summary>What a pick dialog or a text box would set.</summary>
        public void Set(string field, object value) => UiThread.Run(() => FieldInfo(field).SetValue(Form, value));

        public object Field(string field) => UiThread.Run(() => FieldInfo(field).GetValue(Form));

        private static FieldInfo FieldInfo(string name) => typeof(FrmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

        public string Cell(string deviceId, string column) => UiThread.Run(() =>
        {
            var row = Grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => deviceId.Equals(r.Cells["cl_Id"].Value));
            return row?.Cells[column].Value?.ToString();
        });

        private DataGridView Grid => Get<DataGridView>("dgvDevices");

        /// <summary>A mouse press on the phone's row.</summary>
        public void ClickRow(string deviceId) => UiThread.Run(() =>
        {
            var row = Grid.Rows.Cast<DataGridViewRow>().Single(r => deviceId.Equals(r.Cells["cl_Id"].Value)).Index;
            var press = new DataGridViewCellMouseEventArgs(2, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            typeof(DataGridView).GetMethod("OnCellMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid, new object[] { press });
        });

        public void Load()
        {
            Click("btnLoad");
        }

        /// <summary>Waits, with a bound, for the row's progress text.</summary>
        public void WaitProgress(string deviceId, string text, int seconds)
        {
            UiThread.WaitFor(() => Cell(deviceId, "cl_Progress") == text, seconds, () => Cell(deviceId, "cl_Progress"));
        }

        public void WaitEnabled(string name, int seconds)
        {
            UiThread.WaitFor(() => Enabled(name), seconds, () => name + " disabled");
        }
    }

    /// <summary>
    /// Stand-in phones in a temporary PHONES folder, with stubs/ first on PATH as the README's start
    /// command has it. Deleting the folder ends any stand-in still waiting for a phone.
    /// </summary>
    sealed class Phones : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "phones-" + Guid.NewGuid().ToString("N"));

        static Phones()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "adb")))
            {
                dir = dir.Parent;
            }
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(dir.FullName, "stubs") + Path.PathSeparator + path);
        }

        public Phones()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("PHONES", Dir);
        }

        /// <summary>A new phone with a serial of the given length; its family follows from that.</summary>
        public string Add(int serialLength, string mode, params string[] props)
        {
            var serial = Guid.NewGuid().ToString("N").Substring(0, serialLength);
            Directory.CreateDirectory(Fs(serial, "sdcard"));
            File.WriteAllText(Path.Combine(Dir, serial, "mode"), mode + "\n");
            File.WriteAllText(Path.Combine(Dir, serial, "props"), string.Join("\n", props) + "\n");
            return serial;
        }

        public string Fs(string serial, string path) => Path.Combine(Dir, serial, "fs", path);

        public string Read(string serial, string name)
        {
            var path = Path.Combine(Dir, serial, name);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public string Mode(string serial) => Read(serial, "mode").Trim();

        public string Log(string serial) => Read(serial, "log");

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    static class Files
    {
        public static string Temp(string name, string content = "")
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>A zip with the given entries: name, content, name, content...</summary>
        public static string Zip(string path, params string[] entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }
            return path;
        }

        /// <summary>An APK whose AndroidManifest.xml is plain XML.</summary>
        public static string Apk(string path, string package, string version)
        {
            return Zip(path, "AndroidManifest.xml", $"<manifest package=\"{package}\" android:versionName=\"{version}\"/>");
        }
    }
}
