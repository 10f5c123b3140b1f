/*
 * Describes the IOT2000 deployment target, where packages ship as .deb files but are installed
 * without calling dpkg. PackageMgmt hands out an ElreviaPackageMgmt, and EnablePackageMgmt reports
 * false. Installing first runs the uninstall list, which stops the runtime and then removes it
 * through a cached installer script. It then pulls install.sh out of the .deb with ar, copies it
 * to ~/.3sdpkg/ and runs it with -i on the package. Package listing for system information goes
 * through the same script, and every command list is built fresh on each property get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{E19C37E8-8ED5-4E6D-93C8-76146B0F8AB4}")]
    public class TargetIOT2000 : TargetBase
    {
        /// <summary>
        /// Created once in the constructor, so every PackageMgmt get returns this same instance.
        /// </summary>
        IPackageMgmt elreviaPkgMgmt;

        public TargetIOT2000()
        {
            elreviaPkgMgmt = new ElreviaPackageMgmt();
        }

        public override string TargetName
        {
            get
            {
                return "IOT2000";
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for IOT2000 SL";
            }
        }

        public override string[] MacFilters
        {
            get
            {
                //vendor OUI
                return new string[] { "E0:DC:A0" };
            }
        }

        public override string OptionHelperSubkey
        {
            get { return "{B5333FB0-A552-4DF9-9188-48482354C555}"; }
        }

        /// <summary>
        /// Reports false for this target even though PackageMgmt still returns a manager instance.
        /// </summary>
        public override bool EnablePackageMgmt
        {
            get
            {
                return false;
            }
        }

        //Use software updater API package management, because dpkg database is not consistent
        public override IPackageMgmt PackageMgmt
        {
            get
            {
                return elreviaPkgMgmt;
            }
        }

        public override string[] PackageArchitectures
        {
            get
            {
                return new string[] { "x86" };
            }
        }

        //Replace Commands, because the package is provided as an .deb file
        //but dpkg cannot be called, because of the dpkg database inconsistency
        public override List<RemoteCommand> PackageInstallCommand_InstallPackage
        {
            get
            {
                // The .deb is read from Package_Directory_Target by name, so it must already be on
                // the device there before this list runs; the list holds no transfer step.
                string packageFilename = Path.GetFileName(this.Package_Filename);
                List<RemoteCommand> Cmds = new List<RemoteCommand>();
                // remove old package
                Cmds.AddRange(PackageUninstallCommands);
                // Unpack archive
                RemoteCommand Cmd_Unpack = new RemoteCommand();
                Cmd_Unpack.CmdType = ConnectionType.SSH;
                // ar extracts only the install.sh member of the .deb into the session's current
                // directory, which the chmod and cp steps then use by relative path.
                Cmd_Unpack.SSHCommand = string.Format("{0} ar x {1} install.sh || true",
                    Login_Sudo,
                    Package_Directory_Target + QuoteShellArgument(Path.GetFileName(packageFilename)));
                // Every step in this list ends in "|| true", so its shell exit status is 0 even
                // when the step itself fails.
                Cmd_Unpack.ExpectedExitValue = 0;
                Cmd_Unpack.Description = Resources.RemoteCommand_PackageInstall_PrepareInstall;
                Cmd_Unpack.bCancelOnExitValue = true;
                Cmds.Add(Cmd_Unpack);
                // Make executable
                RemoteCommand Cmd_Exec = new RemoteCommand();
                Cmd_Exec.CmdType = ConnectionType.SSH;
                Cmd_Exec.SSHCommand = string.Format("{0} chmod +x ./install.sh || true;", Login_Sudo);
                Cmd_Exec.ExpectedExitValue = 0;
                Cmd_Exec.Description = Resources.RemoteCommand_PackageInstall_PrepareInstall;
                Cmd_Exec.bCancelOnExitValue = true;
                Cmds.Add(Cmd_Exec);
                // Prepare directory
                RemoteCommand Cmd_PreparePkgDir = new RemoteCommand();
                Cmd_PreparePkgDir.CmdType = ConnectionType.SSH;
                Cmd_PreparePkgDir.SSHCommand = string.Format("{0} mkdir -p ~/.3sdpkg/ || true", Login_Sudo);
                Cmd_PreparePkgDir.ExpectedExitValue = 0;
                Cmd_PreparePkgDir.Description = Resources.RemoteCommand_PackageInstall_PrepareInstall;
                Cmd_PreparePkgDir.bCancelOnExitValue = true;
                Cmds.Add(Cmd_PreparePkgDir);
                // Prepare installer
                RemoteCommand Cmd_PrepareInstaller = new RemoteCommand();
                Cmd_PrepareInstaller.CmdType = ConnectionType.SSH;
                Cmd_PrepareInstaller.SSHCommand = string.Format("{0} cp ./install.sh ~/.3sdpkg/install.sh || true", Login_Sudo);
                Cmd_PrepareInstaller.ExpectedExitValue = 0;
                Cmd_PrepareInstaller.Description = Resources.RemoteCommand_PackageInstall_PrepareInstall;
                Cmd_PrepareInstaller.bCancelOnExitValue = true;
                Cmds.Add(Cmd_PrepareInstaller);
                // install package
                RemoteCommand Cmd_Install = new RemoteCommand();
                Cmd_Install.CmdType = ConnectionType.SSH;
                Cmd_Install.SSHCommand = string.Format("{0}  ~/.3sdpkg/install.sh -i {1} || true",
                    Login_Sudo,
                    Package_Directory_Target + QuoteShellArgument(Path.GetFileName(packageFilename)));
                Cmd_Install.ExpectedExitValue = 0;
                Cmd_Install.Description = Resources.RemoteCommand_PackageInstall_Install;
                Cmd_Install.bCancelOnExitValue = true;
                // This is the only step in the list given its own timeout.
                Cmd_Install.Timeout = 60 * 1000;
                Cmds.Add(Cmd_Install);

                return Cmds;
            }
        }

        /// <summary>
        /// Single-quotes the value for the remote shell, turning each ' into '\''; for example
        /// a'b.deb becomes 'a'\''b.deb', and null becomes ''.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        //Replace Commands, because the package is provided as an .deb file
        //but dpkg cannot be called, because of the dpkg database inconsistency
        public override List<RemoteCommand> PackageUninstallCommands
        {
            get
            {
                List<RemoteCommand> Cmds = new List<RemoteCommand>();
                Cmds.AddRange(RuntimeStopCommands);
                RemoteCommand Cmd_Uninstall = new RemoteCommand();
                Cmd_Uninstall.CmdType = ConnectionType.SSH;
                // Removal is always by this fixed name, whatever Package_Filename holds.
                string targetRtsName = "elreviacontrol";
                // The script test runs first; when no cached installer exists, the command ends
                // through "|| true" with exit 0, so a clean device does not fail here. The tilde
                // is expanded by the login shell before any Login_Sudo prefix takes effect.
                Cmd_Uninstall.SSHCommand = string.Format("{0} [ -f ~/.3sdpkg/install.sh ] &&  ({0}  ~/.3sdpkg/install.sh -r {1} 2>&1) || true",
                    Login_Sudo,
                    targetRtsName);
                Cmd_Uninstall.ExpectedExitValue = 0;
                Cmd_Uninstall.Description = Resources.RemoteCommand_PackageRemove;
                Cmd_Uninstall.bCancelOnErrorOutput = true;
                Cmds.Add(Cmd_Uninstall);

                return Cmds;
            }
        }

        // Use different output limitations, because we have no dpkg database access
        public override RemoteCommand SystemInformationCommand_PackageInfo
        {
            get
            {
                RemoteCommand Cmd = new RemoteCommand(); ;
                Cmd.CmdType = ConnectionType.SSH;
                // head -n 1500 keeps at most the first 1500 lines of the listing; error output
                // does not cancel, because bCancelOnErrorOutput is false.
                Cmd.SSHCommand = string.Format("{0} ~/.3sdpkg/install.sh -l elreviacontrol | head -n 1500;", Login_Sudo);
                Cmd.ExpectedExitValue = 0;
                Cmd.bCancelOnErrorOutput = false;
                Cmd.Description = Resources.SystemInfoDialog_Cmd_PackageInfo;
                return Cmd;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so any call on this target does nothing in place of the
        /// base version.
        /// </summary>
        public override void CheckInstallEdgeGateway()
        {
            // NOP
        }
    }
}
