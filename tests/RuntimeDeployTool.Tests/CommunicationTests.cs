/*
 * Exercises the Communication tab of an editor opened through TestHost against a reachable device:
 * connecting by password or key file, when the connect button is enabled, a failed login,
 * disconnecting, a lost session, reboot and the sudo prefix. Every test shares the static
 * DeviceManager session, so Dispose closes any session a test left open; without that, the next
 * test would start already connected. Controls are read by their field names through TestHost.Get,
 * and private click handlers are invoked through TestHost.Call, so renaming a control or handler
 * breaks these tests at run time rather than at compile time.
 */
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

namespace RuntimeDeployTool.Tests
{
    /// <summary>The Communication tab's jobs against the device stand-in.</summary>
    public class CommunicationTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own editor.
        /// </summary>
        private readonly MainEditor editor = TestHost.OpenEditor();

        public void Dispose()
        {
            // Disconnect runs only when a session is open; tests such as the wrong-password one
            // end without one.
            if (DeviceManager.IsConnected)
                DeviceManager.Disconnect();
        }

        [Fact]
        public void ConnectWithPasswordReadsAndShowsTheDeviceInformation()
        {
            // The returned Communication tab is the one whose status box and labels are checked
            // below.
            var tab = TestHost.Connect(editor);

            Assert.True(DeviceManager.IsConnected);
            Assert.Equal(Resources.Info_IsConnected, TestHost.Get<TextBox>(tab, "tb_Status").Text);
            // These values describe a 64-bit x86 debian device with SysV init, one dpkg package
            // manager, Python and a Docker container engine.
            DeviceInfo info = DeviceManager.DeviceInfo;
            Assert.Equal(Architecture.AMD64, info.DeviceArch);
            Assert.Contains(Architecture.AMD64, info.UserlandArchs);
            Assert.Equal("debian", info.Distribution);
            // The version is compared with what /etc/os-release on the device reports, so the test
            // does not depend on which release the device runs.
            Assert.Equal(TestHost.OnDevice(". /etc/os-release; echo $VERSION_ID").Trim(), info.DistVersion);
            Assert.Contains(InitProcessType.SysV, info.InitProcesses);
            Assert.Equal(PackageType.DPKG, Assert.Single(info.PackageManagers).PackageType);
            Assert.True(info.HasPython);
            Assert.Equal(ContainerEngine.Docker, info.ContainerEngine);
            Assert.Equal(Architecture.AMD64, info.ContainerArch);
            // The labels show the same information formatted for display: the architecture through
            // DeviceUtils.ArchToString and Python as Resources.Text_Yes.
            Assert.Equal(DeviceUtils.ArchToString(Architecture.AMD64), TestHost.Get<Label>(tab, "val_device_arch").Text);
            Assert.Equal("debian", TestHost.Get<Label>(tab, "val_dist").Text);
            Assert.Equal(Resources.Text_Yes, TestHost.Get<Label>(tab, "val_python").Text);
            Assert.Equal(info.PackageManagers[0].DisplayName, TestHost.Get<Label>(tab, "val_pckg_mgr").Text);
        }

        [Fact]
        public void TheConnectButtonFollowsTheUserNameTypedLast()
        {
            var tab = TestHost.Find<MainEditorTab_Communication>(editor).First();
            var connect = TestHost.Get<Button>(tab, "bt_connect");
            // The user name is cleared while the address and password are filled, so the button is
            // disabled only for the missing user name; typing the name last must enable it again.
            TestHost.Get<TextBox>(tab, "tb_username").Text = "";
            TestHost.Get<TextBox>(tab, "tb_ipaddress").Text = TestHost.DeviceAddress;
            TestHost.Get<TextBox>(tab, "tb_password").Text = TestHost.DevicePassword;
            Assert.False(connect.Enabled);

            TestHost.Get<TextBox>(tab, "tb_username").Text = TestHost.DeviceUser;
            Assert.True(connect.Enabled);
        }

        [Fact]
        public void AWrongPasswordEndsInAMessageAndNoConnection()
        {
            // Clearing the message list first ensures the Error found below comes from this
            // connect attempt and not from an earlier test.
            Host.Messages.Messages.Clear();

            TestHost.Connect(editor, "wrong");

            Assert.False(DeviceManager.IsConnected);
            Assert.Contains(Host.Messages.Messages, m => m.Severity == PELTELOR.ElreVia.Core.Messages.Severity.Error);
        }

