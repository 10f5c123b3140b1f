/*
 * Drives rpm on a remote device over SSH, building RemoteCommand objects and running them through
 * DeviceManager.ExecuteCommands. RefreshPackageList queries rpm with a custom output format and
 * rebuilds the cached AllPackages list, which the lookup methods read. Installs and removals act
 * on the device directly, by path or name, and leave the cache untouched. Packages whose names
 * start with elrevia are listed without their release, and one '_' in the version is turned back
 * into '-'. ResolveAndInstallPackage looks for dnf, then yum, and uses the one it finds to update
 * and install from repositories.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{    
    //--------------------------
    //-------------------------- RPM Packagemgmt --------------------------
    //--------------------------

    public class RPMPackageMgmt : IPackageMgmt
    {
        public PackageType PackageType { get { return PackageType.RPM; } }

        /// <summary>
        /// 'RPMPackageMgmt' becomes 'RPM', then 'rpm'.
        /// </summary>
        public string DisplayName { get { return this.GetType().Name.Replace("PackageMgmt", "").ToLower(); } }

        /// <summary>
        /// Replaced only by a successful refresh.
        /// </summary>
        public List<Package> AllPackages { get; set; } = new List<Package>();

        public string PackageFileFilter { get { return "rpm package files (*.rpm)|*.rpm|All files (*.*)|*.*"; } }
        public bool SupportPackageManagementDialog { get { return true; } }

        /// <summary>
        /// Same probe as for dpkg: the echoed exit status of `which rpm` must contain 0.
        /// </summary>
        public static bool IsAvailable()
        {
            RemoteCommand currCmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = "which rpm >/dev/null 2>&1; echo $?",
                bSuppressStdOutput = true,
                bCancelOnErrorOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand> { currCmd });
            return (currCmd.Exitcode == 0 && currCmd.stdOutputClean.Contains("0"));
        }

        /// <summary>
        /// rpm -U installs the package or upgrades an installed one to this file's version. The
        /// result is true only for exit code 0.
        /// </summary>
        public bool DoInstallPackage(string packagePathOnDevice, double timeout = 30000d)
        {
            // The suppressed patterns cover 'Created symlink' lines and the warning that a
            // .service unit file changed on disk.
            RemoteCommand install = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} rpm -U {ShellArgument.Quote(packagePathOnDevice)}",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_PackageInstall_Install,
                bCancelOnExitValue = true,
                Timeout = timeout,
                ErrorRegexSuppressList = { "Created symlink .+", "Warning: The unit file, source configuration file or drop-ins of .+\\.service changed on disk." }
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { install });
            return (install.Exitcode == 0);
        }

        /// <summary>
        /// Erases by bare name without consulting the cache. 2&gt;&amp;1 folds rpm's stderr into
        /// stdout.
        /// </summary>
        public bool DoRemovePackage(string packageName)
        {
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,

                SSHCommand = $"{DeviceManager.Login_Sudo} rpm -e {ShellArgument.Quote(packageName)} 2>&1",

                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Uninstall, string.Join(" ", new string[] { packageName })),
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmd });
            return (cmd.Exitcode == 0);
        }

        /// <summary>
        /// Runs one rpm -e per package in list order without stopping at a failure. Returns true if
        /// at least one succeeded, and false for an empty list.
        /// </summary>
        public bool DoRemovePackages(List<Package> packages)
        {
            bool bRemove = false;

            foreach (Package pckg in packages)
            {
                bRemove |= DoRemovePackage(pckg.PackageName);                
            }
            
            return bRemove;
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
        /// Both name and architecture must match, which tells apart one name installed for several
        /// architectures.
        /// </summary>
        public Package FindPackageByName(string Name, Architecture Arch)
        {
            foreach (Package item in AllPackages)
            {
                if (item.PackageName == Name && item.Architecture == Arch)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the first installed entry in cache order whose name starts with the prefix.
        /// Refresh marks every entry Installed.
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
        /// Version and architecture come from any cached entry, and the return value follows that
        /// entry's Status.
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


        /// <summary>
        /// A failed query returns before the reset, so the previous cache stays as it was.
        /// </summary>
        public void RefreshPackageList()
        {
            // --qf prints one line per package as NAME|VERSION-RELEASE|ARCH, for example
            // 'openssl|1.1.1k-5.el8|x86_64'.
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                Description = Resources.PackageManager_RefreshPackageList,
                SSHCommand = $"{DeviceManager.Login_Sudo} rpm -qa --qf \"%{{NAME}}|%{{Version}}-%{{RELEASE}}|%{{ARCH}}\n\"",
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmd });

            if (cmd.Exitcode != 0)
                return;

            AllPackages = new List<Package>();

            List<string> line = cmd.sbStdOutput.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // The greedy version group runs up to the last '-' in the middle field, so the example
            // above yields version 1.1.1k, release 5.el8 and arch x86_64. The query never prints
            // the optional fourth field, so Description stays empty.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^(?<package>\\S+)\\|(?<version>[\\S]+)-(?<release>\\S+)\\|(?<arch>[a-zA-Z0-9_]+)(\\|(?<description>.*))?$");
            foreach (string lineconent in line)
            {


                if (r.IsMatch(lineconent))
                {
                    System.Text.RegularExpressions.Match m = r.Match(lineconent);
                    Package pkg = new Package();
                    pkg.PackageName = m.Groups["package"].Value.ToString();
                    pkg.Version = m.Groups["version"].Value.ToString();
                    pkg.Status = InstallationStatus.Installed;
                    pkg.Description = m.Groups["description"].Value.ToString();
                    pkg.Architecture = DeviceUtils.StringToArch(m.Groups["arch"].Value.ToString());
                    pkg.PackageType = PackageType.RPM;


                    // Packages not named elrevia keep their release, so "1.2-3" stays "1.2-3";
                    // elrevia packages show only the version field.
                    if (!pkg.PackageName.ToLower().StartsWith("elrevia"))
                    {
                        pkg.Version = pkg.Version + "-" + m.Groups["release"].Value.ToString();
                    }
                    else if (pkg.Version.Contains("_"))
                    {
                        // Specialty ELREVIA
                        // Version with real '-' in dash is replaced to '_' in upload-ssh-ush-action, because RPM can not deploy version with
                        // tire in it. So that unexpected behavior during SW-Deployment replace '_' back to '-'
                        List<string> liVersion = pkg.Version.Split('_').ToList();
                        if (liVersion.Count == 2)
                        {
                            pkg.Version = liVersion[0] + "-" + liVersion[1];
                        }
                    }

                    AllPackages.Add(pkg);
                }
            }

        }

        /// <summary>
        /// Prefers dnf, falls back to yum, and returns false if neither is found. 'update -y' then
        /// asks that tool to update the installed packages before the named package is installed.
        /// </summary>
        public bool ResolveAndInstallPackage(string packageName)
        {
            string pckmgr = string.Empty;

            RemoteCommand cmdwhichdnf = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"which dnf",
                bSuppressStdOutput = true,
                bNoExpectedExitValue = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdwhichdnf });

            // A zero exit code from 'which dnf' means dnf is on the remote PATH.
            if (cmdwhichdnf.Exitcode == 0)
                pckmgr = "dnf";

            if (pckmgr == string.Empty)
            {
                RemoteCommand cmdwhichyum = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"which yum",
                    bSuppressStdOutput = true
                };

                DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdwhichyum });

                if (cmdwhichyum.Exitcode == 0)
                    pckmgr = "yum";
            }

            if (pckmgr == string.Empty)
                return false;


            // Each repository step gets a timeout of 5 * 60000 = 300000. A failed update returns
            // false before the install is tried.
            RemoteCommand cmdupdate = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} {pckmgr} update -y 2>&1",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_DependencyUpdate, pckmgr),
                bCancelOnErrorOutput = true,
                Timeout = 5 * 60000
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdupdate });

            if (cmdupdate.Exitcode != 0)
                return false;

            // The name is shell-quoted, so a name containing a space is sent inside single quotes,
            // and -y accepts prompts.
            RemoteCommand cmdinstall = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = $"{DeviceManager.Login_Sudo} {pckmgr} install {ShellArgument.Quote(packageName)} -y 2>&1",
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
