/*
 * Runs the older Linux and CX9020 target commands as host batch calls against the SSH test device,
 * and reads the device's package state with dpkg over a separate SSH connection. Each package is
 * built locally with dpkg-deb in a fresh temp folder. A finally block purges the runtime, deletes
 * the same-named copies in the device's /tmp and deletes the local folder. The last test works
 * only on target objects, checking how login settings, the sudo prefix and the package folder come
 * from the options.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

namespace RuntimeDeployTool.Tests
{
    /// <summary>The older target commands, `update update_&lt;target&gt; &lt;user&gt; &lt;address&gt; &lt;password&gt; ...`.</summary>
    public class TargetTests
    {
        private static ICommand Run(string target, params string[] words)
        {
            string[] login = { "update", "update_" + target, TestHost.DeviceUser, TestHost.DeviceAddress + ":" + TestHost.DevicePort, TestHost.DevicePassword };
            ICommand command = null;
            // After an install a target offers the Edge Gateway when the delivery holds it: decline.
            TestHost.Answering(() => command = Host.RunBatch(login.Concat(words).ToArray()), DialogResult.No);
            return command;
        }

        /// <summary>Builds the runtime package "elreviacontrol" (a user cfg with one boot application) as the given file.</summary>
        private static string BuildPackage(string fileName)
        {
            // A GUID-named folder keeps repeated runs apart; CleanDevice deletes it through the
            // returned path's directory.
            string folder = Path.Combine(Path.GetTempPath(), "rdt-targets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "root", "DEBIAN"));
            Directory.CreateDirectory(Path.Combine(folder, "root", "etc", "elreviacontrol"));
            File.WriteAllText(Path.Combine(folder, "root", "DEBIAN", "control"),
                "Package: elreviacontrol\nVersion: 3.5.14.0\nArchitecture: all\nMaintainer: tests\nDescription: runtime of the target tests\n");
            File.WriteAllText(Path.Combine(folder, "root", "etc", "elreviacontrol", "ELREVIAControl_User.cfg"), "[CmpApp]\nApplication.1=TargetsApp\n");
            // With UseShellExecute false, dpkg-deb runs directly in the folder and packs root into
            // fileName there; waiting for it means the file exists on return.
            using (var build = Process.Start(new ProcessStartInfo("dpkg-deb", "--root-owner-group -b root " + fileName) { WorkingDirectory = folder, UseShellExecute = false }))
                build.WaitForExit();
            return Path.Combine(folder, fileName);
        }

        private static void CleanDevice(params string[] packages)
        {
            // The purge's output is discarded, so the rm runs even without the package; e.g. two
            // packages give rm -f /tmp/a.deb /tmp/b.deb.
            TestHost.OnDevice("sudo dpkg --purge elreviacontrol >/dev/null 2>&1; rm -f /tmp/" + string.Join(" /tmp/", packages.Select(Path.GetFileName)));
            foreach (string package in packages)
                Directory.Delete(Path.GetDirectoryName(package), true);
        }

        [Fact]
        public void LinuxTargetInstallsRemovesTheBootAppAndRemovesTheRuntimeByBatch()
        {
            TestHost.Load();
            string package = BuildPackage("elreviacontrol_3.5.14.0_amd64.deb");
            try
            {
                // dpkg -l marks an installed package with a line starting with ii.
                Assert.IsType<TargetLinuxSL>(Run("linux", "install", package));
                var view = Assert.IsType<TargetBaseView>(Host.Engine.MainFrame.ActiveView);
                Assert.IsType<MainEditor>(view.Control);
                Assert.StartsWith("ii", TestHost.OnDevice("dpkg -l elreviacontrol | grep elreviacontrol"));

                Run("linux", "remove_bootapp");
                // remove_bootapp comments the application line out with a leading semicolon; it
                // does not delete it.
                Assert.Equal(";Application.1=TargetsApp", TestHost.OnDevice("grep Application /etc/elreviacontrol/ELREVIAControl_User.cfg").Trim());

                Run("linux", "remove");
                Assert.Equal("", TestHost.OnDevice("dpkg -l elreviacontrol 2>/dev/null | grep ^ii"));
            }
            finally
            {
                CleanDevice(package);
            }
        }

        [Fact]
        public void InstallIsRefusedWithoutThePackageFileOrAPrerequisite()
        {
            TestHost.Load();
            // From 3.5.15 the Linux runtime needs the licence runtime of its Dependency folder; there is none.
            string licensed = BuildPackage("elreviacontrol_x64_linux_V3.5.15.0.deb");
            // The CX9020 runtime needs the Linux ARM runtime of the same version in that product's folder.
            string cx9020 = BuildPackage("elreviacontrol-device_3.5.14.0_armhf.deb");
            try
            {
                // Cleared so the list holds only the messages of these three installs, in order.
                Host.Messages.Messages.Clear();
                Run("linux", "install", "/nonexistent/elreviacontrol_3.5.14.0_amd64.deb");
                Run("linux", "install", licensed);
                Run("cx9020", "install", cx9020);

                // A missing file gives one message; each failed prerequisite gives its own message
                // and then the generic Error_InstallPrereqsFailed.
                Assert.Equal(new[] { Resources.Error_PkgSelectedNotFound, Resources.LinuxSL_WIBUSetupError, Resources.Error_InstallPrereqsFailed,
                        Resources.LinuxSL_CX9020_ARMSLSetupInconsistent, Resources.Error_InstallPrereqsFailed },
                    Host.Messages.Messages.Select(m => m.Text));
                Assert.Equal(Severity.FatalError, Host.Messages.Messages[1].Severity);
                Assert.Equal("", TestHost.OnDevice("dpkg -l elreviacontrol 2>/dev/null | grep ^ii"));
            }
            finally
            {
                CleanDevice(licensed, cx9020);
            }
        }

        [Fact]
        public void LoginSettingsAreKeptPerTargetInTheOptionsAndRootNeedsNoSudo()
        {
            TestHost.Load();
            var linux = (TargetBase)Host.RunBatch("update", "update_linux");
            var pi = (TargetBase)Host.RunBatch("update", "update_raspberry pi");

            linux.Login_Name = "root";
            linux.Login_IP = "10.1.2.3:2022";
            linux.Login_KeyFiles = new System.Collections.Generic.List<string> { "/keys/id_rsa" };
            // Setting the properties writes username and ipaddress at once under this target's own
            // HKCU subkey.
            IOptionKey linuxKey = Host.Options.GetRootKey(OptionRoot.HKCU).CreateSubKey(linux.OptionHelperSubkey);
            Assert.Equal(new object[] { "root", "10.1.2.3:2022" }, new[] { linuxKey["username"], linuxKey["ipaddress"] });
            // Another target keeps its own defaults, but the key files are one list for all targets.
            Assert.Equal(new[] { "pi", "192.168.xxx.yyy" }, new[] { pi.Login_Name, pi.Login_IP });
            Assert.Equal(new[] { "/keys/id_rsa" }, pi.Login_KeyFiles);

            // Root gets an empty prefix; other users get one that pipes the password to sudo -S,
            // quote and backslash escaped inside $'...'.
            Assert.Equal("", linux.Login_Sudo);
            pi.Login_Password = "a'b\\c";
            Assert.StartsWith(" echo $'a\\'b\\\\c' | sudo -p '' -S date", pi.Login_Sudo);

            // The package folder comes from the options only while that folder exists.
            string folder = Path.GetTempPath();
            // A folder that doesn't exist is not returned: the getter falls back to
            // Package_Directory_Default.
            linux.Package_Directory = "/nonexistent";
            Assert.Equal(linux.Package_Directory_Default, linux.Package_Directory);
            linux.Package_Directory = folder;
            Assert.Equal(folder, linux.Package_Directory);
            // The key files are shared by all targets, so they are reset for later tests.
            linux.Login_KeyFiles = null;
        }
    }
}
