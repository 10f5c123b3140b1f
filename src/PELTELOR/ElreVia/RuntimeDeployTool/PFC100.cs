/*
 * Deploys the runtime package to a device identified as a PFC100 SL over SSH. IsDeviceMatch runs a
 * remote identification command and matches its output against TargetIdentifierRegex. Install
 * resolves the package file, optionally ensures an entropy helper package on the device, prepares
 * the install and then installs. The reboot commands stop the runtime before rebooting. The helper
 * step copies a locally found package file to the device by SCP and installs it, and runs only
 * when CheckEntropyHelper returns true, which this class leaves false for derived classes to
 * override.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    /// <summary>
    /// Class for handing deploy operations for the PFC100 product.
    /// </summary>
    public class PFC100 : ProductBase, IRemoveBootApp, ICustomReboot
    {
        #region Constructor
        public PFC100(string APRoot)
            : base(APRoot)
        {
        }
        #endregion

        #region Virtual properties
        /// <summary>
        /// The regex for identifying the target.
        /// </summary>
        protected virtual string TargetIdentifierRegex 
        {
            get
            {
                // Regex.IsMatch searches the whole cleaned stdout of the identification command,
                // so any output containing a space followed by 750-81 counts; being virtual, a
                // subclass can reuse IsPfc with its own pattern.
                return ".* 750-81.*"; // Pfc 100 SL
            }
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            // The deviceInfo argument is not read; the result comes from running the
            // identification command on the device in IsPfc.
            return IsPfc();
        }

        /// <summary>Gets if this product installation is exclusive,
        /// i.e. if it should be the only product that's installed.</summary>
        public override bool IsExclusiveProduct
        {
            get { return true; }
        }
        #endregion

        #region IRemoveBootApp
        /// <inheritdoc/>
        public void RemoveBootApp(object sender, EventArgs e)
        {
            RemoveBootAppDefault();
        }
        #endregion

        #region virtual properties
        /// <inheritdoc/>
        public override string SysVActiveIdentifier
        {
            get { return "elreviacontrol running"; }
        }
        /// <inheritdoc/>
        public override string SysVInactiveIdentifier
        {
            get { return "elreviacontrol not running"; }
        }
        /// <summary>
        /// Check for helper packages.
        /// </summary>
        protected virtual bool CheckEntropyHelper
        {
            get { return false; }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Identifies the device as PFC100.
        /// </summary>
        /// <returns> True if PFC device.</returns>
        private bool IsPfc()
        {
            string pfcCheck = @"/etc/config-tools/get_coupler_details";
            // If the config tool file is absent, the trailing "|| false" forces a non-zero exit;
            // bCancelOnErrorOutput is off and no exit value is expected, so a failed probe just
            // yields a non-zero Exitcode.
            RemoteCommand identifyPfc = new RemoteCommand()
            {
                bCancelOnErrorOutput = false,
                bNoExpectedExitValue = true,
                bSuppressStdOutput = true,
                bSuppressErrOutput = true,
                CmdType = ConnectionType.SSH,
                SSHCommand =
                    "[ -f " + pfcCheck + " ] && " + DeviceManager.Login_Sudo + " " + pfcCheck +
                    " product-description" + " || false",
            };

            // Send the identification command.
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { identifyPfc });
            // Both checks are needed: a zero exit only shows the tool ran, while the pattern
            // decides whether the device is this product.
            return identifyPfc.Exitcode == 0 && Regex.IsMatch(identifyPfc.stdOutputClean, TargetIdentifierRegex);
        }
        #endregion

        #region Properties
        public override string ProductName { get { return "ELREVIA Control for PFC100 SL"; } }

        private string EntropyHelperPackageName { get { return "elreviacontrol-rng"; } }

        /// <summary>Additional helper package pattern for support of PFC100.</summary>
        private string EntropyHelperPackagePattern
        {
            // Builds a search pattern of the helper name, an underscore, any text, then the
            // extension for the current PackageType, as used by Directory.EnumerateFiles below.
            get { return EntropyHelperPackageName + "_*" + DeviceUtils.PackageTypeToExtension(PackageType); }
        }
        #endregion
        /// <inheritdoc/>
        public override List<RemoteCommand> TargetRebootCommands
        {
            get
            {
                List<RemoteCommand> cmds = new List<RemoteCommand>();
                // Runtime stop commands go first in the list so the runtime is stopped before
                // reboot runs; PATH is extended with /sbin and /usr/sbin so the shell can find
                // reboot there.
                cmds.AddRange(RuntimeStopCommands);
                RemoteCommand cmd = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("export PATH=/sbin:/usr/sbin:$PATH; {0} reboot", DeviceManager.Login_Sudo),
                    ExpectedExitValue = 0,
                    Timeout = 0,
                    Description = Resources.RemoteCommand_TargetReboot
                };
                cmds.Add(cmd);
                return cmds;
            }
        }

        #region Helper Method
        /// <summary>
        /// Query for RNG package in the target system.
        /// </summary>
        /// <returns>The package.</returns>
        private Package GetEntropyHelperPackageRemote()
        {
            // The package list is refreshed before the lookup so it reflects the device's current
            // state; null means not installed, which makes CheckInstallEntropyHelper copy and
            // install the helper.
            PackageMgmt.RefreshPackageList();
            Package p = PackageMgmt.FindPackageByName(EntropyHelperPackageName);
            return p != null ? p : null;
        }

        /// <summary>
        /// Query for  rng package  locally.
        /// </summary>
        /// <returns>The list of packages.</returns>
        private List<string> GetEntropyHelperPackagesLocally()
        {
            // Searches Delivery below the default package directory, including subfolders; a
            // missing folder gives an empty list, which the caller reports as package not found.
            var pkgFolder = Path.Combine(Package_Directory_Default, "Delivery");

            var outList = new List<string>();
            if (Directory.Exists(pkgFolder))
            {
                foreach (var tmpFilePath in Directory.EnumerateFiles(pkgFolder, EntropyHelperPackagePattern, SearchOption.AllDirectories))
                {
                    outList.Add(tmpFilePath);
                }
            }

            return outList;
        }

        /// <inheritdoc/>
        public override bool Install(string version, string arch)
        {
            // The package path must be set first because the final install uses its file name; the
            // helper must be in place before preparation, and any step returning false aborts with
            // false.
            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }

            if (CheckEntropyHelper && !CheckInstallEntropyHelper())
            {
                return false;
            }

            if (!PrepareInstallDefault())
            {
                return false;
            }

            // Installs from the device package directory using only the file name of the local
            // package path; the gateway check is emitted only after success.
            bool success = PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000);

            // notify only if installation was successful
            if (success) { MessageService.EmitCheckGateway(); }

            return success;
        }

        /// <summary>
        /// Returns true unchanged when the helper is already on the device; otherwise copies the
        /// last enumerated local helper file to the device package directory and returns the result
        /// of installing it, showing errors as messages and returning false.
        /// </summary>
        private bool CheckInstallEntropyHelper()
        {
            //Check if PFC100 RNG package is already installed
            if (GetEntropyHelperPackageRemote() == null)
            {
                List<String> packageList = GetEntropyHelperPackagesLocally();

                if (packageList.Count == 0) // package files not available
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_PkgSelectedNotFound, EntropyHelperPackageName), PELTELOR.ElreVia.Core.Messages.Severity.Error);
                    return false;
                }

                var destinationFilePath = DeviceManager.Package_Directory_Device + Path.GetFileName(packageList.Last());
                RemoteCommand scp = new RemoteCommand()
                {
                    CmdType = ConnectionType.SCP,
                    SCPSourceFilePath = packageList.Last(),
                    SCPDestinationFilePath = destinationFilePath,
                    Description = Resources.Info_TransferEntropyHelper,
                    bSuppressStdOutput = true
                };

                DeviceManager.ExecuteCommands(new List<RemoteCommand> { scp });

                // A non-zero SCP exit stops here, so no install runs for a file that may not have
                // arrived.
                if (scp.Exitcode != 0)
                {
                    UpdateMessage.ShowMessage(Resources.Error_TransferEntropyHelper, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                    return false;
                }

                return PackageMgmt.DoInstallPackage(destinationFilePath, 30000);
            }

            UpdateMessage.ShowMessage(string.Format(Resources.InstallPrereqs_PackageAlreadyInstalled, EntropyHelperPackageName), PELTELOR.ElreVia.Core.Messages.Severity.Information);
            return true;
        }

        /// <summary> Reboot command </summary>
        /// <inheritdoc />
        public RemoteCommand GetRebootCommand()
        {
            // Same reboot command as in TargetRebootCommands, but on its own, without the runtime
            // stop commands before it.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("export PATH=/sbin:/usr/sbin:$PATH; {0} reboot", DeviceManager.Login_Sudo),
                ExpectedExitValue = 0,
                Timeout = 0,
                Description = Resources.RemoteCommand_TargetReboot
            };
        }
        #endregion
    }
}
