using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;
using static RuntimeDeployTool.Tests.TestHost;

namespace RuntimeDeployTool.Tests
{
    /// <summary>
    /// The services part of the Operation tab against the device stand-in, with the packages
    /// of stubs/delivery/make-delivery.sh, installed on the device behind the licence-runtime check
    /// (dpkg). Each test removes what it installed, also when it fails.
    /// </summary>
    public class OperationTests : IDisposable
    {
        /// <summary>
        /// These names are the grid's first column and also the delivery folder names that
        /// InstallOnDevice joins under RootFolder, so they must match both.
        /// </summary>
        private const string EdgeName = "ELREVIA Edge Gateway for Linux";
        private const string RuntimeName = "ELREVIA Control for Linux SL";
        private const string LicenseServerName = "ELREVIA LicenseServer for Linux SL";

        /// <summary>
        /// Set only by OpenAndConnect; Services, Select and Click read it, so every test that uses
        /// them must connect first.
        /// </summary>
        private MainEditorTab_Operation tab;

        /// <summary>
        /// xUnit calls this after each test, pass or fail.
        /// </summary>
        public void Dispose()
        {
            DeviceManager.Disconnect();
            // All three packages are purged whichever one the test installed. The folders are
            // removed too, because tests write files there outside the package, such as
            // Gateway_User.cfg.
            Sudo("dpkg --purge elreviaedge elreviacontrol elrevialicenseserver; rm -rf /etc/elreviaedge /etc/elreviacontrol /etc/elrevialicenseserver");
        }

        private void OpenAndConnect()
        {
            // OpenConnected already asserts that the device manager is connected; the editor
            // itself is not needed here, so it is discarded.
            tab = TestHost.OpenConnected<MainEditorTab_Operation>(out _);
        }

        /// <summary>The services grid: product and state.</summary>
        private string[] Services()
        {
            // Each row becomes "product: state" from cells 0 and 1, e.g. EdgeName + ": " +
            // Resources.ProductState_Running, which the tests compare as whole arrays.
            return TestHost.Get<DataGridView>(tab, "dgv_packages").Rows.Cast<DataGridViewRow>()
                .Select(row => row.Cells[0].Value + ": " + row.Cells[1].Value).ToArray();
        }

        /// <summary>Clicks a product's row.</summary>
        private void Select(string product)
        {
            var grid = TestHost.Get<DataGridView>(tab, "dgv_packages");
            // First throws when no row carries the product, which fails the test at this point
            // rather than at a later assertion.
            var row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value.Equals(product));
            // The handler gets column 0 and the row's own index, as a click on that row's first
            // cell would.
            TestHost.Call(tab, "dgv_packages_CellClick", grid, new DataGridViewCellEventArgs(0, row.Index));
        }

        /// <summary>Clicks a button of the tab's actions, which the selected product wired.</summary>
        private void Click(string button)
        {
            // Raises the button's Click event through its protected OnClick method, so the
            // handlers the selected product wired run at once on the test thread.
            TestHost.Call(TestHost.Get<Button>(tab, button), "OnClick", EventArgs.Empty);
        }

