/*
 * Drives the Deployment tab against a connected device, using the package files found under
 * ComponentManager's RootFolder. It covers listing matching products and their versions,
 * installing, updating and uninstalling a package, the gateway offer after a runtime install, the
 * runtime's licence prerequisite check, and exclusive products on a device marked by
 * /etc/plcnext/arpversion. The device state is checked with dpkg-query run through
 * TestHost.OnDevice. Dispose disconnects, then purges the gateway package and its files, so the
 * next test starts with the gateway not installed. The last two tests use only temporary local
 * folders and need no device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;
using static RuntimeDeployTool.Tests.TestHost;

namespace RuntimeDeployTool.Tests
{
    /// <summary>
    /// The Deployment tab against the device stand-in, with the packages of stubs/delivery/make-delivery.sh.
    /// Each test removes what it installed, also when it fails.
    /// </summary>
    public class DeploymentTests : IDisposable
    {
        /// <summary>
        /// These names must match the product folder names under RootFolder; they are also the
        /// names shown in the product combo box and in the grid.
        /// </summary>
        private const string EdgeName = "ELREVIA Edge Gateway for Linux";
        private const string RuntimeName = "ELREVIA Control for Linux SL";

        /// <summary>
        /// Both are set by OpenAndConnect; tests that never call it leave them null.
        /// </summary>
        private MainEditor editor;
        private MainEditorTab_Deploy tab;

        private void OpenAndConnect()
        {
            // The editor is handed back through the out parameter, and the Deployment tab is
            // returned.
            tab = TestHost.OpenConnected<MainEditorTab_Deploy>(out editor);
        }

        public void Dispose()
        {
            // Dispose runs even when a test fails. Disconnecting first leaves no session behind,
            // and the purge removes the gateway package, its config folder and the temporary
            // package files.
            DeviceManager.Disconnect();
            Sudo("dpkg --purge elreviaedge; rm -rf /etc/elreviaedge /tmp/elreviaedge_*");
        }

        private static string DpkgStatus(string package)
        {
            return TestHost.OnDevice("dpkg-query -W -f='${Status} ${Version}' " + package + " 2>/dev/null");
        }

        private static void InstallOnDevice(string version)
        {
            // Load is called so that RootFolder is set before it is read below.
            TestHost.Load();
            string file = Path.Combine(ComponentManager.Singleton.RootFolder, EdgeName, "Delivery", "elreviaedge_" + version + "_amd64.deb");
            Assert.Contains("Setting up elreviaedge", Sudo("dpkg -i \"" + file + "\""));
        }

        private void Choose(string product, string version)
        {
            // The product is chosen first, because the version combo box lists the versions of the
            // chosen product.
            TestHost.Get<ComboBox>(tab, "cb_products").SelectedItem = product;
            TestHost.Get<ComboBox>(tab, "cb_versions").SelectedItem = version;
        }

        /// <summary>The Edge rows of the installed packages grid: product and version.</summary>
        private string[] InstalledRows()
        {
            // Column 0 holds the product name and column 1 its version; only rows of EdgeName are
            // kept, so other packages on the device cannot disturb the comparisons.
            return TestHost.Get<DataGridView>(tab, "dgv_installed_packages").Rows.Cast<DataGridViewRow>()
                .Select(row => row.Cells[0].Value + " " + row.Cells[1].Value).Where(row => row.StartsWith(EdgeName)).ToArray();
        }

        [Fact]
        public void MatchingProductsAreListedWithStatusAndVersions_RefreshShowsTheDevice()
        {
            OpenAndConnect();

            var products = TestHost.Get<ComboBox>(tab, "cb_products").Items.Cast<string>().ToList();
            Assert.Contains(EdgeName, products);
            Assert.Contains(RuntimeName, products);
            Choose(EdgeName, "4.9.0.0 (amd64)");
            // Versions are listed as "version (arch)", one entry for each gateway package that
            // fits the device.
            Assert.Equal(new[] { "4.8.0.0 (amd64)", "4.9.0.0 (amd64)" }, TestHost.Get<ComboBox>(tab, "cb_versions").Items.Cast<string>());
            Assert.True(TestHost.Get<Button>(tab, "btn_install").Enabled);
            // Nothing of the gateway is installed yet, because the previous test's Dispose purged
            // it.
            Assert.Empty(InstalledRows());

            InstallOnDevice("4.8.0.0");
            // The install happened outside the tool, so only Refresh updates the grid and the
            // product's state.
            TestHost.Call(tab, "bt_refresh_Click_1", null, EventArgs.Empty);

            Assert.Equal(new[] { EdgeName + " 4.8.0.0" }, InstalledRows());
            Assert.True(editor.GetProductByName(EdgeName).IsRunning());
        }

        [Fact]
        public void InstallAProductPackageThenUpdateItToTheOtherVersion()
        {
            OpenAndConnect();

            Choose(EdgeName, "4.8.0.0 (amd64)");
            TestHost.Call(tab, "button_install_Click", null, EventArgs.Empty);
            // The first install goes through the tab's handler and must leave dpkg reporting
            // version 4.8.0.0.
            Assert.Equal("install ok installed 4.8.0.0", DpkgStatus("elreviaedge"));
            Assert.Equal(new[] { EdgeName + " 4.8.0.0" }, InstalledRows());

            Choose(EdgeName, "4.9.0.0 (amd64)");
            // Choosing the other version while one is installed updates it in place, so the grid
            // then shows only the new version.
            TestHost.Call(tab, "button_install_Click", null, EventArgs.Empty);
            Assert.Equal("install ok installed 4.9.0.0", DpkgStatus("elreviaedge"));
            Assert.Equal(new[] { EdgeName + " 4.9.0.0" }, InstalledRows());
            // The update kept a copy of the gateway's config.
            Assert.Matches(@"Gateway_\d{4}-\d\d-\d\d-[\d:]+\.cfg", TestHost.OnDevice("ls /etc/elreviaedge"));
        }

        [Fact]
        public void AfterARuntimeInstallTheEdgeGatewayIsOfferedAndAcceptingInstallsTheNewest()
        {
            OpenAndConnect();

            // EmitCheckGateway raises the check that follows a runtime install; answering Yes
            // accepts the offer, which must install the newest gateway version, 4.9.0.0.
            var dialogs = TestHost.Answering(MessageService.EmitCheckGateway, DialogResult.Yes);

            Assert.Single(dialogs);
            Assert.Equal("install ok installed 4.9.0.0", DpkgStatus("elreviaedge"));
            // Installed at the newest version, the gateway is not offered again.
            Assert.Empty(TestHost.Answering(MessageService.EmitCheckGateway, DialogResult.No));
        }

        [Fact]
        public void UninstallAProductThenItIsShownAsNotInstalled()
        {
            // The package is installed before the editor opens, so the tab finds it on connect
            // without a refresh.
            InstallOnDevice("4.9.0.0");
            OpenAndConnect();
            Assert.Equal(new[] { EdgeName + " 4.9.0.0" }, InstalledRows());
            var grid = TestHost.Get<DataGridView>(tab, "dgv_installed_packages");
            // Selecting the row tells the delete handler which package to remove.
            grid.Rows.Cast<DataGridViewRow>().First(row => row.Cells[0].Value.Equals(EdgeName)).Selected = true;

            // The handler asks for confirmation; Answering replies Yes and returns the texts of
            // the dialogs that were shown.
            var dialogs = TestHost.Answering(() => TestHost.Call(tab, "bt_delete_package", null, EventArgs.Empty), DialogResult.Yes);

            Assert.Contains("About to delete package " + EdgeName, dialogs.Single());
            Assert.Equal("", DpkgStatus("elreviaedge"));
            Assert.Empty(InstalledRows());
            // Besides the device and the grid, the product's own IsInstalledOnDevice flag must be
            // cleared.
            Assert.False(editor.GetProductByName(EdgeName).IsInstalledOnDevice);
        }

        [Fact]
        public void Runtime_LicenceCheckRefusesWithoutALicenceRuntimePackage_StepsBehindItInstallAndRemove()
        {
            OpenAndConnect();
            // The product object is kept so that the steps behind the refused check can be run by
            // hand below.
            var runtime = editor.GetProductByName(RuntimeName);
            try
            {
                Choose(RuntimeName, "4.9.0.0 (amd64)");
                // The install must stop with the licence setup error and report failed
                // prerequisites.
                var messages = MessagesDuring(() => TestHost.Call(tab, "button_install_Click", null, EventArgs.Empty));

                Assert.Contains(Resources.LinuxSL_WIBUSetupError, messages);
                Assert.Contains(Resources.Error_InstallPrereqsFailed, messages);
                // Both commands must print nothing: the runtime package was never copied to /tmp,
                // and no package matching the grep is installed.
                Assert.Equal("", TestHost.OnDevice("ls /tmp/elreviacontrol_4.9.0.0_amd64.deb; dpkg -l | grep codemeter"));

                // Behind the check: the runtime's preparation and package install, then its removal.
                Assert.True(runtime.SetPackageFilepathDefault("4.9.0.0"));
                // PrepareInstallDefault is private and is called through reflection; it must
                // succeed so that the next line can install from the /tmp path.
                Assert.True((bool)TestHost.Call(runtime, "PrepareInstallDefault"));
                Assert.True(runtime.PackageMgmt.DoInstallPackage("/tmp/elreviacontrol_4.9.0.0_amd64.deb"));
                Assert.Equal("install ok installed 4.9.0.0", DpkgStatus("elreviacontrol"));
                Assert.True(runtime.IsRunning());
                Assert.Contains("Application.1=", TestHost.OnDevice("cat /etc/elreviacontrol/ELREVIAControl.cfg"));

                // The list is refreshed first so that it includes the package installed above
                // before Remove runs.
                runtime.PackageMgmt.RefreshPackageList();
                Assert.True(runtime.Remove());
                Assert.Equal("", DpkgStatus("elreviacontrol"));
            }
            finally
            {
                // Dispose does not purge the runtime, so this finally block removes it and its
                // copied file even when an assertion fails.
                Sudo("dpkg --purge elreviacontrol; rm -f /tmp/elreviacontrol_4.9.0.0_amd64.deb");
            }
        }

        [Fact]
        public void ExclusiveProductsPushOutTheOthers_EdgeStaysWhenItMatches()
        {
            // A PLCnext device: PLCnext (exclusive), the Linux runtime and Edge with its PLCnext add-on all match it.
            TestHost.Load();
            // Empty files are enough here: the products and versions are found from the file names
            // and folders.
            string root = ComponentManager.Singleton.RootFolder, plcnextRoot = Path.Combine(Path.GetTempPath(), "rdt-deploy-plcnext");
            foreach (string file in new[] { "ELREVIA Control for Linux SL/Delivery/linux/elreviacontrol_4.9.0.0_amd64.deb",
                "ELREVIA Control for PLCnext SL/Delivery/elreviacontrol_4.9.0.0_armhf.deb",
                "ELREVIA Edge Gateway for Linux/Delivery/elreviaedge_edgearmhf_4.9.0.0_armhf.deb",
                "ELREVIA Edge Gateway for Linux/Delivery/elreviaedgeaddon_edgeplcnext_4.9.0.0_armhf.deb" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(plcnextRoot, file)));
                File.WriteAllText(Path.Combine(plcnextRoot, file), "");
            }
            // RootFolder is switched for this test and restored in finally, because
            // ComponentManager is a singleton shared by all tests.
            ComponentManager.Singleton.RootFolder = plcnextRoot;
            try
            {
                // This file on the device is what the product matching reacts to; the finally
                // block removes it again.
                Sudo("mkdir -p /etc/plcnext; echo Arp 2023.0.0.0 > /etc/plcnext/arpversion");
                OpenAndConnect();

                // The exclusive product pushes out the Linux runtime, while EdgeName stays because
                // it matches this device.
                Assert.Equal(new[] { "ELREVIA Control for PLCnext SL", EdgeName }, editor.MatchingProducts.Select(product => product.ProductName));
            }
            finally
            {
                ComponentManager.Singleton.RootFolder = root;
                Sudo("rm -rf /etc/plcnext");
                Directory.Delete(plcnextRoot, true);
            }
        }

        [Fact]
        public void PackageFileNamesAreParsed_OthersAreNoPackages()
        {
            Assert.True(Package.ParsePackageFileName("/x/elreviacontrol_4.15.0.0-6-201902061048_amd64.deb", out var parsed));
            var package = new Package(parsed, "/x/elreviacontrol_4.15.0.0-6-201902061048_amd64.deb");
            Assert.Equal(new[] { "elreviacontrol", "", "4.15.0.0", "6-201902061048", "amd64", "deb" },
                new[] { parsed.PackageName, parsed.TargetName, parsed.VersionStr, parsed.Branch, parsed.Arch, parsed.FileExt });
            Assert.Equal("4.15.0.0-6-201902061048", package.Version);
            Assert.Equal(Architecture.AMD64, package.Architecture);
            Assert.Equal(PackageType.DPKG, package.PackageType);

            // A four-part name carries a target between the name and the version; the .ipk
            // extension gives PackageType.IPKG.
            Assert.True(Package.ParsePackageFileName("elreviaedge_edgearmhf_4.9.0.0_armhf.ipk", out parsed));
            Assert.Equal(new[] { "elreviaedge", "edgearmhf", "4.9.0.0", "armhf" }, new[] { parsed.PackageName, parsed.TargetName, parsed.VersionStr, parsed.Arch });
            Assert.Equal(PackageType.IPKG, new Package(parsed, "").PackageType);

            // A name of the form name-version-release.arch.rpm is parsed too, with the release
            // kept in the version.
            Assert.True(Package.ParsePackageFileName("CodeMeter-lite-7.31.4122.500-1.x86_64.rpm", out parsed));
            Assert.Equal(new[] { "CodeMeter-lite", "7.31.4122.500-1", "x86_64" }, new[] { parsed.PackageName, parsed.VersionStr, parsed.Arch });

            // A three-part version, or a name without an architecture, is rejected.
            Assert.False(Package.ParsePackageFileName("elreviaedge_4.9.0_amd64.deb", out parsed));
            Assert.False(Package.ParsePackageFileName("elreviaedge_4.9.0.0.deb", out parsed));
            // aarch64 maps to no architecture.
            Assert.Equal(Architecture.None, DeviceUtils.StringToArch("aarch64"));
        }

        [Fact]
        public void VersionsOfferedAreThoseOfTheDevicesArchitecturesAndPackageManagers_TheChosenOneNamesItsFile()
        {
            // A temporary delivery tree, including a subfolder named old, shows which files are
            // offered.
            string root = Path.Combine(Path.GetTempPath(), "rdt-deploy-versions"), delivery = Path.Combine(root, RuntimeName, "Delivery", "linux");
            Directory.CreateDirectory(Path.Combine(delivery, "old"));
            foreach (string file in new[] { "elreviacontrol_4.9.0.0_amd64.deb", "elreviacontrol_5.0.0.0_arm64.deb", "elreviacontrol_5.0.0.0_amd64.rpm",
                "elreviacontrol_4.10.0_amd64.deb", "old/elreviacontrol_4.7.0.0_all.deb" })
                File.WriteAllText(Path.Combine(delivery, file), "");
            try
            {
                // LinuxSL is given the temporary root, so the shared RootFolder is left unchanged.
                var runtime = new LinuxSL(root);
                Assert.True(runtime.IsAvailable());
                // The device here has the userland architectures AMD64 and AMD86 and only a dpkg
                // package manager.
                runtime.SetInstallablePackages(new DeviceInfo
                {
                    UserlandArchs = new List<Architecture> { Architecture.AMD64, Architecture.AMD86 },
                    PackageManagers = new List<IPackageMgmt> { new DPKGPackageMgmt() }
                });

                // Only the amd64 .deb and the all package in the old subfolder are offered: arm64
                // is not a userland of this device, .rpm has no matching package manager, and
                // 4.10.0 is not a four-part version.
                Assert.Equal(new[] { "4.9.0.0 (amd64)", "4.7.0.0 (all)" }, runtime.AvailableVersions);
                Assert.Equal("4.9.0.0", GeneralUtils.VersionWithoutArch("4.9.0.0 (amd64)"));
                Assert.Equal("amd64", GeneralUtils.GetArchFromVersion("4.9.0.0 (amd64)"));
                Assert.True(runtime.SetPackageFilepathDefault("4.9.0.0"));
                Assert.Equal(Path.Combine(delivery, "elreviacontrol_4.9.0.0_amd64.deb"), runtime.Package_Filepath);
                Assert.False(runtime.SetPackageFilepathDefault("5.0.0.0"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
