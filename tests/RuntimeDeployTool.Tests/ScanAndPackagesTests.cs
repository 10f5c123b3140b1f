/*
 * Tests the Communication tab's scan dialog, the neighbour table reader and the additional
 * packages dialog. The namespace tests run in two stages. Run normally, each one creates the
 * namespace with scan-netns.sh, reruns itself inside it through dotnet test with
 * RDT_SCAN_TEST_HOST set, and asserts only that this inner run passed. Inside the namespace,
 * RunInsideNamespace returns false and the real checks run. The package tests build .deb files
 * with dpkg-deb, install them on the connected device and purge them in finally. Run also serves
 * the probe in NamespaceFactAttribute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

namespace RuntimeDeployTool.Tests
{
    /// <summary>
    /// A fact that needs a network namespace (scan-netns.sh); skipped, with the reason, where this
    /// machine cannot make one.
    /// </summary>
    public sealed class NamespaceFactAttribute : FactAttribute
    {
        /// <summary>
        /// Runs when xUnit builds the attribute: ip must exist and unshare --net must succeed;
        /// otherwise Skip carries the probe's output, so the test is reported as skipped with the
        /// reason.
        /// </summary>
        public NamespaceFactAttribute()
        {
            var probe = ScanAndPackagesTests.Run("bash", "-c \"command -v ip >/dev/null && unshare --net true\"");
            if (probe.Key != 0)
                Skip = "No network namespace can be made here (needs root and iproute2), so the scan cannot run apart from this machine's network: " + probe.Value;
        }
    }

    /// <summary>Communication tab: scan for devices and the additional packages dialog.</summary>
    public class ScanAndPackagesTests
    {
        // Given by the outer run to the run inside the namespace rdt-scan: "<address> <MAC>" of the test host.
        private static readonly string TestHostInNamespace = Environment.GetEnvironmentVariable("RDT_SCAN_TEST_HOST");
        /// <summary>
        /// The test assembly's folder, where scan-netns.sh and the test DLL are looked up.
        /// </summary>
        private static readonly string TestDirectory = AppDomain.CurrentDomain.BaseDirectory;

        [NamespaceFact]
        public void ScanListsTheTestHostAndOkWritesItsAddress()
        {
            // Outside the namespace this call runs the whole test inside it and returns true, so
            // the outer run stops here.
            if (RunInsideNamespace())
                return;
            // host[0] is the address and host[1] the MAC, both passed on by the outer run.
            string[] host = TestHostInNamespace.Split(' ');
            var tab = TestHost.Find<MainEditorTab_Communication>(TestHost.OpenEditor()).First();
            var listed = new List<string>();

            // The scan handler shows the scan dialog modally, and this callback works on it while
            // it is open.
            TestHost.Answering(() => TestHost.Call(tab, "bt_scan_Click", null, null), (Action<Form>)(dialog =>
            {
                // The scan has ended when the form is enabled again and its thread is gone.
                for (var end = DateTime.Now.AddMinutes(1); DateTime.Now < end && !(dialog.Enabled
                    && TestHost.Get<object>(dialog, "callback") != null && TestHost.Get<Thread>(dialog, "workThread") == null);)
                {
                    // DoEvents lets the dialog's updates run while the scan is awaited; the loop
                    // gives up after one minute.
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                var entries = TestHost.Get<ListView>(dialog, "lv_ScanEntries");
                // Each entry is kept as "address MAC"; the MAC is compared in uppercase.
                listed.AddRange(entries.Items.Cast<ListViewItem>().Select(item => item.SubItems[0].Text + " " + item.SubItems[1].Text));
                foreach (ListViewItem item in entries.Items)
                    item.Selected = item.Text == host[0];
                // With the host's row selected, OK must copy its address into the tab's address
                // box.
                TestHost.Call(dialog, "bt_OK_Click", null, null);
            }));

            Assert.Contains(host[0] + " " + host[1].ToUpperInvariant(), listed);
            Assert.Equal(host[0], TestHost.Get<TextBox>(tab, "tb_ipaddress").Text);
        }

        [NamespaceFact]
        public void ReadIpNetTableFiltersByMacPrefixBeforeIpPrefixAndElseDropsEmptyMacs()
        {
            if (RunInsideNamespace())
                return;
            // Three neighbours in 10.213.77.x: an ordinary MAC, the broadcast MAC and a MAC of all
            // zeros.
            foreach (var neighbour in new[] { "10.213.77.10 02:00:0a:d5:4d:0a", "10.213.77.11 ff:ff:ff:ff:ff:ff", "10.213.77.12 00:00:00:00:00:00" })
            {
                var parts = neighbour.Split(' ');
                // replace adds or overwrites the entry, and nud permanent keeps it from expiring
                // during the test.
                Assert.Equal(0, Run("ip", $"neigh replace {parts[0]} lladdr {parts[1]} dev rdt-scan0 nud permanent").Key);
            }
            var iphlp = new IPHLPAPI();
            Func<string, string, string> read = (mac, ip) => string.Join(" ", iphlp.ReadIpNetTable(mac, ip)
                .Select(IPHLPAPI.GetIPFromIPTableEntry).Where(address => address.StartsWith("10.213.77.1")).OrderBy(address => address));

            // Without filters only .10 is kept. A MAC prefix filter takes precedence over the
            // address filter and is matched case-insensitively; an address prefix alone keeps all
            // three entries.
            Assert.Equal("10.213.77.10", read("", ""));
            Assert.Equal("10.213.77.10", read("02:00:0A", "10.213.77.12"));
            Assert.Equal("10.213.77.11", read("ff:FF", ""));
            Assert.Equal("10.213.77.10 10.213.77.11 10.213.77.12", read("", "10.213.77.1"));
            // The MAC is read back in uppercase, colon-separated form.
            Assert.Equal("02:00:0A:D5:4D:0A", iphlp.ReadIpNetTable("", "10.213.77.10").Select(IPHLPAPI.GetMacFromIPTableEntry).Single());
        }

        [Fact]
        public void ScanListHidesMulticastAddressesAndFiltersByAddressOrMac()
        {
            TestHost.Load();
            using (var dialog = new ScanDialog(Resources.ScanDialog_Title))
            {
                // The dialog's private row list is filled directly, so no real scan runs.
                var rows = TestHost.Get<List<IPHLPAPI.MIB_IPNETROW>>(dialog, "liArpEntries");
                rows.Add(Row("192.168.5.20", 0x02, 0xAB));
                rows.Add(Row("192.168.5.21", 0x02, 0xCD));
                rows.Add(Row("224.0.0.251", 0x01, 0x00));
                var filter = TestHost.Get<TextBox>(dialog, "txt_filter");
                Func<string, string> listed = text =>
                {
                    filter.Text = text;
                    // UpdateScanEntries is private and rebuilds the list from the rows and the
                    // filter text.
                    TestHost.Call(dialog, "UpdateScanEntries");
                    return string.Join(" ", TestHost.Get<ListView>(dialog, "lv_ScanEntries").Items.Cast<ListViewItem>().Select(item => item.Text));
                };

                Assert.Equal("192.168.5.20 192.168.5.21", listed(""));
                Assert.Equal("192.168.5.21", listed(".21"));
                // Row sets only the first and last MAC bytes, so this row's MAC ends in 00:AB; the
                // lowercase filter finds nothing, so MAC matching here is case-sensitive.
                Assert.Equal("192.168.5.20", listed("00:AB"));
                Assert.Equal("", listed("00:ab"));
            }
        }

        [Fact]
        public void AdditionalPackagesDialogInstallsListsAndRemovesAPackageFile()
        {
            // Built locally and handed to the file chooser, so the dialog installs it from this
            // path.
            string packageFile = BuildPackage("rdt-test-scan-addon", "1.0.1", "all", "");
            var tab = TestHost.Connect(TestHost.OpenEditor());
            try
            {
                string listed = null, statusOnDevice = null, remaining = null;
                // Joins each row's cells with spaces and the rows with "; ", so the whole list
                // compares as one string.
                Func<ListView, string> rows = list => string.Join("; ", list.Items.Cast<ListViewItem>()
                    .Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text))));

                TestHost.Answering(() => TestHost.Call(tab, "bt_PackageManagement_Click", null, null), (Action<Form>)(dialog =>
                {
                    // The install handler opens a file chooser, which is answered with the built
                    // package.
                    TestHost.Answering(() => TestHost.Call(dialog, "bt_InstallNewPackage_Click", null, null), TestHost.ChooseFile(packageFile));
                    TestHost.Get<TextBox>(dialog, "tb_Search").Text = "rdt-test-scan";
                    var packages = TestHost.Get<ListView>(dialog, "lv_Packages");
                    listed = rows(packages);
                    statusOnDevice = TestHost.OnDevice("dpkg-query -W -f '${Status}' rdt-test-scan-addon");
                    foreach (ListViewItem item in packages.Items)
                        item.Checked = true;
                    // Remove acts on the checked rows and asks for confirmation, which is answered
                    // Yes.
                    TestHost.Answering(() => TestHost.Call(dialog, "bt_Remove_Click", null, null), DialogResult.Yes);
                    remaining = rows(packages);
                    dialog.Close();
                }));

                // The columns are name, version, architecture, status and description.
                Assert.Equal("rdt-test-scan-addon 1.0.1 all Installed test package of the scan branch", listed);
                Assert.Equal("install ok installed", statusOnDevice);
                Assert.Equal("", remaining);
                Assert.Equal("", TestHost.OnDevice("dpkg-query -W -f '${Status}' rdt-test-scan-addon 2>/dev/null"));
            }
            finally
            {
                DeviceManager.Disconnect();
                // The package is purged on the device in every case, so a failed run leaves
                // nothing installed.
                TestHost.OnDevice("sudo dpkg --purge rdt-test-scan-addon >/dev/null 2>&1");
                File.Delete(packageFile);
            }
        }

        [Fact]
        public void PackageListShowsProductPackagesByDefaultOthersOnShowAllAndSearchesCaseSensitively()
        {
            TestHost.Load();
            var packageManager = new DPKGPackageMgmt();
            // No connection is needed, because the package list is set directly on the manager.
            using (var dialog = new PackageMgmtDialog(packageManager))
            {
                packageManager.AllPackages = new[] { "elrevia-runtime", "codemeter-lite", "libfoo", "LibBar" }
                    .Select(name => new Package { PackageName = name, Version = "1.0", Description = "" }).ToList();
                Func<string> listed = () => string.Join(" ", TestHost.Get<ListView>(dialog, "lv_Packages").Items.Cast<ListViewItem>()
                    .Select(item => item.Text).OrderBy(name => name, StringComparer.Ordinal));
                var showAll = TestHost.Get<CheckBox>(dialog, "cb_ShowAll");

                showAll.Checked = true;
                // Show all lists every package; the ordinal sort puts LibBar first.
                Assert.Equal("LibBar codemeter-lite elrevia-runtime libfoo", listed());
                showAll.Checked = false;
                // Without Show all, only the two product-related packages remain.
                Assert.Equal("codemeter-lite elrevia-runtime", listed());
                TestHost.Get<TextBox>(dialog, "tb_Search").Text = "lib";
                // A search term finds matches among all packages, not only the default ones, and
                // is case-sensitive: lib finds libfoo but not LibBar.
                Assert.Equal("libfoo", listed());
            }
        }

        [Fact]
        public void DpkgListGivesNameWithoutArchSuffixVersionArchDescriptionAndInstalledOnlyForII()
        {
            string arch = Run("dpkg", "--print-architecture").Value.Trim();
            // With Multi-Arch: same, dpkg lists the package as name:arch, and the parser must
            // strip that suffix; the epoch 2: must stay in the version.
            string multiArch = BuildPackage("rdt-test-scan-multiarch", "2:1.0-3", arch, "Multi-Arch: same\n");
            // This package carries a config file, so dpkg -r leaves it in the config-files state
            // rather than ii, and it must read as NotInstalled.
            string withConfig = BuildPackage("rdt-test-scan-config", "0.5", "all", "", "etc/rdt-test-scan.conf");
            TestHost.Connect(TestHost.OpenEditor());
            try
            {
                // Both packages are installed, then the one with the config file is removed but
                // not purged.
                TestHost.OnDevice($"sudo dpkg -i {multiArch} {withConfig} >/dev/null 2>&1; sudo dpkg -r rdt-test-scan-config >/dev/null 2>&1");
                var packageManager = DeviceManager.DeviceInfo.PackageManagers.Single();
                packageManager.RefreshPackageList();

                var installed = packageManager.FindPackageByName("rdt-test-scan-multiarch");
                Assert.Equal("2:1.0-3 " + arch + " Installed test package of the scan branch",
                    $"{installed.Version} {DeviceUtils.ArchToString(installed.Architecture)} {installed.Status} {installed.Description}");
                Assert.Equal(InstallationStatus.NotInstalled, packageManager.FindPackageByName("rdt-test-scan-config").Status);
                // No name may keep a colon, and the header line of dpkg's listing must not be
                // taken for a package.
                Assert.DoesNotContain(packageManager.AllPackages, package => package.PackageName.Contains(":") || package.PackageName == "Name");
            }
            finally
            {
                DeviceManager.Disconnect();
                TestHost.OnDevice("sudo dpkg --purge rdt-test-scan-multiarch rdt-test-scan-config >/dev/null 2>&1");
                File.Delete(multiArch);
                File.Delete(withConfig);
            }
        }

        /// <summary>
        /// Outside the namespace rdt-scan: makes it (scan-netns.sh), runs the calling test again in
        /// it and asserts that run passed, then removes it; returns true. Inside: returns false.
        /// </summary>
        private static bool RunInsideNamespace([CallerMemberName] string test = null)
        {
            // Only the outer run sets this variable, so its presence means this process is inside
            // the namespace.
            if (TestHostInNamespace != null)
                return false;
            string script = Path.Combine(TestDirectory, "scan-netns.sh");
            try
            {
                var up = Run("bash", script + " up");
                Assert.True(up.Key == 0, "scan-netns.sh up: " + up.Value);
                // Runs only the calling test inside the namespace and passes it the address and
                // MAC printed by the up script.
                var inside = Run("ip", $"netns exec rdt-scan env RDT_SCAN_TEST_HOST=\"{up.Value.Trim()}\" dotnet test "
                    + $"\"{Path.Combine(TestDirectory, "RuntimeDeployTool.Tests.dll")}\" --filter FullyQualifiedName={typeof(ScanAndPackagesTests).FullName}.{test}");
                // Requires exactly one passed test in the summary, so a filter that matched
                // nothing, or a skipped inner test, fails here.
                Assert.True(inside.Key == 0 && Regex.IsMatch(inside.Value, @"Passed:\s+1,"), "run inside the namespace rdt-scan: " + inside.Value);
            }
            finally
            {
                // The namespace is removed even when the setup or the inner run failed.
                Run("bash", script + " down");
            }
            return true;
        }

        internal static KeyValuePair<int, string> Run(string file, string arguments)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to its end, so neither pipe
                // can fill up and block the child process.
                var errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Key holds the exit code, and Value holds stdout followed by stderr.
                return new KeyValuePair<int, string>(process.ExitCode, output + errors.Result);
            }
        }

        /// <summary>Builds a package file with dpkg-deb (optionally with one config file) and returns its path.</summary>
        private static string BuildPackage(string name, string version, string arch, string control, string configFile = null)
        {
            // A staging folder named after the package in the temp folder; it is deleted after the
            // build.
            string folder = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(Path.Combine(folder, "DEBIAN"));
            if (configFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, configFile)));
                File.WriteAllText(Path.Combine(folder, configFile), "x\n");
                // Listing the file in conffiles makes dpkg treat it as a config file, which dpkg
                // -r keeps.
                File.WriteAllText(Path.Combine(folder, "DEBIAN/conffiles"), "/" + configFile + "\n");
            }
            File.WriteAllText(Path.Combine(folder, "DEBIAN/control"), $"Package: {name}\nVersion: {version}\nArchitecture: {arch}\n"
                + $"Maintainer: rdt tests <rdt@localhost>\n{control}Description: test package of the scan branch\n");
            // The epoch colon becomes a hyphen in the file name; for example, version 2:1.0-3
            // gives name_2-1.0-3_arch.deb.
            string file = Path.Combine(Path.GetTempPath(), $"{name}_{version.Replace(':', '-')}_{arch}.deb");
            // --root-owner-group builds the package with its files owned by root.
            var build = Run("dpkg-deb", $"--build --root-owner-group {folder} {file}");
            Directory.Delete(folder, true);
            Assert.True(build.Key == 0, build.Value);
            return file;
        }

        private static IPHLPAPI.MIB_IPNETROW Row(string address, byte mac0, byte mac5)
        {
            // The four address bytes are read as one Int32. Only the first and last MAC bytes are
            // set, so 0x02 and 0xAB give 02:00:00:00:00:AB.
            return new IPHLPAPI.MIB_IPNETROW { dwAddr = BitConverter.ToInt32(IPAddress.Parse(address).GetAddressBytes(), 0), dwPhysAddrLen = 6, mac0 = mac0, mac5 = mac5 };
        }
    }
}