        [Fact]
        public void StartAndStopServices_SelectedAndAll_StateShown()
        {
            // The package's install starts its service, so the grid shows it running straight
            // after connecting.
            InstallOnDevice(EdgeName, "elreviaedge_4.9.0.0_amd64.deb");
            OpenAndConnect();
            Assert.Equal(new[] { EdgeName + ": " + Resources.ProductState_Running }, Services());

            Select(EdgeName);
            // Handlers are invoked directly with a null sender; the tab uses the grid's selection,
            // not the sender.
            TestHost.Call(tab, "ts_pckg_stop_selected_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { EdgeName + ": " + Resources.ProductState_Stopped }, Services());
            // The device's own init script confirms the state, independently of what the grid
            // claims.
            Assert.Equal("elreviaedge not running\n", TestHost.OnDevice("/etc/init.d/elreviaedge status"));

            TestHost.Call(tab, "ts_start_all_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { EdgeName + ": " + Resources.ProductState_Running }, Services());
            Assert.Equal("elreviaedge running\n", TestHost.OnDevice("/etc/init.d/elreviaedge status"));

            TestHost.Call(tab, "ts_stop_all_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { EdgeName + ": " + Resources.ProductState_Stopped }, Services());
            // Selected again before the per-product start, as in the stop step above.
            Select(EdgeName);
            TestHost.Call(tab, "ts_pckg_start_selected_Click", null, EventArgs.Empty);
            Assert.Equal("elreviaedge running\n", TestHost.OnDevice("/etc/init.d/elreviaedge status"));
        }

        [Fact]
        public void RemoveTheBootApplication_CommentsItOutAndRestartsTheRuntime()
        {
            // This product's package sits in a linux subfolder of its delivery folder.
            InstallOnDevice(RuntimeName, "linux/elreviacontrol_4.9.0.0_amd64.deb");
            OpenAndConnect();
            Select(RuntimeName);

            // MessagesDuring returns only the messages added while the click ran, so earlier
            // tests' messages do not count.
            var messages = MessagesDuring(() => Click("bt_remove_bootapp"));

            Assert.Contains(Resources.Success_DisableApp, messages);
            // The application line stays in the file but is commented out with a leading
            // semicolon.
            Assert.Contains("\n;Application.1=Application\n", TestHost.OnDevice("cat /etc/elreviacontrol/ELREVIAControl.cfg"));
            Assert.Equal("elreviacontrol running\n", TestHost.OnDevice("/etc/init.d/elreviacontrol status"));
            // Stopped before, started after.
            Assert.Matches("stopped\n.*started\n$", TestHost.OnDevice("tail -n 2 /var/opt/elrevia/elreviacontrol.log"));
        }

        [Fact]
        public void ViewTheLogs_RefreshShowsTheLogAsItIsNow()
        {
            InstallOnDevice(EdgeName, "elreviaedge_4.9.0.0_amd64.deb");
            OpenAndConnect();
            Select(EdgeName);
            string shown = null, refreshed = null;

            // The handler opens the log form modally. The Action<Form> then reads the text, stops
            // the service outside the plug-in, refreshes and closes the form, and only that Close
            // lets the Call return.
            TestHost.Answering(() => TestHost.Call(tab, "bt_open_runtimelog_Click", null, EventArgs.Empty), (Action<Form>)(logs =>
            {
                shown = TestHost.Get<RichTextBox>(logs, "tb_log").Text;
                Sudo("/etc/init.d/elreviaedge stop");
                TestHost.Call(logs, "bt_refresh_Click", null, EventArgs.Empty);
                refreshed = TestHost.Get<RichTextBox>(logs, "tb_log").Text;
                logs.Close();
            }));

            Assert.Matches("^[-0-9: ]+ elreviaedge 4.9.0.0 started$", shown);
            // After the refresh the log has exactly two lines, the stop line added by the Sudo
            // call inside the dialog.
            Assert.Matches("^[-0-9: ]+ elreviaedge 4.9.0.0 started\n[-0-9: ]+ elreviaedge 4.9.0.0 stopped$", refreshed);
        }

        [Fact]
        public void OpenWebManagement_StartsExplorerWithTheDevicesUrl()
        {
            InstallOnDevice(LicenseServerName, "elrevialicenseserver_4.9.0.0_amd64.deb");
            // Windows' explorer, as the plug-in starts it: here one that notes the URL it was given.
            string folder = Path.Combine(Path.GetTempPath(), "rdt-op-explorer"), path = Environment.GetEnvironmentVariable("PATH");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "explorer"), "#!/bin/sh\necho \"$@\" > " + folder + "/url\n");
            System.Diagnostics.Process.Start("chmod", "+x " + folder + "/explorer").WaitForExit();
            // Prepending the folder makes a bare "explorer" resolve to the script rather than to
            // anything else on PATH.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                OpenAndConnect();
                Select(LicenseServerName);

                Click("bt_open_wbm");

                // The process may still be running when the click returns, so the test waits for
                // its file for at most 50 × 100 ms = 5 s.
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "url")); i++)
                    System.Threading.Thread.Sleep(100);
                // The script's echo adds the trailing newline.
                Assert.Equal("https://127.0.0.1:9090/elrevia_wbm/elrevia_wbm\n", File.ReadAllText(Path.Combine(folder, "url")));
            }
            finally
            {
                // PATH is restored and the folder removed even when an assertion fails, since
                // later tests share this process.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SettingsOfAStoppedProductAreSavedToTheDeviceAndReadBack()
        {
            InstallOnDevice(EdgeName, "elreviaedge_4.9.0.0_amd64.deb");
            OpenAndConnect();
            var grid = TestHost.Get<PropertyGrid>(tab, "pg_settings");
            Select(EdgeName);
            // Settings of a running product cannot be edited; after the stop, selecting the row
            // again enables the grid.
            Assert.False(grid.Enabled); // running
            TestHost.Call(tab, "ts_pckg_stop_selected_Click", null, EventArgs.Empty);
            Select(EdgeName);
            Assert.True(grid.Enabled);
            var save = TestHost.Get<Button>(tab, "bt_save_config");
            // Save stays disabled until a property changes.
            Assert.False(save.Enabled);

            // A user configuration without the gateway section: the setting goes to the base file.
            Sudo("echo \"[CmpApp]\" > /etc/elreviaedge/Gateway_User.cfg");
            // The selected object's type is not named here, so the property is set by reflection,
            // which enables Save as the assertion shows.
            grid.SelectedObject.GetType().GetProperty("StartInMaintenanceMode").SetValue(grid.SelectedObject, true);
            Assert.True(save.Enabled);
            TestHost.Call(tab, "bt_save_config_Click", null, EventArgs.Empty);

            // The boolean true is written as 1 in the base file's gateway section.
            Assert.Equal("[CmpEdgeGateway]\nMaintenanceMode=1\n", TestHost.OnDevice("cat /etc/elreviaedge/Gateway.cfg"));
            // The list was refreshed, the selection kept and the settings read back from the device.
            Assert.True((bool)grid.SelectedObject.GetType().GetProperty("StartInMaintenanceMode").GetValue(grid.SelectedObject));
            Assert.False(save.Enabled);
        }

        [Fact]
        public void SettingsOfProductsThatDoNotMatchThisDevice_TheirOwnPathsSaveAndReadBack()
        {
            // The target visualisation (systemd only), the safe time provider (x86 devices only) and
            // the Raspberry Pi runtime (by its cpuinfo model) are never listed here; their settings go
            // the tab's way: GetEditableProperties, Save.
            Sudo("mkdir -p /etc/elreviavisualization /opt/elreviasafetimeprovider/scripts; "
                + "printf \"[CmpVisu]\\nVisuClient.VisuAppName=App\\n\" > /etc/elreviavisualization/ELREVIAVisualizationTV.cfg; "
                // It saves without sudo: the login user writes the file.
                + "chown -R " + TestHost.DeviceUser + " /etc/elreviavisualization; "
                + "printf \"TARGET_IP=10.0.0.5\\nCYCLETIME=5\\n\" > /opt/elreviasafetimeprovider/scripts/init-vars; "
                + "mkdir -p /etc/elreviacontrol; printf \"[CmpRasPi]\\nArchitecture=armv7l\\n\" > /etc/elreviacontrol/ELREVIAControl_User.cfg; "
                + "touch /lib/ld-linux-armhf.so.3");
            // The finally removes files that Dispose's purge and rm do not cover.
            try
            {
                OpenAndConnect();
                string root = ComponentManager.Singleton.RootFolder;
                // The callback that reports the enabled state is ignored here.
                var visu = (TargetVisualizationProperties)new TargetVisualization(root).GetEditableProperties(enabled => { });
                Assert.Equal("App", visu.ApplicationName);
                visu.HostName = "plc";
                visu.ElreviaUser = "user";
                visu.ElreviaPassword = "pw";
                Assert.True(visu.Save());
                // The host is written with \00 after each character (plc becomes p\00l\00c\00),
                // new keys go around the existing one, and there is no trailing newline.
                Assert.Equal("[CmpVisu]\nCommunication.PlcNameDest=p\\00l\\00c\\00\nCredentials.UserName=user\nVisuClient.VisuAppName=App\nCredentials.Password=pw",
                    TestHost.OnDevice("cat /etc/elreviavisualization/ELREVIAVisualizationTV.cfg"));
                visu = (TargetVisualizationProperties)new TargetVisualization(root).GetEditableProperties(enabled => { });
                Assert.Equal(new[] { "plc", "user", "pw", "App" }, new[] { visu.HostName, visu.ElreviaUser, visu.ElreviaPassword, visu.ApplicationName });

                // SysV is chosen so the settings land in the init-vars file checked below.
                var timeProvider = new LinuxSafeTimeproviderSL(root) { InitProcessType = InitProcessType.SysV };
                var times = (SafeTimeProviderProperties)timeProvider.GetEditableProperties(enabled => { });
                Assert.Equal("10.0.0.5", times.TargetIP);
                Assert.Equal(5, times.Cycletime);
                times.Cycletime = 7;
                times.Redundancy = true;
                Assert.True(times.Save());
                // The two existing keys are edited in place; the keys the file lacked are appended
                // after them, with booleans written as True or False.
                Assert.Equal("TARGET_IP=10.0.0.5\nCYCLETIME=7\nTARGET_PORT=60000\nPIN_CPU=0\nPRIORITY=55\nREDUNDANCY=True\nSYSLOG=False\nDEBUG=False\nSTAT_PRINT_TIME=60",
                    TestHost.OnDevice("cat /opt/elreviasafetimeprovider/scripts/init-vars"));
                times = (SafeTimeProviderProperties)timeProvider.GetEditableProperties(enabled => { });
                Assert.Equal(7, times.Cycletime);
                Assert.True(times.Redundancy);

                // An ARM user space with its loader: the architecture the device has is valid.
                var pi = (RaspberryProperties)new RaspberryPi(root).GetEditableProperties(enabled => { });
                Assert.Equal("armv7l", pi.Arch);
                // An empty error text is what makes the architecture count as valid.
                Assert.Equal("", pi.GetErrorProviderText());
            }
            finally
            {
                Sudo("rm -rf /etc/elreviavisualization /opt/elreviasafetimeprovider /lib/ld-linux-armhf.so.3");
            }
        }

        [Fact]
        public void AServiceThatDoesNotStartIsReported_ItStaysStopped()
        {
            // The licence server's service is the licence runtime's, which this device lacks.
            InstallOnDevice(LicenseServerName, "elrevialicenseserver_4.9.0.0_amd64.deb");
            OpenAndConnect();
            Select(LicenseServerName);

            var messages = MessagesDuring(() => TestHost.Call(tab, "ts_pckg_start_selected_Click", null, EventArgs.Empty));

            // The message is Error_ErrorStart formatted with the product's display name.
            Assert.Contains(string.Format(Resources.Error_ErrorStart, LicenseServerName), messages);
            Assert.Equal(new[] { LicenseServerName + ": " + Resources.ProductState_Stopped }, Services());
            // The editor's busy flag is cleared even after a failed start.
            Assert.False(MainEditor.AsyncInProgress);
        }

        [Fact]
        public void SysVStatesAreReadFromTheStatusOutputByTheProductsIdentifiers()
        {
            InstallOnDevice(EdgeName, "elreviaedge_4.9.0.0_amd64.deb");
            OpenAndConnect();
            // The two strings are the lines the init script's status prints when running and when
            // stopped.
            var edge = new SysVInit("elreviaedge running", "elreviaedge not running");

            Assert.True(edge.Stop("elreviaedge", true));
            Assert.False(edge.IsRunning("elreviaedge", true));
            Assert.True(edge.Start("elreviaedge", true));
            Assert.True(edge.IsRunning("elreviaedge", true));
            // Identifiers that the status never prints: started, but not seen to run.
            Assert.False(new SysVInit("elreviacontrol running", "elreviacontrol not running").Start("elreviaedge", true));
            // Empty identifiers (the licence runtime's): the status' exit code alone.
            Sudo("/etc/init.d/elreviaedge stop");
            Assert.True(new SysVInit("", "").IsRunning("elreviaedge", true));
            // No init script: neither starts nor stops.
            Assert.False(edge.Start("elreviaedge-none", true));
            Assert.False(edge.Stop("elreviaedge-none", true));
        }

        [Fact]
        public void SettingLinesAreEdited_SystemdUnderService_InitVarsInPlace()
        {
            // The existing CYCLETIME is rewritten in place, while TARGET_IP, which is new, goes
            // directly under the [Service] header, ahead of CYCLETIME.
            var unit = new List<string> { "[Unit]", "Description=x", "[Service]", "Environment=CYCLETIME=3", "ExecStart=/x" };
            SafeTimeProviderUtil.UpdateSystemdVariable(unit, 5, "CYCLETIME");
            SafeTimeProviderUtil.UpdateSystemdVariable(unit, "10.0.0.1", "TARGET_IP");
            Assert.Equal(new[] { "[Unit]", "Description=x", "[Service]", "Environment=TARGET_IP=10.0.0.1", "Environment=CYCLETIME=5", "ExecStart=/x" }, unit);
            var bare = new List<string>();
            // A list with no [Service] section gets the header first; true is written as True.
            SafeTimeProviderUtil.UpdateSystemdVariable(bare, true, "DEBUG");
            Assert.Equal(new[] { "[Service]", "Environment=DEBUG=True" }, bare);

            // The comment line is left alone even though it mentions CYCLETIME; PIN_CPU, which is
            // missing, is appended at the end.
            var vars = new List<string> { "# CYCLETIME in ms", "CYCLETIME=3", "PRIORITY=55" };
            SafeTimeProviderUtil.UpdateInitVarsSetting(vars, 4, "CYCLETIME");
            SafeTimeProviderUtil.UpdateInitVarsSetting(vars, 1, "PIN_CPU");
            Assert.Equal(new[] { "# CYCLETIME in ms", "CYCLETIME=4", "PRIORITY=55", "PIN_CPU=1" }, vars);
        }

        [Fact]
        public void VisuSettingLines_HostIsPadded_ObfuscatedPasswordKeptUnlessChanged_RequestOnStartDeletesThem()
        {
            var lines = new List<string> { "[CmpVisu]", "Communication.PlcNameDest=a\\00b\\00", "Credentials.Obfuscated=xyz", "VisuClient.VisuAppName=App=1" };
            // The \00 padding is stripped (a\00b\00 gives ab), a missing user gives "", the app
            // value keeps everything after the first '=' (App=1), and the password comes from the
            // credential line, which sets the flag.
            TargetVisuUtils.ExtractVisuSettings(lines, out bool obfuscated, out string host, out string user, out string app, out string password);
            Assert.Equal(new[] { "ab", "", "App=1", "xyz" }, new[] { host, user, app, password });
            Assert.True(obfuscated);

            // With the password unchanged, the existing credential line is kept but moved to the
            // end, after the host, user and app lines.
            TargetVisuUtils.UpdateSettingLines(lines, app, password, "u", "cd", false, false, obfuscated);
            Assert.Equal(new[] { "[CmpVisu]", "Communication.PlcNameDest=c\\00d\\00", "Credentials.UserName=u", "VisuClient.VisuAppName=App=1", "Credentials.Obfuscated=xyz" }, lines);
            // With the password marked as changed, that credential line gives way to a plain
            // Credentials.Password line.
            TargetVisuUtils.UpdateSettingLines(lines, app, "new", "u", "cd", false, true, obfuscated);
            Assert.Equal("Credentials.Password=new", lines.Last());
            Assert.DoesNotContain(lines, line => line.StartsWith("Credentials.Obfuscated"));

            // With the first flag set, every setting line goes and only the section header is
            // left.
            TargetVisuUtils.UpdateSettingLines(lines, app, "new", "u", "cd", true, false, false);
            Assert.Equal(new[] { "[CmpVisu]" }, lines);
        }
    }
}
