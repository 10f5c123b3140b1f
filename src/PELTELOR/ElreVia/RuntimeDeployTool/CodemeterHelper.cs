/*
 * Manages the CodeMeter runtime packages on a connected Linux device. Init records the local
 * package folder and subscribes to device-info updates. Each update that arrives while a device is
 * connected rescans the local package files, picks a package manager and an init system, and keeps
 * the packages that fit the device. CheckInstallCodemeter compares the installed package with the
 * last matching local one and then installs, replaces or keeps it, asking the user before
 * replacing; CheckRemoveWibu offers removal. Packages are copied to the device by SCP before
 * installation, and start, stop and status go through the chosen init process, all on static state
 * shared by every call.
 */
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public static class CodemeterHelper
    {
        private static string Basepath; //<RootFolder of ElreVia>/ELREVIA CodeMeter for Linux SL
        private static List<Package> AvailablePackages;
        private static List<Package> InstallablePackages; // available packages that match the device info
        private static PackageType PackageType;
        private static IPackageMgmt PackageMgmt;
        private static IInitProcess InitProcess;


        /// <summary>
        /// only initialze things once, as client OS or remote device shouldnt change without a computer restart
        /// </summary>
        public static void Init()
        {
            // Only records the package folder and subscribes; the package lists, the package
            // manager and the init process stay null until the first device-info update arrives
            // while a device is connected.
            Basepath = Path.Combine(ComponentManager.Singleton.RootFolder, "ELREVIA CodeMeter for Linux SL");
            MessageService.OnDeviceInfoUpdated(OnDeviceInfoUpdated);
        }

        private static void OnDeviceInfoUpdated(DeviceInfo deviceInfo)
        {
            // Updates while disconnected are ignored, leaving the previous device's state in
            // place.
            if (!DeviceManager.IsConnected) return;
            // Both naming schemes go into one list, current names first, and that order later
            // decides which entry counts as the last one.
            AvailablePackages = DeviceUtils.GetAvailablePackages(Basepath, "codemeter-lite_*"); // current naming
            AvailablePackages.AddRange(DeviceUtils.GetAvailablePackages(Basepath, "CodeMeter-lite-*")); // old naming
            PackageType = DeviceUtils.DeterminePackageType(deviceInfo, AvailablePackages);
            // Without a local package the device's own package manager still finds an installed one.
            PackageMgmt = DeviceManager.GetPackageMgmtForPackageType(PackageType) ?? deviceInfo.PackageManagers.FirstOrDefault();

            // Keeps only packages whose architecture and package manager fit the device, in their
            // original order; GetLocalWibuVersions and InstallPackage both draw from this list.
            InstallablePackages = AvailablePackages
                .Where(pckg => DeviceUtils.HasMatchingArchitecture(deviceInfo, pckg))
                .Where(pckg => DeviceUtils.HasMatchingPackageManager(deviceInfo, pckg)).ToList();

            // init process type + start/stop command
            if (PackageType == PackageType.RPM)
            {
                // The base name is capitalised on RPM devices and lower-case otherwise; it feeds
                // both the init-process calls and the package lookups.
                PackageNameStart = "CodeMeter";
            }
            else
            {
                PackageNameStart = "codemeter";
            }

            // Reads DeviceManager.DeviceInfo rather than the handler argument; SysV is chosen
            // whenever it is listed, and systemd in every other case, including when neither is
            // listed.
            if (DeviceManager.DeviceInfo.InitProcesses.Any(prcs => prcs == InitProcessType.SysV))
            {
                InitProcess = new SysVInit("", "");
            }
            else
            {
                InitProcess = new SystemdInit();
            }
        }

        public static bool IsRunning()
        {
            // IsRunning, Start and Stop need OnDeviceInfoUpdated to have set InitProcess, and they
            // always pass requiresRoot as true.
            return InitProcess.IsRunning(PackageNameStart, requiresRoot: true);
        }

        public static bool Start()
        {
            return InitProcess.Start(PackageNameStart, requiresRoot: true);
        }

        public static bool Stop()
        {
            return InitProcess.Stop(PackageNameStart, requiresRoot: true);
        }

        /// <summary>
        /// If the installed codemeter packages versions are not from the locally available packages, update them 
        /// </summary>
        /// <param name="desiredArch">The architecture the device has</param>
        /// <returns>true if codemeter packages are up to date, else false</returns>
        public static bool CheckInstallCodemeter(Architecture desiredArch)
        {
            // Versions of the installable packages for this architecture, in list order; the last
            // one stands for the local version in every comparison below.
            List<string> wibuLocalVersions = GetLocalWibuVersions(desiredArch);

            // No local package for the architecture means nothing could be installed, so this is
            // reported as a setup error.
            if (wibuLocalVersions.Count == 0)
            {
                UpdateMessage.ShowMessage(Resources.LinuxSL_WIBUSetupError, Core.Messages.Severity.Error);
                return false;
            }

            Package wibuPackageRemote = GetWibuPackageRemote();

            // Nothing is installed on the device, so the local package is installed directly
            // without asking.
            if (wibuPackageRemote == null)
            {
                return InstallPackage(desiredArch);
            }

            if (wibuPackageRemote.Status != InstallationStatus.Installed)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_WibuPackageStatusError, wibuPackageRemote.Status), Core.Messages.Severity.Error);
                return false;
            }


            // Codemeter is available locally or newer
            if (string.Compare(wibuPackageRemote.Version, wibuLocalVersions.Last()) == 0 && wibuPackageRemote.Architecture == desiredArch)
            {
                // Versions are compared with string.Compare, a culture-aware text comparison
                // rather than a numeric one: "7.60" against "7.51" compares greater at the third
                // character.
                return true;
            }

            // Downgrading codemeter might result in different codemeter version the project support and might require changes to the project
            // Therefore we should not allow pushing a downgrade
            if (string.Compare(wibuPackageRemote.Version, wibuLocalVersions.Last()) > 0 && wibuPackageRemote.Architecture == desiredArch)
            {
                // A newer version of the matching architecture is kept; only an older version or a
                // different architecture leads on to the dialogs.
                return true;
            }

            // Ask to install a different codemeter version or install a matching architecture

            bool isCodemeter = (string.Compare(wibuPackageRemote.PackageName, "codemeter") == 0);
            // Only a package named exactly "codemeter" (case-sensitive) counts as the full
            // runtime; any other name, such as the lite package, is labelled CodeMeter Lite.
            string cmRuntimeType = isCodemeter ? "CodeMeter" : "CodeMeter Lite";

            string title = Resources.LinuxSL_InstallWIBUDialogTitle;
            // The local runtime is always named CodeMeter Lite in the dialog texts.
            string localWibuVersion = "CodeMeter Lite";

            if (wibuPackageRemote.Architecture != desiredArch)
            {
                // Architecture mismatch: the dialog names the installed and the desired
                // architecture, and declining cancels the setup and returns false.
                string text = string.Format(Resources.LinuxSL_InstallWIBUArchText, cmRuntimeType, DeviceUtils.ArchToString(wibuPackageRemote.Architecture), DeviceUtils.ArchToString(desiredArch), localWibuVersion);

                if (GeneralUtils.ShowWarningMessage(title, text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    UpdateMessage.ShowMessage(Resources.LinuxSL_WIBUSetupCancelled, Core.Messages.Severity.Error);
                    return false;
                }
            }
            else
            {
                // Version case: the text shows the installed and local versions, with wording that
                // depends on whether the full runtime is replaced or the lite one upgraded.
                string text = string.Format(Resources.LinuxSL_InstallWIBUDialogText, cmRuntimeType, wibuPackageRemote.Version, localWibuVersion, wibuLocalVersions.Last(), Environment.NewLine, isCodemeter ? Resources.LinuxSL_InstallWIBUDialogText_Replace : Resources.LinuxSL_InstallWIBUDialogText_Upgrade, isCodemeter ? Resources.LinuxSL_InstallWIBUDialogText_With : Resources.LinuxSL_InstallWIBUDialogText_To, Resources.LinuxSL_InstallWIBUDialogText_CMLite);
                if (GeneralUtils.ShowWarningMessage(title, text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    UpdateMessage.ShowMessage(Resources.LinuxSL_WIBUSetupCancelled, Core.Messages.Severity.Error);
                    return false;
                }
            }


            // The lite package is removed before installing; a failed removal stops the update
            // before anything is transferred.
            if (!PackageMgmt.DoRemovePackage(PackageNameStart + "-lite"))
            {
                return false;
            }

            if (!InstallPackage(desiredArch))
            {
                return false;
            }

            // The list is refreshed so that the final check reads the device state after
            // installation.
            PackageMgmt.RefreshPackageList();
            wibuPackageRemote = PackageMgmt.FindPackageByName(PackageNameStart + "-lite");

            // Success requires the lite package to be found and reported as installed.
            return (wibuPackageRemote != null && wibuPackageRemote.Status == InstallationStatus.Installed);
        }

        private static bool InstallPackage(Architecture desiredArch)
        {
            // Picks the last installable package with the wanted architecture and the active
            // package manager's type; if none is found it returns false without touching the
            // device.
            Package package = InstallablePackages.FindAll(pckg => ((pckg.Architecture == desiredArch) && (pckg.PackageType == PackageMgmt.PackageType))).LastOrDefault();
            if (package == null)
            {
                return false;
            }

            // Built by plain concatenation, so the device directory value has to end with a path
            // separator.
            string tempPath = DeviceManager.Package_Directory_Device + Path.GetFileName(package.FilePath);
            if (!TransferFile(package.FilePath, tempPath))
            {
                return false;
            }

            return PackageMgmt.DoInstallPackage(tempPath, 60000);
        }

        private static List<string> GetLocalWibuVersions(Architecture arch)
        {
            return InstallablePackages.Where(pckg => (pckg.Architecture == arch)).Select(pckg => pckg.Version).ToList();
        }

        /// <summary>
        /// do not try to remove non existing packages
        /// </summary>
        /// <returns>true if no installed package or removed successfully, false otherwise</returns>
        public static bool CheckRemoveWibu()
        {
            // GetWibuPackageRemote returns only an installed package, so null here means there is
            // nothing to remove.
            Package wibuRemote = GetWibuPackageRemote();

            if (wibuRemote == null)
            {
                return true;
            }

            bool isCodemeter = (string.Compare(wibuRemote.PackageName, "codemeter") == 0);
            string cmRuntimeType = isCodemeter ? "CodeMeter" : "CodeMeter Lite";

            string Title = Resources.LinuxSL_RemoveWIBUDialogTitle;
            string Text = string.Format(Resources.LinuxSL_RemoveWIBUDialogText, cmRuntimeType, wibuRemote.Version, Environment.NewLine);
            // Declining the removal still returns true, because keeping the package is not treated
            // as a failure.
            if (MessageBox.Show(Text, Title, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return true;
            }

            return PackageMgmt.DoRemovePackage(wibuRemote.PackageName);
        }

        private static Package GetWibuPackageRemote()
        {
            // Refreshed first so the lookup reflects the device's current package state.
            PackageMgmt.RefreshPackageList();


            // check if 'codemeter' (new naming) or 'codemeter-lite' is installed
            Package pckg = PackageMgmt.FindPackageByName(PackageNameStart);
            // The plain name is tried before the -lite name, so if both are installed the plain
            // one is returned.
            if (pckg != null && pckg.Status == InstallationStatus.Installed)
            {
                return pckg;
            }

            pckg = PackageMgmt.FindPackageByName(PackageNameStart + "-lite");
            if (pckg != null && pckg.Status == InstallationStatus.Installed)
            {
                return pckg;
            }

            return null;
        }

        private static bool TransferFile(string sourcePath, string targetPath)
        {
            // SCP upload that cancels on an unexpected exit value but not on error output.
            RemoteCommand scpTransferCmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SCP,
                SCPSourceFilePath = sourcePath,
                SCPDestinationFilePath = targetPath,
                Description = Resources.RemoteCommand_PackageInstall_Transfer_CodemeterRuntime,
                bCancelOnExitValue = true,
                bCancelOnErrorOutput = false
            };

            DeviceManager.ExecuteCommands(new List<RemoteCommand> { scpTransferCmd });

            // The result comes from the exit code that command execution writes back into this
            // same object.
            return scpTransferCmd.Exitcode == 0;
        }

        /// <summary>
        /// Default until the first device-info update sets it from the package type.
        /// </summary>
        private static string PackageNameStart = "codemeter";
    }
}