        [Fact]
        public void KeyFilesAreAddedOnTheOptionsPageAndAKeyLogsIn()
        {
            // The stored key file list is reset so that the key added here is the only entry the
            // assertions expect.
            OptionControl.Login_KeyFileNames = null;
            var tab = TestHost.Find<MainEditorTab_Communication>(editor).First();

            // Add key: the host's options dialog with the plug-in's page; Add, choose the file, OK.
            TestHost.Answering(() => TestHost.Call(tab, "btn_choose_keyfile_Click", null, null),
                (System.Action<Form>)(options =>
                {
                    // Answering passes the options dialog opened by the handler to this callback;
                    // Add opens the file chooser that ChooseFile answers, and setting DialogResult
                    // to OK ends the modal dialog as if OK had been pressed.
                    TestHost.Call(TestHost.Find<OptionControl>(options).First(), "bt_Add_Click", null, null);
                    options.DialogResult = DialogResult.OK;
                }),
                TestHost.ChooseFile(TestHost.DeviceKeyFile));

            Assert.Equal(new[] { TestHost.DeviceKeyFile }, OptionControl.Login_KeyFileNames);
            var keys = TestHost.Get<ComboBox>(tab, "cb_sshkey");
            // The combo box shows the added key by its file name, id_rsa.
            Assert.Equal(new[] { "id_rsa" }, keys.Items.Cast<string>());

            // The key logs in: the password given is wrong.
            TestHost.Get<CheckBox>(tab, "cb_keybased").Checked = true;
            keys.SelectedIndex = 0;
            // A connect with a wrong password still succeeds, which proves that the login used the
            // selected key and not the password.
            TestHost.Connect(editor, "not-the-password");

            Assert.True(DeviceManager.IsConnected);
        }

        [Fact]
        public void DisconnectClosesTheSessionAndClearsTheDeviceInformation()
        {
            var tab = TestHost.Connect(editor);

            // The handler is called directly, and the assertions check that it both closes the
            // session and resets the tab.
            TestHost.Call(tab, "bt_disconnect_Click", null, null);

            Assert.False(DeviceManager.IsConnected);
            Assert.Equal(Resources.Info_IsNotConnected, TestHost.Get<TextBox>(tab, "tb_Status").Text);
            Assert.Equal("", TestHost.Get<Label>(tab, "val_dist").Text);
            // default(DeviceInfo) shows that the device information was reset on disconnect.
            Assert.Equal(default(DeviceInfo), DeviceManager.DeviceInfo);
        }

        [Fact]
        public void ALostConnectionDisconnectsAtTheNextCommand()
        {
            TestHost.Connect(editor);
            // The SSH client is taken from DeviceManager's private static field and disconnected
            // underneath it, so DeviceManager still believes the link is up.
            TestHost.Get<Renci.SshNet.SshClient>(typeof(DeviceManager), "sshClient").Disconnect();

            // Reading over the dead session must either fail or leave DeviceManager disconnected.
            Assert.False(DeviceManager.ReadDeviceInfo() && DeviceManager.IsConnected);
            // Running any command, here the shell no-op true, is what detects the lost session;
            // afterwards the device information must be cleared.
            DeviceManager.ExecuteCommands(new System.Collections.Generic.List<RemoteCommand> { new RemoteCommand { SSHCommand = "true" } });

            Assert.Equal(default(DeviceInfo), DeviceManager.DeviceInfo);
        }

        [Fact]
        public void RebootRunsTheRebootCommandOnTheDeviceAndDisconnects()
        {
            var tab = TestHost.Connect(editor);
            string before = TestHost.OnDevice("cat /tmp/rdt-device-power.log 2>/dev/null | wc -l");

            var asked = TestHost.Answering(() => TestHost.Call(tab, "bt_reboot_Click", null, null), DialogResult.Yes);

            Assert.Single(asked);
            Assert.NotEqual(before, TestHost.OnDevice("cat /tmp/rdt-device-power.log | wc -l"));
            Assert.EndsWith("shutdown -r now", TestHost.OnDevice("tail -n 1 /tmp/rdt-device-power.log").Trim());
            Assert.False(DeviceManager.IsConnected);
        }

        [Fact]
        public void SudoPrefixAnswersThePasswordExceptForRoot()
        {
            TestHost.Connect(editor);
            DeviceManager.Disconnect();
            // Password has no public setter, so reflection sets a value containing a quote and a
            // backslash to test the escaping.
            typeof(DeviceManager).GetProperty("Password").SetValue(null, @"it's \ok");

            // The password is placed in bash $'...' quoting with the quote escaped and the
            // backslash doubled, then piped to sudo -S with an empty prompt; a sudo date call with
            // all output dropped runs first, and the prefix ends in a second piped sudo that takes
            // the command appended after it.
            Assert.Equal(@" echo $'it\'s \\ok' | sudo -p '' -S date >/dev/null 2>&1; echo $'it\'s \\ok' | sudo -p '' -S", DeviceManager.Login_Sudo);
            DeviceManager.Username = "root";
            // For root the prefix must be empty.
            Assert.Equal("", DeviceManager.Login_Sudo);
            // The user name is restored because DeviceManager is static, and the next test would
            // otherwise log in as root.
            DeviceManager.Username = TestHost.DeviceUser;
        }
    }
}
