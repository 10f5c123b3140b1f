using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using Renci.SshNet;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OptionStorage;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    // {AE24E650-6C92-41E8-A31E-D2E90E68274A}
    [TypeGuid("{AE24E650-6C92-41E8-A31E-D2E90E68274A}")]
    public class TargetPFC100 : TargetBase
    {
        IPKGPackageMgmt ipkgMgmt;
        public TargetPFC100()
        {
            ipkgMgmt = new IPKGPackageMgmt();
        }

        public override string TargetName { get { return "PFC100"; } }
        public override string ProductName { get { return "ELREVIA Control for PFC100 SL"; } }
        public override string[] MacFilters { get { return new string[] { "00:30:DE" }; } } //Hardware address prefix of the device's network cards. 
        public override string OptionHelperSubkey { get { return "{DA090D99-7CEB-4D0F-A13F-E2E3DF9EAA4A}"; } }
        public override PackageType PackageType { get { return PackageType.IPKG; } }

        string EntropyHelperPackageName { get { return "elreviacontrol-rng"; } }
        /// <summary>
        /// Matches versioned file names of the form "elreviacontrol-rng_&lt;anything&gt;" followed
        /// by the package file extension.
        /// </summary>
        string EntropyHelperPackagePattern { get { return EntropyHelperPackageName + "_*" + Package_FilenameExtension; } }

        #region ITarget
        public override List<RemoteCommand> TargetRebootCommands
        {
            get
            {
                List<RemoteCommand> cmds = new List<RemoteCommand>();
                // The stop commands come first in the list so the runtime is shut down before the
                // reboot command is issued.
                cmds.AddRange(RuntimeStopCommands);
                RemoteCommand cmd = new RemoteCommand();

                // SA (reboot is located in "/sbin")
                cmd.CmdType = ConnectionType.SSH;
                cmd.SSHCommand = string.Format("export PATH=/sbin:/usr/sbin:$PATH; {0} reboot", this.Login_Sudo);
                cmd.ExpectedExitValue = 0;
                cmd.Timeout = 0;
                cmd.Description = Resources.RemoteCommand_TargetReboot;

                cmds.Add(cmd);

                return cmds;
            }
        }
        #endregion

        #region IPackageMgmt
        public override IPackageMgmt PackageMgmt { get { return ipkgMgmt; } }
        #endregion

        /// <summary>
        /// Returns false only when the helper package is neither installed on the target nor found
        /// as a local file. In every other case it returns true.
        /// </summary>
        public override bool InstallPrerequisites()
        {
            string entropyHelperPackageLocalPath;

            // Check whether the entropy helper package is present on target. If present on target, nothing more to do.
            Package pkgEntropyHelper = GetEntropyHelperPackageRemote();
            // Only the target's package list decides whether to install, so local delivery files
            // are searched only when the package is missing there.
            if (null == pkgEntropyHelper) // If not present on target, get package from computer delivery.
            {
                List<string> entropyHelperPkgsLocally = GetEntropyHelperPackagesLocally();
                // No package files available on computer and package not installed on target.
                if (entropyHelperPkgsLocally.Count == 0)
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_PkgSelectedNotFound, EntropyHelperPackageName), Severity.Warning);
                    return false;       // BREAK - SUBMETHOD ERROR
                }
                else
                {
                    // Get latest package paths from list.
                    entropyHelperPackageLocalPath = entropyHelperPkgsLocally.Last();
                }

                // The file picked is the last one in enumeration order.
                ExecuteCommands(new List<RemoteCommand>() { new RemoteCommand() { CmdType = ConnectionType.SCP, SCPSourceFilePath = entropyHelperPackageLocalPath, SCPDestinationFilePath = Package_Directory_Target, Description = Resources.RemoteCommand_PackageInstall_Transfer } });
                ipkgMgmt.DoInstallPackage(Package_Directory_Target + Path.GetFileName(entropyHelperPackageLocalPath));
            }
            else
            {
                UpdateMessage.ShowMessage(string.Format(Resources.InstallPrereqs_PackageAlreadyInstalled, EntropyHelperPackageName), Severity.Information);
            }

            // Reached both when the package was already installed and right after the install
            // call.
            return true;
        }

        // Read all remote installed package names. 
        private Package GetEntropyHelperPackageRemote()
        {
            // refresh package list
            PackageMgmt.RefreshPackageList();

            // try to find target package in target package list
            Package pkgEntropyHelper = PackageMgmt.FindPackageByName(EntropyHelperPackageName);

            if (null != pkgEntropyHelper)
            {
                return pkgEntropyHelper;
            }

            // not found
            return null;
        }

        private List<string> GetEntropyHelperPackagesLocally()
        {
            // Every subfolder under "Delivery" is searched. If the folder does not exist, the list
            // comes back empty and the prerequisite step reports a warning.
            string pkgRootPath = System.IO.Path.Combine(Package_Directory_Default, "Delivery");
            List<string> pkgPaths = new List<string>();

            // Check the delivery folder for matching packages.
            if (Directory.Exists(pkgRootPath))
            {
                foreach (string pkg in Directory.EnumerateFiles(pkgRootPath, EntropyHelperPackagePattern, SearchOption.AllDirectories))
                {
                    // collect all delivery packages   
                    pkgPaths.Add(pkg);
                }
            }

            return pkgPaths;
        }
    }
}
