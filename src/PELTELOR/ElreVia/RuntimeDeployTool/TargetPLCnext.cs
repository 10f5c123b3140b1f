/*
 * Describes the PLCnext target and adds an ARP dependency package to its install and remove flow.
 * InstallPrerequisites reads the versions of the elrevia-arp .deb files in the local Dependency
 * folder and reads the firmware version from the device over SSH. It picks the best-matching local
 * version and installs it with dpkg unless an installed elrevia-arp is already at least that
 * version. DoPackageRemove runs the base removal, then removes and purges elrevia-arp. Four
 * boot-app commands comment out Application entries in the global and user cfg files, in both the
 * current and the legacy cfg folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{DDF6D0F4-3DAA-43E2-8C1B-29AEA3A5AE0E}")]
    public class TargetPLCnext : TargetBase
    {
        /// <summary>
        /// One instance per target, created in the constructor and returned by every PackageMgmt
        /// get, so the refresh in InstallPrerequisites and the lookup after it act on the same
        /// object.
        /// </summary>
        DPKGPackageMgmt dpkgMgmt;
        public TargetPLCnext()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName { get { return "PLCnext"; } }

        public override string ProductName { get { return "ELREVIA Control for PLCnext SL"; } }

        public override string[] MacFilters
        {
            get 
            {
                return new string[]{
                    "00:A0:45",
                    "A8:74:1D",
                };
            }
        }

        public override string OptionHelperSubkey
        {
            get { return "{D8A4DEF4-0A35-49B8-A43B-350059D51BA4}"; }
        }

        /// <summary>
        /// Matches the owner that the cfg commands below chown their files to.
        /// </summary>
        public override string Login_NameDefault
        {
            get { return "admin"; }
        }

        public override string RuntimeRemoveBootAppCommand_GlobalCfg
        {
            get
            {
                // When the file exists, only the chown runs with the Login_Sudo prefix, giving
                // admin ownership so an admin login can rewrite it. sed then prefixes each line
                // matching "Application.<n>=" with ';', so Application.1=Foo becomes
                // ;Application.1=Foo, and writes the result to /tmp. cat copies it back over the
                // original in place, and the temp file is deleted. The unescaped dot matches any
                // character, and a missing file or a failure still exits 0 through "|| true".
                return string.Format("[ -f {1}{2}.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}.cfg; sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg >/tmp/{2}.cfg; cat /tmp/{2}.cfg >{1}{2}.cfg; rm -f /tmp/{2}.cfg) || true",
                    Login_Sudo,
                    Cfg_Directory_Target,
                    Cfg_Filename);
            }
        }

        public override string RuntimeRemoveBootAppCommand_UserCfg
        {
            get
            {
                // Same rewrite as the global command, but on <Cfg_Filename>_User.cfg;
                // Cfg_Directory_Target is joined without a separator, so it must end in "/".
                return string.Format("[ -f {1}{2}_User.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}_User.cfg; sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg >/tmp/{2}_User.cfg; cat /tmp/{2}_User.cfg >{1}{2}_User.cfg; rm -f /tmp/{2}_User.cfg) || true",
                    Login_Sudo,
                    Cfg_Directory_Target,
                    Cfg_Filename);
            }
        }

        public override string RuntimeRemoveBootAppCommand_GlobalCfg_Legacy
        {
            get
            {
                // Same rewrite as the global command, but on the file in
                // Cfg_Directory_Target_Legacy.
                return string.Format("[ -f {1}{2}.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}.cfg; sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg >/tmp/{2}.cfg; cat /tmp/{2}.cfg >{1}{2}.cfg; rm -f /tmp/{2}.cfg) || true",
                    Login_Sudo,
                    Cfg_Directory_Target_Legacy,
                    Cfg_Filename);
            }
        }

        public override string RuntimeRemoveBootAppCommand_UserCfg_Legacy
        {
            get
            {
                // User cfg variant of the rewrite, on the file in the legacy folder.
                return string.Format("[ -f {1}{2}_User.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}_User.cfg; sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg >/tmp/{2}_User.cfg; cat /tmp/{2}_User.cfg >{1}{2}_User.cfg; rm -f /tmp/{2}_User.cfg) || true",
                    Login_Sudo,
                    Cfg_Directory_Target_Legacy,
                    Cfg_Filename);
            }
        }

        public override IPackageMgmt PackageMgmt
        {
            get
            {
                return dpkgMgmt;
            }
        }


        public override bool InstallPrerequisites()
        {
            //before runtime install, check the firmware version
            //and install a matching ARP package
            List<Version> arpPackages = GetArpPackagesLocally();
            // Checked before contacting the device, so no SSH command runs when no local ARP
            // package exists; the message names the Dependency folder.
            if (arpPackages.Count == 0)
            {
                string packageDirectory = Path.Combine(this.Package_Directory_Default, "Dependency");
                UpdateMessage.ShowMessage(string.Format(Resources.PLCnextSL_NoArpPackageFound, packageDirectory),
                    PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            List<RemoteCommand> CheckPrereqCommands = new List<RemoteCommand>(1);
            RemoteCommand checkVersion = new RemoteCommand();
            checkVersion.CmdType = ConnectionType.SSH;
            // Takes the first line of the firmware file and its second space-separated field, then
            // keeps at most three dot-separated parts: a field of 2022.0.3.12345 gives 2022.0.3.
            checkVersion.SSHCommand = string.Format("cat /etc/plcnext/arpversion | head -1 | cut -f2 -d' ' | cut -f-3 -d '.'");
            checkVersion.Description = Resources.RemoteCommand_DetermineFirmwareVersion;
            checkVersion.bSuppressStdOutput = true;
            CheckPrereqCommands.Add(checkVersion);
            ExecuteCommands(CheckPrereqCommands);

            //get firmware version
            Version firmwareVersion;
            // Output that Version cannot parse, such as an empty result when the file is missing,
            // stops with an error and false.
            if (!Version.TryParse(checkVersion.sbStdOutput.ToString(), out firmwareVersion))
            {
                UpdateMessage.ShowMessage(Resources.PLCnextSL_ErrorRetrievingFirmware, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            firmwareVersion = new Version(checkVersion.sbStdOutput.ToString());
            // Starts from the lowest local version, which is kept when every package is newer than
            // the firmware and none shares its major.minor.
            var closestArpPkg = arpPackages.First();

            //find closest versioned package to firmware version
            foreach (var pkg in arpPackages)
            {
                // The list is ascending, so the last version that shares the firmware's
                // major.minor or lies below the firmware wins. With packages 2020.0, 2021.0 and
                // 2022.0, firmware 2021.6.1 takes 2020.0, then 2021.0, skips 2022.0 and ends on
                // 2021.0. Firmware 2021.0.1 with a package 2021.0.5 takes 2021.0.5, although that
                // package is newer.
                if (firmwareVersion.Major == pkg.Major &&
                    firmwareVersion.Minor == pkg.Minor)
                {
                    closestArpPkg = pkg;
                }
                else if (firmwareVersion.CompareTo(pkg) > 0)
                {
                    closestArpPkg = pkg;
                }
            }


            //now check if an arp package is installed and if install is necessary
            PackageMgmt.RefreshPackageList();
            Package arpPkg = PackageMgmt.FindPackageByName("elrevia-arp", Device.Architecture.ARM32);

            // Anything other than an installed package, including a null result, takes the else
            // branch and installs. An installed package is replaced only when the chosen version
            // is strictly newer, and new Version throws when the installed version text is not in
            // Version format.
            if (arpPkg != null && arpPkg.Status == InstallationStatus.Installed)
            {
                if (closestArpPkg.CompareTo(new Version(arpPkg.Version)) > 0)
                {
                    //this ARP package is newer than the installed one, so try to replace it
                    //version number passed into the function denotes a specific package version
                    //in the Dependency folder of PlcNext delivery
                    ExecuteCommands(GetArpPackageInstallCommands(closestArpPkg.ToString(), ""));
                }
            }
            else
            {
                //no profile installed, install closest arp dependency
                ExecuteCommands(GetArpPackageInstallCommands(closestArpPkg.ToString(), ""));
            }
            // Also reached after an install attempt; dpkg failures are masked by "|| true" and do
            // not change this result.
            return true;
        }

        /// <summary>
        /// Returns the versions taken from "elrevia-arp_arm_plcnext_&lt;version&gt;.deb" file
        /// names in the Dependency folder, ascending; names with no valid version are skipped, and
        /// a missing folder gives an empty list.
        /// </summary>
        private List<Version> GetArpPackagesLocally()
        {
            var dependencyPath = Path.Combine(this.Package_Directory_Default, "Dependency");

            var ret = new List<Version>();

            // The catch covers the folder vanishing between the Exists check and enumeration;
            // other exceptions propagate to the caller.
            try
            {
                if (Directory.Exists(dependencyPath))
                {
                    foreach (string file in Directory.EnumerateFiles(dependencyPath, "elrevia-arp_arm_plcnext_*.deb", SearchOption.TopDirectoryOnly))
                    {
                        Version ver = null;
                        // For example, elrevia-arp_arm_plcnext_2021.0.3.deb yields 2021.0.3, while
                        // a name such as elrevia-arp_arm_plcnext_latest.deb fails TryParse and is
                        // skipped.
                        if (Version.TryParse(Path.GetFileNameWithoutExtension(file).Replace("elrevia-arp_arm_plcnext_", ""), out ver))
                        {
                            ret.Add(ver);
                        }
                    }
                }
                //sort versions ascending
                ret.Sort();
            }
            catch (DirectoryNotFoundException)
            {
                //return empty list
            }
   
            return ret;
        }

        private List<RemoteCommand> GetArpPackageInstallCommands(string version, string additionalOptions)
        {
            // The file name is rebuilt from version.ToString(). This round-trips names such as
            // 2021.0.3, but a file named elrevia-arp_arm_plcnext_2021.03.0.deb was parsed as
            // 2021.3.0 and is looked for as elrevia-arp_arm_plcnext_2021.3.0.deb.
            string cfPkgPath = Path.Combine(Path.Combine(this.Package_Directory_Default, "Dependency"),
                "elrevia-arp_arm_plcnext_" + version + ".deb");


            string packageFilename = Path.GetFileName(cfPkgPath);
            List<RemoteCommand> Cmds = new List<RemoteCommand>();
            // Transfer package to target
            RemoteCommand Cmd_TransferPackage = new RemoteCommand();
            Cmd_TransferPackage.CmdType = ConnectionType.SCP;
            Cmd_TransferPackage.SCPSourceFilePath = cfPkgPath;
            Cmd_TransferPackage.SCPDestinationFilePath = this.Package_Directory_Target;
            Cmd_TransferPackage.Description = Resources.RemoteCommand_PackageInstall_Transfer_ArpPackage;
            Cmds.Add(Cmd_TransferPackage);
            // DPKG
            RemoteCommand Cmd_DPKG = new RemoteCommand();
            Cmd_DPKG.CmdType = ConnectionType.SSH;
            // The name is appended as is to Package_Directory_Target, which must end in "/"; the
            // group exits 0 through "|| true" and then waits 5 seconds.
            Cmd_DPKG.SSHCommand = string.Format("({0} dpkg {1} -i {2} 2>&1 || true); sleep 5",
                Login_Sudo,
                additionalOptions,
                this.Package_Directory_Target + Path.GetFileName(packageFilename));
            Cmd_DPKG.ExpectedExitValue = 0;
            Cmd_DPKG.Description = Resources.RemoteCommand_PackageInstall_Install_ArpPackage;
            Cmd_DPKG.bCancelOnExitValue = false;
            Cmd_DPKG.bCancelOnErrorOutput = false;
            Cmds.Add(Cmd_DPKG);

            return Cmds;
        }

        /// <summary>
        /// Runs the base removal first, then removes and purges elrevia-arp without checking
        /// whether it is installed.
        /// </summary>
        public override void DoPackageRemove()
        {
            //first cleanup elrevia package
            base.DoPackageRemove();

            //then cleanup ARP package
            List<RemoteCommand> Cmds = new List<RemoteCommand>();

            // DPKG REMOVE
            RemoteCommand Cmd_DPKG_REMOVE = new RemoteCommand();
            Cmd_DPKG_REMOVE.CmdType = ConnectionType.SSH;
            // 2>&1 merges dpkg's error text into standard output; a 5 second sleep follows before
            // the purge command runs.
            Cmd_DPKG_REMOVE.SSHCommand = string.Format("({0} dpkg -r {1} 2>&1); sleep 5",
                Login_Sudo,
                "elrevia-arp");
            Cmd_DPKG_REMOVE.ExpectedExitValue = 0;
            Cmd_DPKG_REMOVE.Description = Resources.RemoteCommand_PackageRemove_ArpPackage;
            Cmd_DPKG_REMOVE.bCancelOnErrorOutput = true;
            Cmds.Add(Cmd_DPKG_REMOVE);

            // DPKG PURGE
            RemoteCommand cmd_DPKG_PURGE = new RemoteCommand();
            cmd_DPKG_PURGE.CmdType = ConnectionType.SSH;
            // Purge also deletes the package's configuration files, which dpkg -r leaves in place.
            cmd_DPKG_PURGE.SSHCommand = string.Format("{0} dpkg --purge {1} 2>&1",
                Login_Sudo,
                "elrevia-arp");
            cmd_DPKG_PURGE.ExpectedExitValue = 0;
            cmd_DPKG_PURGE.Description = Resources.RemoteCommand_PackageRemove_Purge_ArpPackage;
            cmd_DPKG_PURGE.bCancelOnErrorOutput = true;
            Cmds.Add(cmd_DPKG_PURGE);

            ExecuteCommands(Cmds);

        }
    }
}
