using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

// The device stand-in, the host's statics and the plug-in's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RuntimeDeployTool.Tests
{
    /// <summary>Loads the plug-in into the host stand-in once, as the host example does.</summary>
    internal static class TestHost
    {
        private static bool loaded;

        // The device stand-in (stubs/device/device.sh).
        public const string DeviceAddress = "127.0.0.1";
        public static readonly int DevicePort = int.Parse(Environment.GetEnvironmentVariable("DEVICE_PORT") ?? "2222");
        public static readonly string DeviceUser = Environment.GetEnvironmentVariable("DEVICE_USER") ?? "device";
        public static readonly string DevicePassword = Environment.GetEnvironmentVariable("DEVICE_PASSWORD") ?? "device-pw";
        public const string DeviceKeyFile = "/var/lib/rdt-device/id_rsa";

        public static void Load()
        {
            if (loaded)
                return;
            // The delivery folders, as the host example takes them: HOST_ROOT_FOLDER or /tmp/rdt-root.
            string root = Environment.GetEnvironmentVariable("HOST_ROOT_FOLDER") ?? "/tmp/rdt-root";
            System.IO.Directory.CreateDirectory(root);
            PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = root;
            PELTELOR.ElreVia.Host.Host.Load(typeof(MainEditor).Assembly);
            loaded = true;
        }

        /// <summary>
        /// Opens a new main editor as the host's default command does. The plug-in never drops the
        /// event subscribers of an editor (nor the static ones each editor adds again), so those of
        /// earlier editors are dropped first: each test sees the reactions of one editor only.
        /// </summary>
        public static MainEditor OpenEditor()
        {
            Load();
            foreach (var field in typeof(PELTELOR.ElreVia.RuntimeDeployTool.MessageService).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                (field.GetValue(null) as System.Collections.IList)?.Clear();
            PELTELOR.ElreVia.Host.Host.RunBatch("update", "Deploy Control SL");
            return (MainEditor)PELTELOR.ElreVia.Host.Host.Engine.MainFrame.ActiveView;
        }

        /// <summary>Opens a new editor, connects it to the device stand-in and gives the editor's tab of type T.</summary>
        public static T OpenConnected<T>(out MainEditor editor) where T : Control
        {
            editor = OpenEditor();
            Connect(editor);
            Assert.True(PELTELOR.ElreVia.RuntimeDeployTool.Device.DeviceManager.IsConnected);
            return Find<T>(editor).First();
        }

        /// <summary>Connects as a user does on the Communication tab: address, port, user, password, Connect.</summary>
        public static MainEditorTab_Communication Connect(MainEditor editor, string password = null)
        {
            var tab = Find<MainEditorTab_Communication>(editor).First();
            Get<TextBox>(tab, "tb_ipaddress").Text = DeviceAddress;
            Get<NumericUpDown>(tab, "num_port").Value = DevicePort;
            Get<TextBox>(tab, "tb_username").Text = DeviceUser;
            Get<TextBox>(tab, "tb_password").Text = password ?? DevicePassword;
            // Without xunit's context: it would wait for the connection's heartbeat (an async void
            // loop that ends only at disconnect) before the test could end. A window's context, as
            // in the program: AsyncHelper takes its scheduler from the first one it meets.
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                Call(tab, "connect");
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
            return tab;
        }

        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T found in Find<T>(child))
                    yield return found;
            }
        }

        /// <summary>A field of the target; a Type as target reads a static field.</summary>
        public static T Get<T>(object target, string field)
        {
            var type = target as Type ?? target.GetType();
            return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(target is Type ? null : target);
        }

        public static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Runs the action while a timer answers each modal dialog that opens (a message box or a
        /// form of the plug-in), as a user would, with the next answer: a DialogResult, or an
        /// Action&lt;Form&gt; that works the dialog itself. Returns the texts of the dialogs answered.
        /// </summary>
        public static List<string> Answering(Action action, params object[] answers)
        {
            var answered = new List<string>();
            var queue = new Queue<object>(answers);
            var before = Application.OpenForms.Cast<Form>().ToList();
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !before.Contains(f));
                    if (dialog == null || queue.Count == 0)
                        return;
                    before.Add(dialog);
                    // Mono's message box draws its text itself (field msgbox_text); forms have labels.
                    var text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dialog)
                        ?? string.Join(" ", Find<Label>(dialog).Select(l => l.Text));
                    answered.Add(dialog.Text + ": " + text);
                    var answer = queue.Dequeue();
                    if (answer is DialogResult)
                        dialog.DialogResult = (DialogResult)answer;
                    else // after the tick: Mono runs no timer tick while one is running, and the answer may open a dialog
                        dialog.BeginInvoke((Action)(() => ((Action<Form>)answer)(dialog)));
                };
                timer.Start();
                action();
            }
            return answered;
        }

        /// <summary>Answers a file dialog (Mono's) by typing the path and clicking its open button.</summary>
        public static Action<Form> ChooseFile(string path)
        {
            return dialog =>
            {
                // Mono's file dialog starts in the desktop folder and refuses every choice while it is missing.
                System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                Find<ComboBox>(dialog).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Find<Button>(dialog).First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            };
        }

        /// <summary>Runs commands as root on the device. Sudo gets the password itself: a sudo ticket does not reach a last command that bash runs in its own place.</summary>
        public static string Sudo(string commands)
        {
            return OnDevice("echo '" + DevicePassword + "' | sudo -S -p '' sh -c '" + commands + "' 2>&1");
        }

        /// <summary>Installs a package of a product's delivery folder on the device, outside the plug-in.</summary>
        public static void InstallOnDevice(string product, string file)
        {
            Load();
            Assert.Contains("Setting up", Sudo("dpkg -i \"" + System.IO.Path.Combine(PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder, product, "Delivery", file) + "\""));
        }

        /// <summary>The texts of the plug-in's messages while the action runs.</summary>
        public static List<string> MessagesDuring(Action action)
        {
            int before = PELTELOR.ElreVia.Host.Host.Messages.Messages.Count;
            action();
            return PELTELOR.ElreVia.Host.Host.Messages.Messages.Skip(before).Select(message => message.Text).ToList();
        }

        /// <summary>Runs a shell command on the device stand-in, outside the plug-in, to check its state.</summary>
        public static string OnDevice(string command)
        {
            using (var client = new Renci.SshNet.SshClient(DeviceAddress, DevicePort, DeviceUser, DevicePassword))
            {
                client.Connect();
                using (var cmd = client.RunCommand("echo '" + DevicePassword + "' | sudo -S -p '' true 2>/dev/null; " + command))
                    return cmd.Result;
            }
        }
    }
}
