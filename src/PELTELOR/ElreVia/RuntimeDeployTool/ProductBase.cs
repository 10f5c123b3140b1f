/*
 * Tracks one deployable product for a connected device: the package files found locally, whether
 * any of them fit the device, which init system and package manager drive it, and whether and in
 * which version it is already installed. IsAvailable loads AvailablePackages from the Delivery
 * folder; SetIsInstallable then checks them against DeviceInfo and sets PackageType, PackageMgmt
 * and the init process; SetInstallablePackages keeps only the fitting packages. Actions are built
 * as RemoteCommand lists, run through DeviceManager and judged by their exit codes. On disconnect,
 * all device-derived state is reset, but AvailablePackages is kept.
 */
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public abstract class ProductBase
    {
        protected string basepath;
        protected string APRoot;
        public IPackageMgmt PackageMgmt;
        /// <summary>
        /// Set by SetIsInstallable to whether any available package suits one of the device's
        /// package managers, and cleared on disconnect.
        /// </summary>
        protected bool HasMatchingPackageManager = false;

        public abstract string ProductName { get; }
        public abstract bool Install(string version, string arch);
        public virtual bool IsInstallable { get; protected set; } = true;
        public virtual List<string> InstalledVersions { get; protected set; } = new List<string>();

        protected IInitProcess InitProcess { get; set; } = new InitProcessNone();
        public InitProcessType InitProcessType { get; set; } = InitProcessType.None;

        public PackageType PackageType { get; set; } = PackageType.None;

        /// <summary>
        /// Filled by SetIsInstallable with one message per failed check, so it holds up to three
        /// entries; it is empty when IsInstallable stays true.
        /// </summary>
        public List<string> NonInstallableReasons = new List<string>();

        public string Package_Filepath { get; set; } = string.Empty;

        protected ProductBase(string APRoot)
        {
            this.APRoot = APRoot;
            // ProductName is read from the derived class while this base constructor runs, so its
            // value must not rely on anything the derived constructor body sets.
            // Package_Directory_Default and DeliveryPath build on the same APRoot/ProductName
            // path.
            basepath = Path.Combine(APRoot, ProductName);
            // Registers OnConnectedChanged so that a lost connection clears whatever was learned
            // about the previous device.
            MessageService.OnConnectedChanged(OnConnectedChanged);
        }


        void OnConnectedChanged(bool isConnected)
        {
            // A new connection changes nothing here; the device is examined later through
            // SetIsInstallable and the related setters.
            if (isConnected)
                return;

            // AvailablePackages is left alone because it reflects local files, not the device.
            this.InstallablePackages = new List<Package>();

            this.IsInstallable = true;
            this.IsInstalledOnDevice = false;
            this.InstalledVersions = new List<string>();
            this.InitProcess = new InitProcessNone();
            this.InitProcessType = InitProcessType.None;
            this.PackageMgmt = null;
            this.PackageType = PackageType.None;
            this.NonInstallableReasons = new List<string>();
            HasMatchingPackageManager = false;
        }


        /// <summary>
        /// Stays null until IsAvailable finds the Delivery directory; SetIsInstallable and
        /// SetPackageTypeAndManagement call Any on it, which throws on null, so IsAvailable must
        /// run first.
        /// </summary>
        protected List<Package> AvailablePackages { get; set; }
        protected List<Package> InstallablePackages { get; set; }

        public virtual string SysVActiveIdentifier
        {
            get { return ""; }
        }
        public virtual string SysVInactiveIdentifier
        {
            get { return ""; }
        }
        protected virtual bool RequiresRoot
        {
            get { return true; }
        }

        public bool IsInstalledOnDevice { get; protected set; } = false;

        protected virtual List<InitProcessType> CompatibleInitProcesses
        {
            get { return new List<InitProcessType> { InitProcessType.SysV }; } //we have to define a sensible default
        }

        bool HasInitProcess(DeviceInfo deviceInfo, InitProcessType process)
        {
            // Both sides must agree: the device must report the process and the product must list
            // it as compatible. With the default CompatibleInitProcesses, only SysV can pass.
            return deviceInfo.InitProcesses.Any(prc => prc == process) && CompatibleInitProcesses.Any(prc => prc == process);
        }


        public virtual void SetInitProcess(DeviceInfo deviceInfo)
        {
            // SysV wins when both pass. For example, a device reporting SysV and Systemd, with a
            // product compatible with both, gets SysV.
            if (HasInitProcess(deviceInfo, InitProcessType.SysV))
                InitProcessType = InitProcessType.SysV;
            else if (HasInitProcess(deviceInfo, InitProcessType.Systemd))
                InitProcessType = InitProcessType.Systemd;
            else
                InitProcessType = InitProcessType.None;
            // InitProcess is replaced only after InitProcessType is chosen. Start, Stop, IsRunning
            // and every stop, start and log command go through this object, and after a disconnect
            // it is InitProcessNone.
            InitProcess = DeviceManager.GetInitProcessForProduct(this);
        }

        public virtual void SetPackageTypeAndManagement(DeviceInfo deviceInfo)
        {
            this.PackageType = DeviceUtils.DeterminePackageType(deviceInfo, AvailablePackages);
            PackageMgmt = DeviceManager.GetPackageMgmtForPackageType(PackageType);
        }

        protected void RemoveBootAppDefault()
        {
            // Brackets the remote work as one lengthy operation; the finish call at the end must
            // stay paired with this start.
            MainEditor.StartLengthyOperation();

            List<RemoteCommand> cmds = new List<RemoteCommand>();
            // The list runs a stop, four config edits (current and legacy, global and user) and
            // then a start; see RuntimeRemoveBootAppCommands.
            cmds.AddRange(RuntimeRemoveBootAppCommands);
            DeviceManager.ExecuteCommands(cmds);
            // A single non-zero exit code reports failure. The config edits end in "|| true", so a
            // missing file does not count as an error.
            if (!cmds.All(cmd => cmd.Exitcode == 0))
            {
                UpdateMessage.ShowMessage(Resources.Error_DisableApp, Severity.Error);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Success_DisableApp, Severity.Information);
            }

            MainEditor.FinishLengthyOperation();
        }

        public virtual void SetInstalledStatusAndVersion()
        {
            // IsInstalled uses PackageMgmt, which is null until a matching package manager has
            // been found, so this must follow SetIsInstallable or SetPackageTypeAndManagement.
            IsInstalledOnDevice = IsInstalled(out var versions);
            InstalledVersions = versions;
        }

        public virtual void SetIsInstallable(DeviceInfo deviceInfo)
        {
            // Both lists are rebuilt on every call, so checking again does not add duplicate
            // reasons.
            NonInstallableReasons = new List<string>();
            InstallablePackages = new List<Package>();

            //default
            IsInstallable = true;

            // At least one package must fit one of the device's userland architectures; the other
            // checks still run so all reasons are collected.
            if (!AvailablePackages.Any(pckg => DeviceUtils.HasMatchingArchitecture(deviceInfo, pckg)))
            {
                IsInstallable = false;
                NonInstallableReasons.Add(Resources.Info_NoMatchingUserlandArch);
            }
            HasMatchingPackageManager = AvailablePackages.Any(pckg => DeviceUtils.HasMatchingPackageManager(deviceInfo, pckg));
            if (!HasMatchingPackageManager)
            {
                IsInstallable = false;
                NonInstallableReasons.Add(Resources.Info_NoMatchingPackageManager);
            }
            else
            {
                // PackageType and PackageMgmt are set only when a manager matches; otherwise they
                // keep their earlier values, which are None and null after a disconnect.
                PackageType = DeviceUtils.DeterminePackageType(deviceInfo, AvailablePackages);
                PackageMgmt = DeviceManager.GetPackageMgmtForPackageType(PackageType);
            }

            // The init process is chosen even when earlier checks failed, so Start, Stop and the
            // log command still have an InitProcess.
            SetInitProcess(deviceInfo);

            // The test depends only on deviceInfo and the chosen InitProcessType, not on the
            // individual package. It fails when that test is false for the device or when
            // AvailablePackages is empty.
            if (!AvailablePackages.Any(pckg => DeviceUtils.HasMatchingInitProcess(deviceInfo, this.InitProcessType)))
            {
                IsInstallable = false;
                NonInstallableReasons.Add(Resources.Info_NoMatchingInitProcess);
            }
        }

        public virtual void SetInstallablePackages(DeviceInfo deviceInfo)
        {
            // When not installable, InstallablePackages stays as SetIsInstallable left it, an
            // empty list, so AvailableVersions offers nothing.
            if (!IsInstallable)
                return;

            if (AvailablePackages == null)
                return;

            InstallablePackages = AvailablePackages
                                        .Where(pckg => {
                                            // A package is kept when its architecture is one of
                                            // the device's userland architectures, or is
                                            // Architecture.All, and the device has a manager for
                                            // its package type. An arm64 deb package on an arm64
                                            // device with a deb manager is kept; an amd64 one is
                                            // dropped.
                                            return (deviceInfo.UserlandArchs.Contains(pckg.Architecture) || pckg.Architecture == Architecture.All)
                                                    && deviceInfo.PackageManagers.Any(mgr => mgr.PackageType == pckg.PackageType);
                                            })
                                        .ToList();
        }

        public virtual bool IsExclusiveProduct => false;

        public virtual List<string> AvailableVersions
        {
            // Each entry is the version, a space and the architecture text in parentheses, so
            // these strings are not plain versions and cannot be passed directly to
            // SetPackageFilepathDefault.
            get { return InstallablePackages.Select(package => package.Version + " (" + DeviceUtils.ArchToString(package.Architecture) + ")")
                .ToList(); }
        }

        public virtual bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            return true;
        }
        public virtual string Package_Name
        {
            get { return "elreviacontrol"; }
        }

        public virtual string Package_Directory_Default
        {
            get { return Path.Combine(APRoot, ProductName); }
        }

        /// <summary>
        /// With the default package name this is "/etc/elreviacontrol/"; the trailing slash lets
        /// Cfg_Filename be appended directly.
        /// </summary>
        public virtual string Cfg_Directory_Target
        {
            get { return "/etc/" + Package_Name + "/"; }
        }

        public virtual string Cfg_Directory_Target_Legacy
        {
            get { return "/etc/"; }
        }

        public virtual string Cfg_Filename
        {
            get { return "ELREVIAControl"; }
        }

        public virtual string Log_FilenameCmd
        {
            get {
                // The default package keeps its log under "elrevia", not under a directory named
                // after the package.
                if (Package_Name == "elreviacontrol")
                {
                    return "tail -n 10000 /var/opt/elrevia/elreviacontrol.log";
                }
                else
                {
                    // For a package named "foo" this gives "tail -n 10000 /var/opt/foo/foo.log".
                    return "tail -n 10000 /var/opt/" + Package_Name + "/" + Package_Name + ".log";
                }
            }
        }

        public virtual bool Stop()
        {
            return InitProcess.Stop(Package_Name, RequiresRoot);
        }

        public virtual bool Remove()
        {
            // A failed stop only warns; removal is still attempted, and only its result decides
            // the return value.
            List<RemoteCommand> stopCmds = RuntimeStopCommands;
            DeviceManager.ExecuteCommands(stopCmds);
            if (!stopCmds.All(cmd => cmd.Exitcode == 0))
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStop, Package_Name), Severity.Warning);

            // PackageMgmt must already be set, as it is after a successful SetIsInstallable.
            bool removeSuccess = PackageMgmt.DoRemovePackage(Package_Name);
            if (!removeSuccess)
                UpdateMessage.ShowMessage(string.Format(Resources.Error_Remove, Package_Name), Severity.Warning);
            return removeSuccess;
        }

        public virtual bool IsInstalled(out List<string> installedVersions)
        {
            // The package list is refreshed first so the query reflects the device's current
            // state.
            PackageMgmt.RefreshPackageList();

            bool isInstalled = PackageMgmt.IsPackageInstalled(Package_Name, out string version, out Architecture arch);

            if (!isInstalled)
            {
                installedVersions = new List<string>();
                return isInstalled;
            }

            // Only the single version reported by the package manager is returned, so the list
            // never has more than one entry.
            installedVersions = new List<string> { version };
            return isInstalled;
        }

        public virtual bool IsRunning()
        {
            return InitProcess.IsRunning(Package_Name, RequiresRoot);
        }

        public bool SetPackageFilepathDefault(string version)
        {
            //get filepath from version
            Package_Filepath = InstallablePackages.Find(pckg => pckg.Version == version)?.FilePath;
            if (!File.Exists(Package_Filepath))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_PkgSelectedNotFound, Package_Filepath), Severity.Warning);
                return false;
            }
            return true;
        }

        protected bool PrepareInstallDefault()
        {
            // Order matters: stop the runtime, back up the configs, delete any earlier copy of the
            // package file on the device, then copy the new file across.
            List<RemoteCommand> updateCmds = InstallPreparationCommands;
            DeviceManager.ExecuteCommands(updateCmds);

            // Any non-zero exit code aborts the install. The backup and delete steps end in "||
            // true", so a missing file does not fail them.
            if (!updateCmds.All(cmd => cmd.Exitcode == 0))
            {
                UpdateMessage.ShowMessage(Resources.Error_FailedPrepareInstall, Severity.Error);
                return false;
            }
            return true;
        }

        public virtual bool Start()
        {
            return InitProcess.Start(Package_Name, RequiresRoot);
        }

        public virtual string DeliveryPath
        {
            // Resolves to APRoot/ProductName/Delivery, because basepath was built from the same
            // two parts.
            get { return Path.Combine(basepath, "Delivery");  }
        }

        public virtual bool IsAvailable()
        {
            // When the directory is missing, AvailablePackages keeps its previous value, which may
            // be null.
            if (!Directory.Exists(DeliveryPath))
                return false;

            // Matches files whose names start with the package name and an underscore, such as
            // "elreviacontrol_" followed by anything.
            AvailablePackages = DeviceUtils.GetAvailablePackages(DeliveryPath, Package_Name + "_*");
            return AvailablePackages.Count > 0;
        }

        public virtual List<RemoteCommand> TargetRebootCommands
        {
            get
            {
                List<RemoteCommand> cmds = new List<RemoteCommand>();
                // The runtime is stopped before the reboot command is sent.
                cmds.AddRange(RuntimeStopCommands);

                cmds.Add(new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("{0} shutdown -r now", DeviceManager.Login_Sudo),
                    ExpectedExitValue = 0,
                    Timeout = 0.0,
                    Description = Resources.RemoteCommand_TargetReboot
                });

                return cmds;
            }
        }
        public virtual List<RemoteCommand> RuntimeRemoveBootAppCommands
        {
            get
            {
                List<RemoteCommand> cmds = new List<RemoteCommand>();
                cmds.AddRange(RuntimeStopCommands);

                // These edits set bCancelOnErrorOutput to false, so error output from sed does not
                // cancel the list; only exit codes are judged.
                var rtCmd_GlobalCfg = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_GlobalCfg,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_Cfg,
                    bCancelOnErrorOutput = false
                };
                // The same edit is applied to the current and the legacy directory, for both the
                // global and the user config, so either layout on the device is covered.
                cmds.Add(rtCmd_GlobalCfg);

                var rtCmd_GlobalCfg_Legacy = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_GlobalCfg_Legacy,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_Cfg,
                    bCancelOnErrorOutput = false
                };
                cmds.Add(rtCmd_GlobalCfg_Legacy);

                var rtCmd_UserCfg = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_UserCfg,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_UserCfg,
                    bCancelOnErrorOutput = false
                };
                cmds.Add(rtCmd_UserCfg);

                var rtCmd_UserCfg_Legacy = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_UserCfg_Legacy,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_UserCfg,
                    bCancelOnErrorOutput = false
                };
                cmds.Add(rtCmd_UserCfg_Legacy);

                // The runtime is started again after its boot applications have been commented
                // out.
                cmds.Add(InitProcess.StartCommand(Package_Name, RequiresRoot));

                return cmds;
            }
        }
        protected List<RemoteCommand> InstallPreparationCommands
        {
            get {
                List<RemoteCommand> updateCmds = new List<RemoteCommand>();
                updateCmds.AddRange(RuntimeStopCommands);
                updateCmds.AddRange(PackageInstallCommand_SaveOldConfig);
                updateCmds.AddRange(PackageInstallCommand_RemoveOldPackage);
                updateCmds.AddRange(PackageInstallCommand_TransferPackage);

                return updateCmds;
            }
        }

        protected List<RemoteCommand> PackageInstallCommand_TransferPackage
        {
            get
            {
                List<RemoteCommand> cmd = new List<RemoteCommand>();

                var rtCmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SCP,
                    SCPSourceFilePath = Package_Filepath,
                    SCPDestinationFilePath = DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath),
                    bCancelOnExitValue = true,
                    bCancelOnErrorOutput = false,
                    Description = Resources.RemoteCommand_PackageInstall_Transfer
                };
                cmd.Add(rtCmd);

                return cmd;
            }
        }


        List<RemoteCommand> PackageInstallCommand_RemoveOldPackage
        {
            get
            {
                var packageName = Path.GetFileName(Package_Filepath);
                // Package_Directory_Device is joined by plain concatenation, so it must end with a
                // path separator.
                var tempPath = DeviceManager.Package_Directory_Device + packageName;
                List<RemoteCommand> delete_cmd = new List<RemoteCommand>();
                var rtCmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("[ -f \"{0}\" ] && (rm -f {0}) || true", tempPath),
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_RemoveOld,
                    bCancelOnExitValue = true
                };
                delete_cmd.Add(rtCmd);
                return delete_cmd;
            }
        }

        /// <summary>
        /// A new single-element list is built on each access, so callers can add to it without
        /// affecting later calls.
        /// </summary>
        public List<RemoteCommand> RuntimeStopCommands => new List<RemoteCommand>() {InitProcess.StopCommand(Package_Name, RequiresRoot) };

        List<RemoteCommand> PackageInstallCommand_SaveOldConfig
        {
            get
            {
                List<RemoteCommand> storecfg_cmd = new List<RemoteCommand>();
                var rtCmd = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("{0} [ -f \"{1}{2}.cfg\" ] &&  ({0} cp {1}{2}.cfg {1}{2}_$(date +%F-%T).cfg)  || true", DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Filename),
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_StoreCfg,
                    bCancelOnExitValue = true
                };
                storecfg_cmd.Add(rtCmd);

                // The same backup is made in the legacy /etc/ directory.
                var rtCmd_Legacy = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("{0} [ -f \"{1}{2}.cfg\" ] &&  ({0} cp {1}{2}.cfg {1}{2}_$(date +%F-%T).cfg)  || true", DeviceManager.Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename),
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_PackageInstall_StoreCfg,
                    bCancelOnExitValue = true
                };
                storecfg_cmd.Add(rtCmd_Legacy);

                return storecfg_cmd;
            }
        }

        public virtual string RuntimeRemoveBootAppCommand_GlobalCfg
        {
            // sed puts ";" in front of each line starting with "Application", any one character
            // and digits, then "=". For example, "Application.1=x" becomes ";Application.1=x".
            // Lines already commented no longer start with "Application", so running it again
            // changes nothing.
            get { return string.Format("{0} [ -f {1}{2}.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg) || true",
                    DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Filename); }
        }
        public virtual string RuntimeRemoveBootAppCommand_UserCfg
        {
            // Same edit on the user config, the file named Cfg_Filename plus "_User.cfg".
            get { return string.Format("{0} [ -f {1}{2}_User.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg) || true",
                    DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Filename); }
        }

        public virtual string RuntimeRemoveBootAppCommand_GlobalCfg_Legacy
        {
            get
            {
                // Legacy variant: the same edit on the global config directly under /etc/.
                return string.Format("{0} [ -f {1}{2}.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg) || true",
                    DeviceManager.Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);
            }
        }
        public virtual string RuntimeRemoveBootAppCommand_UserCfg_Legacy
        {
            get
            {
                return string.Format("{0} [ -f {1}{2}_User.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg) || true",
                    DeviceManager.Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);
            }
        }

        public virtual RemoteCommand SystemInformationCommand_RuntimeInfo
        {
            get {
                // Under Systemd the log comes from the init process's own log command; otherwise a
                // log file is tailed.
                if (InitProcessType == InitProcessType.Systemd)
                {
                    return InitProcess.LogsCommand(Package_Name, RequiresRoot);
                }
                else
                {
                    RemoteCommand cmd = new RemoteCommand
                    {
                        Description = Resources.SystemInfoDialog_Cmd_RuntimeInfo,
                        bNoExpectedExitValue = true,
                        bSuppressStdOutput = true,
                        bSuppressErrOutput = true
                    };
                    // The default package reads from /var/opt/elrevia/, as Log_FilenameCmd does,
                    // but with 1500 lines. If that fails, it falls back to /tmp. Output is
                    // suppressed and no exit value is expected, so a missing log does not count as
                    // failure.
                    if (Package_Name == "elreviacontrol")
                        cmd.SSHCommand = "tail -n 1500 /var/opt/elrevia/" + Package_Name + ".log 2>/dev/null || tail -n 1500 /tmp/" + Package_Name + ".log 2>/dev/null";
                    else
                        cmd.SSHCommand = "tail -n 1500 /var/opt/" + Package_Name + "/" + Package_Name + ".log 2>/dev/null || tail -n 1500 /tmp/" + Package_Name + ".log 2>/dev/null";

                    return cmd;
                }
            }
        }

        public virtual RemoteCommand RuntimeStartCommand
        {
            get { return InitProcess.StartCommand(Package_Name, RequiresRoot); }
        }

        public virtual string GetOnlineHelpUrl()
        {
            return "elrevia_control_sl.chm::/_rtsl_cmd_update_runtime.html";
        }

        public virtual bool EnablePackageMgmt
        {
            get { return true; }
        }
    }
}
