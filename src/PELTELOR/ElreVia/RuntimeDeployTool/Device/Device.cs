using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

using PELTELOR.ElreVia.DeployTool;
using PELTELOR.ElreVia.PlcServer.Management;
using PELTELOR.ElreVia.LogicObject;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Utilities;
using Renci.SshNet;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Device
{
    /// <summary>
    /// Utils class for <see cref="DeviceManager"/>
    /// </summary>
    public static class DeviceUtils
    {
        /// <summary>
        /// Check device supports the architecture the package targets
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public static bool HasMatchingArchitecture(DeviceInfo deviceInfo, Package package)
        {
            //Only use userland architecture on device
            return deviceInfo.UserlandArchs.Contains(package.Architecture) || package.Architecture == Architecture.All;
        }

        /// <summary>
        /// Check device supports the package manager the package targets
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public static bool HasMatchingPackageManager(DeviceInfo deviceInfo, Package package)
        {
            // False when the device reports no package managers.
            return deviceInfo.PackageManagers.Any(mgr => mgr.PackageType == package.PackageType);
        }

        /// <summary>
        /// Check if device has init process of type
        /// </summary>
        /// <param name="deviceInfo">Device info</param>
        /// <param name="initProcessType">Expected init process type</param>
        /// <returns></returns>
        public static bool HasMatchingInitProcess(DeviceInfo deviceInfo, InitProcessType initProcessType)
        {
            return deviceInfo.InitProcesses.Any(prc => prc == initProcessType);
        }

        /// <summary>
        /// Convert nomenclature i/ii of runtime state to <see cref="InstallationStatus"/>
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static InstallationStatus StringToInstallationStatus(string status)
        {
            switch (status)
            {
                // Both the single and double "i" forms count as installed; every other value,
                // including null and empty, is treated as not installed.
                case "i": return InstallationStatus.Installed;
                case "ii": return InstallationStatus.Installed;
                default: return InstallationStatus.NotInstalled;
            }
        }

        /// <summary>
        /// Convert <see cref="ContainerEngine"/> enum to string
        /// </summary>
        public static string ContainerEngineToString(ContainerEngine engine)
        {
            switch(engine)
            {
                case ContainerEngine.Docker: return ContainerEngine.Docker.ToString();
                case ContainerEngine.Podman: return ContainerEngine.Podman.ToString();
                // The combined value has no enum name that reads well, so a fixed label is used.
                case ContainerEngine.DockerPodman: return "Docker + Podman";
                case ContainerEngine.None: return Resources.ContainerEngine_None;
                default: return Resources.ContainerEngine_None;
            }
        }

        /// <summary>
        /// Convert CPU architecture deb naming conventions <see cref="Architecture"/>
        /// </summary>
        public static Architecture StringToArch(string arch)
        {
            switch(arch)
            {
                // Several spellings map to one value: for example "x86_64" and "amd64" both give
                // AMD64, and "i386", "i686" and "amd" all give AMD86. Unknown strings give None.
                case "noarch": return Architecture.All;
                case "x86_64": return Architecture.AMD64;
                case "amd64" : return Architecture.AMD64;
                case "amd" : return Architecture.AMD86;
                case "arm" : return Architecture.ARM32;
                case "armhf" : return Architecture.ARM32;
                case "arm64" : return Architecture.ARM64;
                case "i386" : return Architecture.AMD86;
                case "i686" : return Architecture.AMD86;
                case "all" : return Architecture.All;
                default: return Architecture.None;
            }
        }

        /// <summary>
        /// Convert <see cref="Architecture"/> to debian string naming convention
        /// </summary>
        public static string ArchToString(Architecture arch)
        {
            // Not an exact inverse of StringToArch: AMD64 always comes back as "amd64" and AMD86
            // as "i386", whatever spelling was parsed.
            switch (arch)
            {
                case Architecture.AMD64: return "amd64";
                case Architecture.AMD86: return "i386";
                case Architecture.ARM64: return "arm64";
                case Architecture.ARM32: return "armhf";
                case Architecture.All: return "all";
                case Architecture.None: return Resources.Architecture_None;
                default: return Resources.Architecture_None;
            }
        }

        /// <summary>
        /// Read MAC address of network adapter
        /// </summary>
        /// <param name="adapter">Network adapter to get MAC address for</param>
        /// <returns></returns>
        public static string GetAdapterMac(string adapter)
        {
            RemoteCommand cmdGetClientID = new RemoteCommand();
            // Wraps the name in single quotes and turns each embedded quote into '\'' so the shell
            // takes the whole adapter name as one literal argument. A null adapter becomes the
            // empty quoted string ''.
            string quotedAdapter = "'" + (adapter ?? "").Replace("'", "'\\''") + "'";

            cmdGetClientID.bCancelOnErrorOutput = false;
            cmdGetClientID.bNoExpectedExitValue = true;
            cmdGetClientID.bSuppressStdOutput = true;
            cmdGetClientID.CmdType = ConnectionType.SSH;
            cmdGetClientID.bSuppressErrOutput = true;
            cmdGetClientID.SSHCommand = "ip link show " + quotedAdapter + " | grep link/ether | awk '{print $2}'";
            List<RemoteCommand> CommandsGetClientID = new List<RemoteCommand>() { cmdGetClientID };
            DeviceManager.ExecuteCommands(CommandsGetClientID);

            // A failed command yields an empty string rather than an exception, so callers must
            // treat "" as "no MAC read". The exit code is that of the last command in the pipeline
            // (awk), so an adapter without a link/ether line can still pass here with empty
            // output.
            if (cmdGetClientID.Exitcode != 0)
            {
                return "";
            }

            return cmdGetClientID.stdOutputClean;
        }

        /// <summary>
        /// Read number of lines in current device runtime settings file
        /// </summary>
        /// <param name="product">Runtime type to check</param>
        /// <param name="lineCount">Number of lines to read</param>
        /// <returns></returns>
        public static string ReadSettingFileLines(ProductBase product, int lineCount)
        {
            RemoteCommand cmdGetProductCfg = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("{0} [ -f  \"{1}{2}.cfg\" ] && {0} head -n {3} {1}{2}.cfg", DeviceManager.Login_Sudo, product.Cfg_Directory_Target, product.Cfg_Filename, lineCount),
                Description = Resources.RemoteCommand_RuntimeRemoveBootApp_UserCfg,
                bCancelOnErrorOutput = false,
                bSuppressStdOutput = true,
                bNoExpectedExitValue = true
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdGetProductCfg });

            //If setting file not found under regular path check if exists under legacy setting path
            if (cmdGetProductCfg.Exitcode != 0)
            {
                // Reuses the same RemoteCommand object, so its Exitcode and output after this call
                // reflect only the legacy path attempt. The check below therefore fails only when
                // both paths failed.
                cmdGetProductCfg.SSHCommand = string.Format("{0} [ -f \"{1}{2}.cfg\" ] && {0} head -n {3} {1}{2}.cfg", DeviceManager.Login_Sudo, product.Cfg_Directory_Target_Legacy, product.Cfg_Filename, lineCount);
                DeviceManager.ExecuteCommands(new List<RemoteCommand>() { cmdGetProductCfg });
            }

            if (cmdGetProductCfg.Exitcode != 0)
            {
                return "";
            }

            return cmdGetProductCfg.stdOutputClean;
        }

        /// <summary>
        /// Convert <see cref="PackageType"/> to readable file extension
        /// </summary>
        public static string PackageTypeToExtension(PackageType type)
        {
            switch(type)
            {
                case PackageType.DPKG: return ".deb";
                case PackageType.IPKG: return ".ipk";
                case PackageType.RPM: return ".rpm";
                // Unknown types, including None, give an empty extension.
                default: return "";
            }
        }

        private static bool HasPackageAndManagerWithType(DeviceInfo deviceInfo, List<Package> availablePackages, PackageType type)
        {
            return deviceInfo.PackageManagers.Any(mgr => mgr.PackageType == type) && availablePackages.Any(pckg => pckg.PackageType == type);
        }

        /// <summary>
        /// Determine which <see cref="PackageType"/> to use based on availability of <see cref="Package"/> files
        /// and the device supporting these
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="availablePackages"></param>
        /// <returns></returns>
        public static PackageType DeterminePackageType(DeviceInfo deviceInfo, List<Package> availablePackages)
        {
            // Order sets the preference when several formats fit: DPKG first, then RPM, then IPKG.
            // A type is chosen only if the device has a manager for it and at least one package of
            // that type exists.
            if (HasPackageAndManagerWithType(deviceInfo, availablePackages, PackageType.DPKG))
            {
                return PackageType.DPKG;
            }

            if (HasPackageAndManagerWithType(deviceInfo, availablePackages, PackageType.RPM))
            {
                return PackageType.RPM;
            }

            if (HasPackageAndManagerWithType(deviceInfo, availablePackages, PackageType.IPKG))
            {
                return PackageType.IPKG;
            }

            // No overlap between device managers and available packages gives None, including when
            // either list is empty.
            return PackageType.None;
        }

        /// <summary>
        /// Get all valid packages from given directory
        /// </summary>
        /// <param name="path">Root path to search for packages</param>
        /// <param name="searchPattern">Search pattern/filter</param>
        /// <returns></returns>
        public static List<Package> GetAvailablePackages(string path, string searchPattern)
        {
            List<Package> retVal = new List<Package>();

            // A missing directory gives an empty list rather than an exception.
            if (!Directory.Exists(path))
            {
                return retVal;
            }

            // Searches subdirectories too, so packages nested at any depth are included. Sorted by
            // path, as callers take the last package as the newest.
            foreach (var fileName in Directory.EnumerateFiles(path, searchPattern, SearchOption.AllDirectories).OrderBy(name => name))
            {
                // Files whose names do not parse as a package are skipped silently.
                if (Package.ParsePackageFileName(fileName, out ParsedPackageName packageMeta))
                {
                    var package = new Package(packageMeta, fileName);
                    retVal.Add(package);
                }
            }

            return retVal;
        }
    }
}
