/*
 * Drives ipkg or opkg on a remote device over SSH, whichever is present at run time. Commands use
 * `$(which ipkg || which opkg)` or a similar fallback chain, so ipkg is chosen when both exist.
 * RefreshPackageList fills the cached AllPackages list from list_installed, whose parsed lines
 * give only name and version. It therefore stamps every entry with the one architecture that
 * GetArchitecture reads from the device. Lookups read only that cache, and installs and removals
 * do not update it. ResolveAndInstallPackage does not contact the device.
 */
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class IPKGPackageMgmt : IPackageMgmt
    {
        public PackageType PackageType { get; } = PackageType.IPKG;

        /// <summary>
        /// Replaced on every refresh and read by every lookup method.
        /// </summary>
        private List<Package> liPackages = new List<Package>();

        public string PackageFileFilter { get { return "ipkg package files (*.ipk)|*.ipk|All files (*.*)|*.*"; } }
        public bool SupportPackageManagementDialog { get { return true; } }

        /// <summary>
        /// Same probe as the dpkg variant, tried first for ipkg and then for opkg. The echoed exit
        /// status of `which` must contain 0.
        /// </summary>
        public static bool IsAvailable()
        {
            RemoteCommand currCmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = "which ipkg >/dev/null 2>&1; echo $?",
                bSuppressStdOutput = true,
                bCancelOnErrorOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand> { currCmd });

            if (currCmd.Exitcode == 0 && currCmd.stdOutputClean.Contains("0"))
            {
                return true;
            }

            currCmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = "which opkg >/dev/null 2>&1; echo $?",
                bSuppressStdOutput = true,
                bCancelOnErrorOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand> { currCmd });

            if (currCmd.Exitcode == 0 && currCmd.stdOutputClean.Contains("0"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A fixed name, because this class serves both tools.
        /// </summary>
        public string DisplayName { get { return "ipkg/opkg"; } }

        public List<Package> AllPackages { get => liPackages; set => liPackages = value; }

        /// <summary>
        /// In the shell form '(A &amp;&amp; B) || (C &amp;&amp; D)', the opkg branch runs when ipkg
        /// is missing and also when the ipkg install itself fails. ipkg gets --force-defaults
        /// --force-downgrade, and opkg gets --force-reinstall --force-downgrade, so an older or
        /// identical version can still be installed.
        /// </summary>
        public bool DoInstallPackage(string packagePathOnDevice, double timeout = 30000d)
        {
            List<RemoteCommand> cmds = new List<RemoteCommand>();
            // The two suppressed patterns match messages from the elreviacontrol postinst and
            // prerm hook scripts that mention /usr/bin/menuqtslide.
            RemoteCommand install = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"(which ipkg && {DeviceManager.Login_Sudo} $(which ipkg) install {ShellArgument.Quote(packagePathOnDevice)} --force-defaults --force-downgrade) " +
                $"|| (which opkg && {DeviceManager.Login_Sudo} $(which opkg) install {ShellArgument.Quote(packagePathOnDevice)} --force-reinstall --force-downgrade)",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Install, Path.GetFileName(packagePathOnDevice)),
                bCancelOnExitValue = true,
                bSuppressStdOutput = true,
                Timeout = timeout,
                ErrorRegexSuppressList =
                {
                    @"^\/opt\/elrevia\/scripts\/pkg-hooks\/elreviacontrol\.postinst: line \d+: .* \/usr\/bin\/menuqtslide .*",
                    @"^\/opt\/elrevia\/scripts\/pkg-hooks\/elreviacontrol\.prerm: line \d+: .* \/usr\/bin\/menuqtslide .*"
                }

            };
            cmds.Add(install);

            DeviceManager.ExecuteCommands(cmds);
            // The exit code is that of the whole chain, that is, of the last branch that ran.
            return (install.Exitcode == 0);
        }

        /// <summary>
        /// The cache is reset before parsing, so a failed list_installed leaves it empty.
        /// GetArchitecture runs as a separate remote command on every refresh, even when listing
        /// failed.
        /// </summary>
        public void RefreshPackageList()
        {
            List<RemoteCommand> cmds = new List<RemoteCommand>();

            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                Description = Resources.PackageManager_RefreshPackageList,
                SSHCommand = $"{DeviceManager.Login_Sudo} $(which ipkg || which opkg) list_installed",
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true
            };

            cmds.Add(cmd);

            DeviceManager.ExecuteCommands(cmds);
            //Reset list
            AllPackages = new List<Package>();

            string architecture = GetArchitecture();
            if (cmd.Exitcode == 0)
            {
                List<string> lines = cmd.sbStdOutput.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (string line in lines)
                {
                    Package pkg = new Package();
                    // Any line with "name - version" counts as installed, because only installed
                    // packages are listed.
                    Regex r = new Regex("([^\\s]+) - ([^\\s]+)(.*)");
                    // Groups are: 1 the name, 2 the version, 3 the rest. 'busybox - 1.31.1-r0 -
                    // core utilities' yields busybox and 1.31.1-r0. The trailing text is not kept
                    // as description.
                    if (r.IsMatch(line))
                    {
                        Match m = r.Match(line);
                        pkg.PackageName = m.Groups[1].Value;
                        string version = m.Groups[2].Value;
                        pkg.Version = version;
                        // Every entry gets the same architecture string, which is empty when
                        // GetArchitecture found none.
                        pkg.Architecture = DeviceUtils.StringToArch(architecture);
                        pkg.Description = "";

                        pkg.Status = InstallationStatus.Installed;
                        AllPackages.Add(pkg);
                    }
                }
            }
        }

        /// <summary>
        /// Runs print-architecture and reads lines shaped like 'arch armv7a 20', where group 1 is
        /// the name and group 2 the number. Lines containing 'all' or 'noarch' anywhere are
        /// skipped, and the last qualifying line wins: 'arch all 1' followed by 'arch armv7a 20'
        /// gives armv7a. Returns an empty string when the command fails or no line qualifies.
        /// </summary>
        protected string GetArchitecture()
        {
            string arch = "";

            List<RemoteCommand> cmds = new List<RemoteCommand>();

            RemoteCommand cmdArch = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} $(which ipkg || which opkg) print-architecture 2>&1",
                ExpectedExitValue = 0,
                Description = Resources.AdditionalPackage_GetArch,
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true
            };

            cmds.Add(cmdArch);

            DeviceManager.ExecuteCommands(cmds);
            if (cmdArch.ExpectedExitValue == cmdArch.Exitcode)
            {
                //Read the line with the architecture.  "arch arm-cortex_a8 16"
                List<string> lines = cmdArch.sbStdOutput.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (string line in lines)
                {
                    if (Regex.IsMatch(line, ArchLineRegex) && !line.Contains("all") && !line.Contains("noarch"))
                    {
                        arch = Regex.Match(line, ArchLineRegex).Groups[1].Value.ToString();
                    }
                }
            }

            return arch;
        }
        /// <summary>
        /// The name may hold letters, digits, underscores and hyphens. A number must follow it for
        /// the line to match.
        /// </summary>
        private string ArchLineRegex { get { return @"arch\s([\w-]+)\s([0-9]+)"; } }

        /// <summary>
        /// Removes by bare name, with no architecture suffix and no check against the cache.
        /// </summary>
        public bool DoRemovePackage(string packageName)
        {
            string Command = "remove";
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} $(which ipkg || which opkg) {Command} {ShellArgument.Quote(packageName)}",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Uninstall, packageName),
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true,
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmd });
            return (cmd.Exitcode == 0);
        }

        /// <summary>
        /// Runs one remove per package in list order without stopping at a failure. Returns true if
        /// at least one removal exited 0, and false for an empty list.
        /// </summary>
        public bool DoRemovePackages(List<Package> packages)
        {
            bool ok = false;
            foreach (Package pck in packages)
            {
                ok |= DoRemovePackage(pck.PackageName);
            }
            return ok;
        }

        /// <summary>
        /// Exact, case-sensitive match in cache order. Returns the first hit or null.
        /// </summary>
        public Package FindPackageByName(string Name)
        {
            foreach (Package item in AllPackages)
            {
                if (item.PackageName == Name)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Also requires an equal architecture. After a refresh all entries share the device
        /// architecture, so only that value can match.
        /// </summary>
        public Package FindPackageByName(string Name, Architecture Arch)
        {
            foreach (Package item in AllPackages)
            {
                if ((item.PackageName == Name) && (item.Architecture == Arch))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true for any cached entry without looking at Status. Entries created by
        /// RefreshPackageList are always Installed.
        /// </summary>
        public bool IsPackageInstalled(string packageName, out String version, out Architecture arch)
        {
            Package pkg = FindPackageByName(packageName);
            if (pkg == null)
            {
                arch = Architecture.None;
                version = "";
                return false;
            }

            arch = pkg.Architecture;
            version = pkg.Version;
            return true;
        }

        /// <summary>
        /// Takes the first installed entry in cache order whose name starts with the prefix.
        /// </summary>
        public bool HasInstalledPackageWithPrefix(string prefix, out string version)
        {
            var pkg = AllPackages.Find(pckg => pckg.Status == InstallationStatus.Installed && pckg.PackageName.StartsWith(prefix));
            if (pkg == null)
            {
                version = "";
                return false;
            }
            version = pkg.Version;
            return true;
        }

        /// <summary>
        /// No resolver is run for this manager, so callers always get false.
        /// </summary>
        public bool ResolveAndInstallPackage(string packageName)
        {
            return false;
        }
    }    
}
