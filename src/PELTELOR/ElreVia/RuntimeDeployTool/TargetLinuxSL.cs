using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Implementation of Linux target<br/><see cref="TargetBase"/>
    /// </summary>
    /// <remarks>
    /// To implement/overwrite a target creation on your OWN, you can create your own <see cref="ITarget"/> derivate
    /// </remarks>
    [TypeGuid("{D11E9883-7B4D-4C49-BFA2-A8A7C0EDC103}")]
    public class TargetLinuxSL : TargetBase
    {
        #region fields
        /// <summary>
        /// Single dpkg-based package manager, created in the constructor and returned by
        /// PackageMgmt, so every refresh and lookup in this class shares its state.
        /// </summary>
        private DPKGPackageMgmt dpkgMgmt;
        /// <summary>
        /// Backing list for ExtensionPackageNames; it stays null until that property is first read.
        /// </summary>
        private List<string> _ExtensionPackageNames = null;
        #endregion

        public TargetLinuxSL()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        #region overrides

        public override string TargetName { get { return "Linux"; } }
        public override string ProductName { get { return "ELREVIA Control for Linux SL"; } }

        /// <remarks>
        /// returns the Guid of the subkey in the "ElreViaControl.cfg" which contains the helper file of the respective target. (to get the right keys for the target visu/debugging)
        /// <para>
        /// Can be obtained from the ElreViaControl_[TargetTypLinux/VxWorks].cfg in the target package
        /// </para>
        /// </remarks>
        public override string OptionHelperSubkey { get { return "{2B8D15B4-5EEF-480F-95BD-CD2BC4E1C8D5}"; } }
        public override string Login_NameDefault { get { return "root"; } }

        public override IPackageMgmt PackageMgmt { get { return dpkgMgmt; } }
        /// <summary>
        /// InstallPrerequisites uses only the first entry, so this value becomes part of the prefix
        /// "elreviacontrol_x64_linux_V" that it strips from the filename.
        /// </summary>
        public override string[] PackageArchitectures { get { return new string[] { "x64" }; } }
        /// <summary>
        /// Architecture suffix of the codemeter package files, used both to search the Dependency
        /// folder and to build the name of the file to transfer; it is virtual so a derived target
        /// can change it.
        /// </summary>
        public virtual string CodemeterArchitecture { get { return "amd64"; } }
        /// <see cref="ITarget.InstallPrerequisites()"/>
        public override bool InstallPrerequisites()
        {
            string version = new string(
                // remove possible suffixes
                Path.GetFileNameWithoutExtension(Package_Filename).Replace($"elreviacontrol_{PackageArchitectures[0]}_linux_V", "")
                // keep numbers and dots
                .TakeWhile(c => Char.IsDigit(c) || c == '.').ToArray());

            Version baseVersion = new Version("0.0.0.0");
            ParsedPackageName parsed;
            // If that text is not a valid version, the general package-name parser is tried on the
            // full filename as a fallback.
            if (!Version.TryParse(version, out baseVersion) &&
                Package.ParsePackageFileName(Path.GetFileName(Package_Filename), out parsed))
            {
                baseVersion = new Version(parsed.VersionStr);
            }
            //runtime version has dependency to WIBU for version >= 3.5.15.0
            if (baseVersion >= new Version(3, 5, 15, 0))
            {
                bool installLite = baseVersion >= new Version(3, 5, 15, 40); // as of 3.5.15.40 embedded SL variant requires CM Lite
                List<string> packageVersions = GetWibuPackagesLocally(installLite); // get stored dependency
                // Without a local package file nothing can be installed, so setup stops with a
                // fatal message.
                if (packageVersions.Count == 0) // no packages available locally -> out of service operation
                {
                    UpdateMessage.ShowMessage(Resources.LinuxSL_WIBUSetupError, PELTELOR.ElreVia.Core.Messages.Severity.FatalError);
                    return false;
                }

                // Returns the installed codemeter package if present, otherwise the installed
                // codemeter-lite, otherwise null.
                Package wibuRemote = GetWibuPackageRemote();
                if (wibuRemote != null) // installed WIBU package found remote -> offer user to install newer version
                {
                    bool replace = false;
                    // A swap is needed when the installed variant is not the one this runtime
                    // version calls for.
                    if ((String.Compare(wibuRemote.PackageName, "codemeter") == 0 && installLite) ||
                        (String.Compare(wibuRemote.PackageName, "codemeter-lite") == 0 && !installLite))
                    { replace = true; }

                    // Compares version strings with String.Compare against the last file found
                    // locally. It prompts when a swap is needed, or when the installed version
                    // sorts strictly before the local one: installed "7.40" against local "7.60"
                    // prompts, while an equal or higher installed version with no swap is left
                    // alone.
                    if ((String.Compare(wibuRemote.Version, packageVersions.Last()) != 0 || replace) &&
                        (String.Compare(wibuRemote.Version, packageVersions.Last()) <= 0 || replace)) // prohibit downgrade
                    {
                        string installedWibuPackageName = (String.Compare(wibuRemote.PackageName, "codemeter") == 0) ? "CodeMeter" : "CodeMeter Lite";
                        string newWibuPackageName = (installLite) ? "CodeMeter Lite" : "CodeMeter";

                        string title = Resources.LinuxSL_InstallWIBUDialogTitle;
                        if (MessageBox.Show(string.Format(Resources.LinuxSL_InstallWIBUDialogText,
                            installedWibuPackageName, wibuRemote.Version, newWibuPackageName, packageVersions.Last(), Environment.NewLine, replace ? Resources.LinuxSL_InstallWIBUDialogText_Replace : Resources.LinuxSL_InstallWIBUDialogText_Upgrade, replace ? Resources.LinuxSL_InstallWIBUDialogText_With : Resources.LinuxSL_InstallWIBUDialogText_To, installLite ? Resources.LinuxSL_InstallWIBUDialogText_CMLite : ""),
                            title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The old variant is removed first because the two variants are
                            // separate dpkg packages. The local file is then installed with
                            // --force-confnew, so dpkg takes the new package's configuration
                            // files.
                            if (replace)
                            {
                                ExecuteCommands(GetWibuPackageRemoveCommands(wibuRemote.PackageName));
                            }
                            ExecuteCommands(GetWibuPackageInstallCommands(packageVersions.Last(), "--force-confnew", installLite));
                        }
                        else if (replace && !installLite)
                        { // user doesnt want to install -> out of service operation
                            UpdateMessage.ShowMessage(Resources.LinuxSL_WIBUSetupCancelled, PELTELOR.ElreVia.Core.Messages.Severity.FatalError);
                            return false;
                        }
                    }
                }
                else //installed package not found in database
                {
                    if (wibuRemote != null && wibuRemote.Status != InstallationStatus.Installed)
                    {
                        UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_WibuPackageStatusError, wibuRemote.Status), PELTELOR.ElreVia.Core.Messages.Severity.FatalError);
                        return false;
                    }
                    // No variant is installed on the device, so the last local package is
                    // installed without asking.
                    ExecuteCommands(GetWibuPackageInstallCommands(packageVersions.Last(), "", installLite));
                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes the device package list before each lookup so the result reflects the device's
        /// current state; a package that is found but not in Installed status counts as absent.
        /// </summary>
        private Package GetWibuPackageRemote()
        {
            PackageMgmt.RefreshPackageList();
            Package package = PackageMgmt.FindPackageByName("codemeter");
            if (package != null && package.Status == InstallationStatus.Installed)
            {
                return package;
            }
            package = PackageMgmt.FindPackageByName("codemeter-lite");
            if (package != null && package.Status == InstallationStatus.Installed)
            {
                return package;
            }
            return null;
        }

        /// <summary>
        /// Collects version strings from files named like "codemeter_*_amd64" plus the package
        /// extension at the top level of the Dependency folder; for example "codemeter_7.60_amd64"
        /// yields "7.60". The "codemeter_" pattern does not match "codemeter-lite_" files, so each
        /// variant gets its own list. The order follows the file enumeration, and a missing folder
        /// gives an empty list.
        /// </summary>
        private List<string> GetWibuPackagesLocally(bool lite)
        {
            string dependecies = Path.Combine(Package_Directory_Default, "Dependency");
            List<string> versions = new List<string>();

            string wibuName = "codemeter" + (lite ? "-lite_" : "_");
            string wibuPackage = wibuName + "*_" + CodemeterArchitecture + Package_FilenameExtension;
            if (Directory.Exists(dependecies))
            {
                foreach (string name in Directory.EnumerateFiles(dependecies, wibuPackage, SearchOption.TopDirectoryOnly))
                {
                    string version = Path.GetFileNameWithoutExtension(name).Replace(wibuName, "").Replace("_" + CodemeterArchitecture, "");
                    versions.Add(version);
                }
            }
            return versions;
        }

        /// <summary>
        /// Builds two commands for ExecuteCommands: an SCP copy of the local Dependency file to
        /// Package_Directory_Target, then an SSH dpkg install of that copy. The version must match
        /// a file name in the form GetWibuPackagesLocally returns.
        /// </summary>
        public List<RemoteCommand> GetWibuPackageInstallCommands(string version, string additionalOptions, bool lite)
        {
            string wibuName = "codemeter" + (lite ? "-lite_" : "_");
            string remotePackageFilename = System.IO.Path.Combine(System.IO.Path.Combine(Package_Directory_Default, "Dependency"), wibuName + $"{version}_{CodemeterArchitecture}{Package_FilenameExtension}");
            string filename = Path.GetFileName(remotePackageFilename);

            List<RemoteCommand> wibuInstallCommands = new List<RemoteCommand>();
            //Transfer
            RemoteCommand transferPackage = new RemoteCommand();
            transferPackage.CmdType = ConnectionType.SCP;
            transferPackage.SCPSourceFilePath = remotePackageFilename;
            transferPackage.SCPDestinationFilePath = Package_Directory_Target;
            transferPackage.Description = Resources.RemoteCommand_PackageInstall_Transfer_CodemeterRuntime;
            // The transfer aborts the sequence on a non-zero exit value but ignores error output.
            transferPackage.bCancelOnExitValue = true;
            transferPackage.bCancelOnErrorOutput = false;
            wibuInstallCommands.Add(transferPackage);

            RemoteCommand installCommand = new RemoteCommand();
            installCommand.CmdType = ConnectionType.SSH;
            // The destination path is built by plain concatenation, so Package_Directory_Target
            // has to end with a separator. Stderr is merged into stdout, and "|| true" makes the
            // shell's exit status zero even when dpkg fails, so the exit value check always
            // passes.
            installCommand.SSHCommand = string.Format("{0} dpkg {1} -i {2} 2>&1 || true", Login_Sudo, additionalOptions, Package_Directory_Target + Path.GetFileName(filename));
            installCommand.ExpectedExitValue = 0;
            installCommand.Description = Resources.RemoteCommand_PackageInstall_Install_CodemeterRuntime;
            installCommand.bCancelOnExitValue = true;
            installCommand.bCancelOnErrorOutput = false;
            wibuInstallCommands.Add(installCommand);
            return wibuInstallCommands;
        }

        public List<RemoteCommand> GetWibuPackageRemoveCommands(string name)
        {
            // Starts from a copy of the base class's uninstall commands, so the base list itself
            // is not changed, then appends dpkg -r and dpkg --purge for the given package; unlike
            // the install, these steps cancel on any error output.
            var wibuRemoveCommands = new List<RemoteCommand>(PackageUninstallCommands);
            RemoteCommand removeCommand = new RemoteCommand();
            removeCommand.CmdType = ConnectionType.SSH;
            removeCommand.SSHCommand = string.Format("{0} dpkg -r {1} 2>&1", Login_Sudo, name);
            removeCommand.ExpectedExitValue = 0;
            removeCommand.Description = Resources.RemoteCommand_PackageRemove_CodemeterRuntime;
            removeCommand.bCancelOnErrorOutput = true;
            wibuRemoveCommands.Add(removeCommand);

            RemoteCommand purgeCommand = new RemoteCommand();
            purgeCommand.CmdType = ConnectionType.SSH;
            purgeCommand.SSHCommand = string.Format("{0} dpkg --purge {1} 2>&1", Login_Sudo, name);
            purgeCommand.ExpectedExitValue = 0;
            purgeCommand.Description = Resources.RemoteCommand_PackageRemove_Purge_CodemeterRuntime;
            purgeCommand.bCancelOnErrorOutput = true;
            wibuRemoveCommands.Add(purgeCommand);

            return wibuRemoveCommands;
        }

        public override void DoPackageRemove()
        {
            // The runtime is removed first; only then is the user asked whether to also remove the
            // installed codemeter variant, which stays if they decline.
            base.DoPackageRemove();
            Package installedPackage = GetWibuPackageRemote();
            if (installedPackage != null)
            {
                string packageDescription = (String.Compare(installedPackage.PackageName, "codemeter") == 0) ? "CodeMeter" : "CodeMeter Lite";
                string title = Resources.LinuxSL_RemoveWIBUDialogTitle;
                if (MessageBox.Show(string.Format(Resources.LinuxSL_RemoveWIBUDialogText, packageDescription, installedPackage.Version, Environment.NewLine), title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    ExecuteCommands(GetWibuPackageRemoveCommands(installedPackage.PackageName));
                }
            }
        }

        public override RemoteCommand SystemInformationCommand_PackageInfo
        {
            get
            {
                // Extension package names are joined with spaces; an empty list adds nothing to
                // the command.
                string deps = string.Join(" ", ExtensionPackageNames);

                // Command combines following information in one command (because one command is only executed if all previous was successful)
                // 1. list installed packages
                RemoteCommand cmd = base.SystemInformationCommand_PackageInfo;
                // Replaces the SSH command of the base's package-info command with one dpkg -l
                // call covering the runtime package, both codemeter variants and the extensions,
                // capped at 1500 lines of output.
                cmd.SSHCommand = string.Format("{0} dpkg -l {1} | head -n 1500;", Login_Sudo, $"{Package_Name} codemeter codemeter-lite {deps}");
                return cmd;
            }
        }

        public List<string> ExtensionPackageNames
        {
            // The list is created on first access and then reused, so names that callers add to it
            // appear in the package-info command.
            get { return _ExtensionPackageNames == null ? (_ExtensionPackageNames = new List<string>()) : _ExtensionPackageNames; }
        }
        #endregion
    }
}
