/*
 * Deploys, removes and controls a license server product on a remote Linux device, along with an
 * optional web management front end. Start, stop and running checks go to CodemeterHelper, while
 * Install and Remove drive PackageMgmt and DeviceManager in a fixed order. Install copies the main
 * package over SCP and installs it. It then makes sure the "cockpit" package is present, asking
 * the user first, and transfers and installs the WBM base and licensing packages found under the
 * local Delivery folder. Remove works in the reverse order and stops at the first step that fails.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    public class LicenseServer : ProductBase, IOpenWbm
    {
        public LicenseServer(string APRoot) : base(APRoot)
        {
        }

        /// <summary>
        /// Only systemd and SysV are listed as compatible init systems, and a new list is built on
        /// every read.
        /// </summary>
        protected override List<InitProcessType> CompatibleInitProcesses
        {
            get
            {
                return new List<InitProcessType>
                {
                    InitProcessType.Systemd,
                    InitProcessType.SysV
                };
            }
        }

        public void OpenWbm(object sender, EventArgs e)
        {
            try
            {
                // Builds an HTTPS address from the connected device's host on port 9090 and passes
                // it to explorer to open. Any exception from starting the process is shown as an
                // error message instead of being thrown.
                string arg = "https://" + DeviceManager.Host + ":9090/elrevia_wbm/elrevia_wbm";
                Process.Start(new ProcessStartInfo("explorer", arg));
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_OpenWbm, ex.Message), Severity.Error);
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA LicenseServer for Linux SL";
            }
        }

        public override bool IsRunning()
        {
            return CodemeterHelper.IsRunning();
        }

        public override bool Start()
        {
            return CodemeterHelper.Start();
        }

        public override bool Stop()
        {
            return CodemeterHelper.Stop();
        }

        /// <summary>
        /// A package missing from the current package list counts as already removed, so Remove
        /// succeeds on devices where the WBM packages were never installed. The caller must refresh
        /// the list first.
        /// </summary>
        private bool RemovePackage(string packageName)
        {
            Package package = PackageMgmt.FindPackageByName(packageName);
            if (package == null)
            {
                return true;
            }
            return PackageMgmt.DoRemovePackage(packageName);
        }

        public override bool Remove()
        {
            // Components are removed in the reverse of the order Install adds them: licensing,
            // then base, then the main package, then the CodemeterHelper cleanup. The first
            // failure shows a warning naming that component, returns false and leaves the later
            // components in place.
            PackageMgmt.RefreshPackageList();
            if (!this.RemovePackage("elreviawbmlicensing"))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_Remove, "ELREVIA WBM Licensing"), Severity.Warning);
                return false;
            }
            if (!this.RemovePackage("elreviawbmbase"))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_Remove, "ELREVIA WBM Base"), Severity.Warning);
                return false;
            }
            if (!PackageMgmt.DoRemovePackage(Package_Name))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_Remove, "ELREVIA License Server"), Severity.Warning);
                return false;
            }
            if (!CodemeterHelper.CheckRemoveWibu())
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_Remove, "CodeMeter"), Severity.Warning);
                return false;
            }
            return true;
        }

        public override bool Install(string version, string arch)
        {
            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }
            // The prerequisite check uses the architecture reported by the device.
            var arePrereqsFullfilled = CodemeterHelper.CheckInstallCodemeter(DeviceManager.DeviceInfo.DeviceArch);

            if (!arePrereqsFullfilled)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_InstallPrereqsFailed), Severity.Error);
                return false;
            }

            // Every transfer command must exit with 0. A single nonzero exit code aborts before
            // anything is installed.
            var commands = this.PackageInstallCommand_TransferPackage;
            DeviceManager.ExecuteCommands(commands);
            if (!commands.All(cmd => cmd.Exitcode == 0))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_TransferProduct, ProductName), Severity.Error);
                return false;
            }
            // The list is refreshed after the transfer so that the install and the cockpit lookup
            // see the device's current packages.
            PackageMgmt.RefreshPackageList();
            if (!PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000.0))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_InstallProduct, ProductName), Severity.Error);
                return false;
            }
            Package packageByName = PackageMgmt.FindPackageByName("cockpit");
            // If cockpit is missing or not installed, the user gets a Yes/No prompt. Answering No
            // keeps the installed license server, warns that the WBM is not available and still
            // returns true. Answering Yes resolves and installs cockpit, and a failure there
            // returns false.
            if (packageByName == null || packageByName.Status != InstallationStatus.Installed)
            {
                string caption = Resources.LicenseServer_CockpitDialog_Title;
                if (MessageBox.Show(Resources.LicenseServer_CockpitDialog_Text, caption, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    UpdateMessage.ShowMessage(Resources.Error_WbmNotAvailable, Severity.Warning);
                    return true;
                }
                if (!PackageMgmt.ResolveAndInstallPackage("cockpit"))
                {
                    UpdateMessage.ShowMessage(Resources.Error_InstallCockpit, Severity.Warning);
                    return false;
                }
            }
            // The status is read again after a possible cockpit install. Only an installed cockpit
            // leads on to the WBM packages, and any other state is reported as an error.
            PackageMgmt.RefreshPackageList();
            packageByName = PackageMgmt.FindPackageByName("cockpit");
            if (packageByName != null && packageByName.Status == InstallationStatus.Installed)
            {
                if (!InstallWbmLicensing())
                {
                    UpdateMessage.ShowMessage(Resources.Error_InstallCockpit, Severity.Warning);
                    return false;
                }
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_CockpitStatus, Severity.Error);
                return false;
            }
            return true;
        }

        public override string Package_Name
        {
            get
            {
                return "elrevialicenseserver";
            }
        }

        public override string Log_FilenameCmd
        {
            get
            {
                // Shell command that has cmu write a cmdust.txt file and then prints that file, so
                // the log output is its contents.
                return "cmu --cmdust --file cmdust.txt; cat cmdust.txt";
            }
        }

        private bool InstallWbmLicensing()
        {
            // Each package is located by prefix. A missing package yields an empty path, which
            // fails File.Exists and returns false before any transfer.
            var filePathLicensing = this.GetWbmPackageLocally("elreviawbmlicensing*");
            var filePathWbmBase = this.GetWbmPackageLocally("elreviawbmbase*");

            if (!System.IO.File.Exists(filePathLicensing) || !System.IO.File.Exists(filePathWbmBase))
            {
                return(false);
            }

            var remoteCommandTransferWbmBase = new RemoteCommand
            {
                CmdType = ConnectionType.SCP,
                SCPSourceFilePath = filePathWbmBase,
                SCPDestinationFilePath = DeviceManager.Package_Directory_Device + Path.GetFileName(filePathWbmBase),
                Description = Resources.RemoteCommand_PackageInstall_Transfer_WbmBase,
                bCancelOnExitValue = true,
                bCancelOnErrorOutput = false,
            };

            var remoteCommandTransferWbmLicensing = new RemoteCommand
            {
                CmdType = ConnectionType.SCP,
                SCPSourceFilePath = filePathLicensing,
                SCPDestinationFilePath = DeviceManager.Package_Directory_Device + Path.GetFileName(filePathLicensing),
                Description = Resources.RemoteCommand_PackageInstall_Transfer_WbmLicensing,
                bCancelOnExitValue = true,
                bCancelOnErrorOutput = false,
            };

            // Both SCP transfers run in one batch, base first, and each is set to cancel on a
            // nonzero exit value. A nonzero exit code from either one fails the whole step.
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { remoteCommandTransferWbmBase, remoteCommandTransferWbmLicensing});
            
            if (((remoteCommandTransferWbmLicensing.Exitcode != 0) || (remoteCommandTransferWbmBase.Exitcode != 0)))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_TransferProduct, Resources.Product_Elrevia_Wbm), Severity.Error);
                return false;
            }
            // The base package is installed before licensing. Because of the short-circuit,
            // licensing is not attempted when the base install fails.
            if (!PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(filePathWbmBase), 30000.0)
                || !PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(filePathLicensing), 30000.0))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_InstallProduct, Resources.Product_Elrevia_Wbm), Severity.Error);
                return false;
            }

            return(true);
        }

        public override RemoteCommand SystemInformationCommand_RuntimeInfo
        {
            get
            {
                // Reads up to the last 1500 lines of each log under /var/log/CodeMeter and
                // discards stderr. No particular exit value is expected.
                return new RemoteCommand
                {
                    Description = Resources.SystemInfoDialog_Cmd_RuntimeInfo,
                    bNoExpectedExitValue = true,
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = true,
                    SSHCommand = "tail -n 1500 /var/log/CodeMeter/*.log 2>/dev/null",
                };
            }
        }

        private string GetWbmPackageLocally(string packagePrefix)
        {
            const string packageDelivery = "Delivery";
            // Searches the Delivery folder and all its subfolders; e.g. prefix "elreviawbmbase*"
            // plus the package extension for the current package type.
            string combinedPath = System.IO.Path.Combine(Package_Directory_Default, packageDelivery);
            var fileCache = new List<string>();
            var searchPattern = packagePrefix + DeviceUtils.PackageTypeToExtension(PackageType);

            if (Directory.Exists(combinedPath) == true)
            {
                var dirs = Directory.EnumerateFiles(combinedPath, searchPattern, SearchOption.AllDirectories);
                foreach (var path in dirs)
                {
                    fileCache.Add(path);
                }
            }

            // When several files match, the last path in enumeration order is returned. If the
            // Delivery folder is missing or nothing matches, an empty string is returned.
            if(fileCache.Count >= 1)
            {
                return fileCache.Last();
            }

            return "";
        }
    }
}
