/*
 * Drives dpkg on a remote device over SSH. Each operation builds one or more RemoteCommand
 * objects, runs them through DeviceManager.ExecuteCommands, and reads back exit codes and captured
 * output. RefreshPackageList parses `dpkg -l` into the cached liPackages list. FindPackageByName,
 * IsPackageInstalled, HasInstalledPackageWithPrefix and DoRemovePackage read only that cache, so
 * they see the device as of the last refresh. Installs and removals change the device but not the
 * cache, so a caller must refresh again to see their effect. ResolveAndInstallPackage uses apt to
 * fetch a package and its dependencies from the device's repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    //--------------------------
    //-------------------------- DPKG Packagemgmt --------------------------
    //--------------------------
    public class DPKGPackageMgmt : IPackageMgmt
    {
        /// <summary>
        /// Cache of parsed packages. RefreshPackageList replaces it with a new list on every call,
        /// and the AllPackages setter can swap in a caller's list.
        /// </summary>
        private List<Package> liPackages = new List<Package>();

        public DPKGPackageMgmt()
        {
        }
        /// <summary>
        /// Filter in the 'label|pattern' pair format of file dialogs, offering .deb files first and
        /// all files second.
        /// </summary>
        public string PackageFileFilter { get { return "debian package files (*.deb)|*.deb|All files (*.*)|*.*"; } }
        public bool SupportPackageManagementDialog { get { return true; } }

        /// <summary>
        /// The remote line ends with echo, so its own exit code says little. The real test is the
        /// printed exit status of `which`, which is 0 only when dpkg is on the remote PATH. The
        /// Exitcode check guards against the SSH command itself failing.
        /// </summary>
        public static bool IsAvailable()
        {
            RemoteCommand currCmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = "which dpkg >/dev/null 2>&1; echo $?",
                bSuppressStdOutput = true,
                bCancelOnErrorOutput = true
            };
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { currCmd });
            return (currCmd.Exitcode == 0 && currCmd.stdOutputClean.Contains("0"));
        }
        /// <summary>
        /// Built from the runtime type name: 'DPKGPackageMgmt' becomes 'DPKG', then 'dpkg'.
        /// </summary>
        public string DisplayName => this.GetType().Name.Replace("PackageMgmt", "").ToLower();
        /// <summary>
        /// Always DPKG for this package manager.
        /// </summary>
        public PackageType PackageType { get; } = PackageType.DPKG;
        public List<Package> AllPackages { get => liPackages; set => liPackages = value; }

        /// <summary>
        /// The list is reset even when dpkg -l fails, so a failed refresh leaves the cache empty
        /// rather than stale.
        /// </summary>
        public virtual void RefreshPackageList()
        {
            List<RemoteCommand> cmds = new List<RemoteCommand>();

            // Both cancel flags are false, so the Exitcode check below alone decides whether the
            // output is parsed.
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                Description = Resources.PackageManager_RefreshPackageList,
                SSHCommand = $"{DeviceManager.Login_Sudo} dpkg -l",
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true
            };

            cmds.Add(cmd);

            DeviceManager.ExecuteCommands(cmds);
            //Reset list
            liPackages = new List<Package>();
            if (cmd.Exitcode == 0)
            {
                bool readPackages = false;
                List<string> lines = cmd.sbStdOutput.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (string line in lines)
                {
                    // dpkg -l prints a header whose last line begins with '+++'. Only the lines
                    // after it are package rows.
                    if (line.StartsWith("+++"))
                    {
                        readPackages = true;//set flag if package list starts
                    }
                    else if (readPackages)
                    {
                        Package pkg = new Package();
                        // Groups are: 1 the desired-action letter, 2 the current-status letter, 3
                        // the name, 4 a version starting with a digit, 5 the architecture, 6 the
                        // rest as description. For 'ii  libc6:amd64  2.31-13  amd64  GNU C
                        // Library' this yields libc6:amd64, 2.31-13 and amd64. Rows that do not
                        // match are skipped.
                        Regex r = new Regex("([^\\s])([^\\s])\\s+([^\\s]+)\\s+([0-9][^\\s]*)\\s+([^\\s]+)\\s+(.*)");
                        if (r.IsMatch(line))
                        {
                            Match m = r.Match(line);
                            // Multiarch names such as 'libc6:amd64' keep only the part before the
                            // first colon, 'libc6'. The architecture comes from group 5 instead.
                            pkg.PackageName = m.Groups[3].Value.Contains(":") ? m.Groups[3].Value.Split(':').First() : m.Groups[3].Value;
                            //Version
                            pkg.Version = m.Groups[4].Value;
                            //Architecture
                            pkg.Architecture = DeviceUtils.StringToArch(m.Groups[5].Value);
                            pkg.Description = m.Groups[6].Value;
                            // Status comes from the second letter, which is the package's current
                            // state. The first letter is only the requested action.
                            pkg.Status = DeviceUtils.StringToInstallationStatus(m.Groups[2].Value);
                            liPackages.Add(pkg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes all given packages in one dpkg call. Each name gets ':' plus ArchToString of its
        /// architecture appended, unless Architecture is None or All, in which case the bare name
        /// is used.
        /// </summary>
        public bool DoRemovePackages(List<Package> packages)
        {
            string packagestr = "";
            List<string> packagelist = new List<string> { };
            List<string> quotedPackagelist = new List<string> { };
            foreach (Package pkg in packages)
            {
                string arch = "";
                if ((pkg.Architecture != Architecture.None) && (pkg.Architecture != Architecture.All))
                {
                    arch = ":" + DeviceUtils.ArchToString(pkg.Architecture);
                }
                packagelist.Add(pkg.PackageName + arch);
                // The quoted form goes into the shell command, and the unquoted form is only used
                // for the description text.
                quotedPackagelist.Add(ShellArgument.Quote(pkg.PackageName + arch));
            }
            packagestr = string.Join(" ", packagelist);
            string quotedPackagestr = string.Join(" ", quotedPackagelist);
            // --force-depends lets dpkg remove a package even while others still depend on it.
            // 2>&1 folds dpkg's stderr into stdout.
            RemoteCommand cmdRmCmp = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} dpkg --force-depends -r {quotedPackagestr} 2>&1",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Uninstall, string.Join(" ", new string[] { packagestr })),
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true
            };

            // Runs after the remove step and also deletes the packages' configuration files.
            RemoteCommand cmdRmCmp2 = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} dpkg --force-depends --purge {quotedPackagestr} 2>&1",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_PackageRemove_Purge_ArpPackage,
                bCancelOnErrorOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdRmCmp, cmdRmCmp2 });
            // Only the remove step's exit code decides the result. The purge step's exit code is
            // not checked.
            return (cmdRmCmp.Exitcode == 0);
        }

        /// <summary>
        /// Takes the first cached entry with this name, whatever its architecture. A name missing
        /// from the cache counts as success without any remote command, so with an unrefreshed
        /// cache nothing is removed.
        /// </summary>
        public bool DoRemovePackage(string packageName)
        {
            Package pck = FindPackageByName(packageName);
            if (pck == null)
                return true;

            return (DoRemovePackages(new List<Package> { pck }));
        }

        /// <summary>
        /// Exact, case-sensitive match in cache order. Returns the first hit or null.
        /// </summary>
        public Package FindPackageByName(string Name)
        {
            foreach (Package item in AllPackages)
            {
                if (item.PackageName == Name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Also requires an equal architecture, so 'foo' for amd64 and 'foo' for i386 are told
        /// apart.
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
        /// --force-confdef and --force-confnew settle dpkg's configuration-file questions without a
        /// prompt: take the default action where one exists, otherwise install the package's new
        /// file. The cache is not refreshed afterwards.
        /// </summary>
        public bool DoInstallPackage(string packagePathOnDevice, double timeout = 30000d)
        {
            RemoteCommand install = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} dpkg --force-confdef --force-confnew -i {ShellArgument.Quote(packagePathOnDevice)}",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_PackageInstall_Install,
                bCancelOnExitValue = true,
                Timeout = timeout
            };
            // Output lines such as 'Created symlink ...' are added to this command's suppressed
            // error patterns.
            install.ErrorRegexSuppressList.Add("Created symlink .+");

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { install });
            return (install.Exitcode == 0);
        }

        /// <summary>
        /// Version and architecture are copied from any cached entry, even one whose status is not
        /// Installed; only the return value reflects the status. An unknown name gives an empty
        /// version, Architecture.None and false.
        /// </summary>
        public bool IsPackageInstalled(string packageName, out String version, out Architecture arch)
        {
            Package pkg = FindPackageByName(packageName);
            if (pkg == null)
            {
                version = "";
                arch = Architecture.None;
                return false;
            }

            arch = pkg.Architecture;
            version = pkg.Version;
            return pkg.Status == InstallationStatus.Installed;
        }

        public bool HasInstalledPackageWithPrefix(string prefix, out string version)
        {
            // Takes the first installed entry in cache order whose name starts with the prefix.
            // With several matches, only that one's version is reported.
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
        /// Two steps: refresh apt's package index, then install the named package with its
        /// dependencies, with -y answering prompts. A failed update returns false before the
        /// install is tried.
        /// </summary>
        public bool ResolveAndInstallPackage(string packageName)
        {

            // The timeout is 5 * 60000 = 300000, ten times DoInstallPackage's default of 30000.
            RemoteCommand cmdupdate = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} apt update -y 2>&1",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_DependencyUpdate, "apt"),
                bCancelOnErrorOutput = true,
                Timeout = 5 * 60000
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdupdate });

            if (cmdupdate.Exitcode != 0)
                return false;

            RemoteCommand cmdinstall = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} apt install {ShellArgument.Quote(packageName)} -y 2>&1",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_ResolveDependency_PleaseBePatient, packageName),
                bCancelOnErrorOutput = true,
                Timeout = 5 * 60000
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdinstall });

            return (cmdinstall.Exitcode == 0);

        }
    }
}
