/*
 * Deploys the control runtime to a device recognised by the MAC prefix e0:dc:a0 on eth0 or eth1.
 * The product is installable only when a DPKG-typed package exists locally. Install runs
 * SetPackageFilepathDefault and PrepareInstallDefault, then a command chain that extracts
 * install.sh from the package with ar, stages it in ~/.3sdpkg and runs it with -i. Presence,
 * version and removal go through a private ElreviaPackageMgmt rather than the inherited
 * PackageMgmt, which SetIsInstallable still sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// IOT2000 devices are handled without dpkg. Packages are removed through ElreviaPackageMgmt,
    /// and installs run the install.sh script shipped inside the package.
    /// </summary>
    public class IOT2000 : ProductBase, IRemoveBootApp
    {
        /// <summary>
        /// Created once in the constructor and used for the presence check, for removal, and for
        /// the clean-up done before each install.
        /// </summary>
        ElreviaPackageMgmt elreviaPkgMgmt;

        public IOT2000(string APRoot) : base(APRoot)
        {
            elreviaPkgMgmt = new ElreviaPackageMgmt();
        }

        public override bool IsExclusiveProduct
        {
            get
            {
                return true;
            }
        }

        public override string SysVActiveIdentifier
        {
            get
            {
                return "elreviacontrol running";
            }
        }

        public override void SetIsInstallable(DeviceInfo deviceInfo)
        {
            // The lists and the installable flag are reset on every call, so results for an
            // earlier device do not carry over.
            this.NonInstallableReasons = new List<string>();
            this.InstallablePackages = new List<Package>();
            this.IsInstallable = true;

            if (AvailablePackages.Any(pckg => pckg.PackageType == PackageType.DPKG))
            {
                // Package type, package management and init process are set only when a DPKG
                // package exists; otherwise they keep their previous values.
                this.PackageType = DeviceUtils.DeterminePackageType(deviceInfo, AvailablePackages);
                this.PackageMgmt = DeviceManager.GetPackageMgmtForPackageType(PackageType);
                SetInitProcess(deviceInfo);
            }
            else
            {
                this.IsInstallable = false;
                this.NonInstallableReasons.Add(Resources.Info_iot2000_NoMatchingPackage);
            }
        }

        public override void SetInstallablePackages(DeviceInfo deviceInfo)
        {
            if (!IsInstallable)
            {
                return;
            }
            // Only DPKG-typed packages are offered, and nothing changes when SetIsInstallable
            // marked the product as not installable.
            InstallablePackages = AvailablePackages.Where(pckg => pckg.PackageType == PackageType.DPKG).ToList();
        }

        public void RemoveBootApp(object sender, EventArgs e)
        {
            RemoveBootAppDefault();
        }

        public override bool Remove()
        {
            // A failing stop only produces a warning; removal still runs, and its result is what
            // Remove returns.
            List<RemoteCommand> cmds = RuntimeStopCommands;
            DeviceManager.ExecuteCommands(cmds);

            if (!cmds.All(cmd => cmd.Exitcode == 0))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStop, Package_Name), Core.Messages.Severity.Warning);
            }

            return elreviaPkgMgmt.DoRemovePackage(Package_Name);
        }

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            return isIot2000();
        }

        public override bool IsInstalled(out List<string> installedVersions)
        {
            // installedVersions always ends up with exactly one entry, the version from
            // IsPackageInstalled, whether or not the package is installed.
            installedVersions = new List<string>();
            

            elreviaPkgMgmt.RefreshPackageList();
            string version;
            Architecture arch;
            bool isInstalled = elreviaPkgMgmt.IsPackageInstalled("elreviacontrol", out version, out arch);

            installedVersions.Add(version);
            return isInstalled;
        }

        public override bool Install(string version, string arch)
        {
            // Set filepath to package
            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }

            if (!PrepareInstallDefault())
            {
                return false;
            }

            // Install package
            List<RemoteCommand> cmds = PackageInstallCommand_InstallPackage;
            // Reading PackageInstallCommand_InstallPackage already removes the installed package
            // before any of these commands run.
            DeviceManager.ExecuteCommands(cmds);

            // The preparation steps end in "|| true", so a failing preparation step still exits with 0.
            // A false result here comes from a failing install.sh, an SSH failure or a timeout.
            return cmds.All(cmd => cmd.Exitcode == 0);
        }

        private bool isIot2000()
        {
            // The prefix is matched as a substring of the MAC text, first for eth0 and then for
            // eth1.
            string iot2000_mac_prefix = "e0:dc:a0";

            if (DeviceUtils.GetAdapterMac("eth0").Contains(iot2000_mac_prefix))
            {
                return true;
            }

            if (DeviceUtils.GetAdapterMac("eth1").Contains(iot2000_mac_prefix))
            {
                return true;
            }

            return false;
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for IOT2000 SL";
            }
        }

        public override bool EnablePackageMgmt
        {
            get
            {
                return false;
            }
        }

        // ******************
        // INSTALL/REMOVE CMD
        // ******************

        /// <summary>
        /// iot2000 has no package mgmt tool so we need to unpack the package and call the install.sh script
        /// </summary>
        private List<RemoteCommand> PackageInstallCommand_InstallPackage
        {
            get
            {
                string package = Path.GetFileName(Package_Filepath);
                List<RemoteCommand> cmds = new List<RemoteCommand>();
                RemoteCommand cmd;

                // To install the package we use the scripts coming with the package

                // Remove the package to install cleanly
                elreviaPkgMgmt.DoRemovePackage(Package_Name);

                // Every read of this property first removes the installed package through
                // elreviaPkgMgmt. ar x then extracts only the install.sh member of the copied
                // package into the SSH session's working directory, where the next steps expect
                // ./install.sh.
                string cmdPrepareInstall = string.Format("{0} ar x {1} install.sh || true", DeviceManager.Login_Sudo, DeviceManager.Package_Directory_Device + Path.GetFileName(package));                
                cmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = cmdPrepareInstall,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_PrepareInstall,
                    bCancelOnExitValue = true,
                };

                cmds.Add(cmd);

                // Like each preparation step, this ends in '|| true', so a failure here does not
                // stop the chain and only shows up when the final step fails.
                cmdPrepareInstall = string.Format("{0} chmod +x ./install.sh || true;", DeviceManager.Login_Sudo);
                cmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = cmdPrepareInstall,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_PrepareInstall,
                    bCancelOnExitValue = true,
                };

                cmds.Add(cmd);

                // ~/.3sdpkg is the folder that the script is copied into and run from.
                cmdPrepareInstall = string.Format("{0} mkdir -p ~/.3sdpkg/ || true", DeviceManager.Login_Sudo);
                cmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = cmdPrepareInstall,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_PrepareInstall,
                    bCancelOnExitValue = true,
                };

                cmds.Add(cmd);

                cmdPrepareInstall = string.Format("{0} cp ./install.sh ~/.3sdpkg/install.sh || true", DeviceManager.Login_Sudo);
                cmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = cmdPrepareInstall,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_PrepareInstall,
                    bCancelOnExitValue = true,
                };

                cmds.Add(cmd);

                // This is the only step without '|| true'. The script gets -i and the package path
                // on the device, with a Timeout of 60000.
                string cmdInstallPackage = string.Format("{0}  ~/.3sdpkg/install.sh -i {1}", DeviceManager.Login_Sudo, DeviceManager.Package_Directory_Device + Path.GetFileName(package));
                cmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = cmdInstallPackage,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_Install,
                    bCancelOnExitValue = true,
                    Timeout = 60000,
                };
                cmds.Add(cmd);

                return cmds;
            }
        }
    }
}
