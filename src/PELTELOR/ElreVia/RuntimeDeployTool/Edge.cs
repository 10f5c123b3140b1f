/*
 * Deploys the Edge gateway package to Linux targets over SSH and SCP, and lets the user edit its
 * maintenance-mode setting. Support is decided from uname -m, which rejects armv4 to armv6, and
 * from a PLCnext marker file. On PLCnext targets a matching add-on, whose file name is derived
 * from the armhf package, is copied and installed first. The constructor registers
 * CheckInstallEdgeGateway with MessageService, so a gateway check emitted elsewhere can offer an
 * install or upgrade when the greatest local version is newer. EdgeProperties reads
 * MaintenanceMode from the remote config files on creation, writes it back on Save, and reports
 * unsaved changes through the setSaveEnabled callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Property-grid view of one setting. isDirty turns true only for changes made after
    /// construction and is cleared by a successful Save.
    /// </summary>
    internal class EdgeProperties : IEditableProperties
    {
        private Action<bool> SetSaveEnabled;
        private Edge Instance;
        /// <summary>
        /// Stays false while the constructor runs ReadConfig, so loading the stored value does not
        /// mark the object dirty.
        /// </summary>
        private bool initFinished = false;
        private bool isDirty = false;
        /// <summary>
        /// Null until ReadConfig assigns it; the getter reports null as false.
        /// </summary>
        private bool? _startInMaintenanceMode = null;

        public EdgeProperties(Action<bool> setSaveEnabled, Edge instance)
        {
            SetSaveEnabled = setSaveEnabled;
            Instance = instance;
            // Must run before initFinished is set: the setter it reaches then leaves isDirty
            // false, and validate disables saving.
            ReadConfig();
            initFinished = true;
        }

        public string GetErrorProviderText()
        {
            // Always empty, so this object never reports an error text.
            return "";
        }

        private void ReadConfig()
        {
            // The _User file is checked before the main file, and the first one that reports the
            // mode as active wins.
            List<string> configFilesToRead = new List<string>
            {
                Instance.Cfg_Directory_Target + Instance.Cfg_Filename + "_User.cfg",
                Instance.Cfg_Directory_Target + Instance.Cfg_Filename + ".cfg"
            };

            bool active = false;

            foreach (string configFilepath in configFilesToRead)
            {
                // sed prints the line right after the [CmpEdgeGateway] header only if it contains
                // MaintenanceMode=1, and wc -l counts the printed lines. The output is therefore 1
                // when the mode is set and 0 otherwise; the key on any later line of that section
                // is not seen.
                RemoteCommand grep = new RemoteCommand()
                {
                    bCancelOnErrorOutput = false,
                    bCancelOnExitValue = false,
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = true,
                    bNoExpectedExitValue = true,
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("sed -n '/\\[CmpEdgeGateway\\]/{{n;/MaintenanceMode=1/p;}}' {0} | wc -l", configFilepath),
                    Description = Resources.Edge_ReadConfigurationMode
                };
                DeviceManager.ExecuteCommands(new List<RemoteCommand> { grep });
                // A failing command or a missing file counts as inactive, and the next file is
                // tried; if no file reports 1, the value stays false.
                active = grep.Exitcode == 0 && grep.stdOutputClean.Contains("1");

                if (active)
                {
                    // Stop possible loop if the mode is already active
                    break;
                }
            }

            // Assigned through the property so that validate passes the still-clean state to the
            // callback.
            StartInMaintenanceMode = active;
        }

        public bool IsDirty()
        {
            return isDirty;
        }

        public bool Save()
        {
            // Used only when writing the _User file fails. The .cfg suffix is appended inside the
            // shell command.
            List<string> configFilesToWrite = new List<string>
            {
                // try the configuration file in the new location first
                Instance.Cfg_Directory_Target + Instance.Cfg_Filename,
                // if that fails try the old location
                Instance.Cfg_Directory_Target_Legacy + Instance.Cfg_Filename
            };

            const string configValueToFind = "MaintenanceMode";

            // If the key exists, every line containing it is replaced by MaintenanceMode=0 or 1.
            // Otherwise the key is inserted on a new line after the [CmpEdgeGateway] header. If
            // neither grep matches, the whole command exits non-zero. For example, with the value
            // true, 'MaintenanceMode=0' becomes 'MaintenanceMode=1'.
            RemoteCommand writeConfigInOriginalLocation = new RemoteCommand()
            {
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true,
                bSuppressErrOutput = true,
                bNoExpectedExitValue = true,
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("grep '{1}' {0}.cfg && ({2} sed -i '/{1}/ s/\\(^.*{1}.*\\)/{1}={3}/' {0}.cfg) || (grep '\\[CmpEdgeGateway\\]' {0}.cfg && ({2} sed -i '/\\[CmpEdgeGateway\\]/ s/\\(^.*$\\)/\\1\\n{1}={3}/' {0}.cfg))", Instance.Cfg_Directory_Target + Instance.Cfg_Filename + "_User", configValueToFind, DeviceManager.Login_Sudo, (StartInMaintenanceMode) ? 1 : 0),
                Description = Resources.Edge_Button_ActivateConfigMode
            };
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { writeConfigInOriginalLocation });

            // Success on the _User file ends the save without touching the other files.
            if (writeConfigInOriginalLocation.Exitcode == 0)
            {
                isDirty = false;
                return true;
            }

            // if the config could not be written in the new location try in the old location
            List<RemoteCommand> commands = new List<RemoteCommand>();
            // One command per location. All of them go to ExecuteCommands together, each with
            // cancelling on exit value and error output turned off.
            foreach (var configFile in configFilesToWrite)
            {
                writeConfigInOriginalLocation = new RemoteCommand()
                {
                    bCancelOnErrorOutput = false,
                    bCancelOnExitValue = false,
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = true,
                    bNoExpectedExitValue = true,
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("grep '{1}' {0}.cfg && ({2} sed -i '/{1}/ s/\\(^.*{1}.*\\)/{1}={3}/' {0}.cfg) || (grep '\\[CmpEdgeGateway\\]' {0}.cfg && ({2} sed -i '/\\[CmpEdgeGateway\\]/ s/\\(^.*$\\)/\\1\\n{1}={3}/' {0}.cfg))", configFile, configValueToFind, DeviceManager.Login_Sudo, (StartInMaintenanceMode) ? 1 : 0),
                    Description = Resources.Edge_Button_ActivateConfigMode
                };
                commands.Add(writeConfigInOriginalLocation);
            }
            DeviceManager.ExecuteCommands(commands);
            if (commands.Any(cmd => cmd.Exitcode == 0))
            {
                // The change in mode would be valid for both files, so
                // set isDirty to false if one location was successful.
                isDirty = false;
            }

            // True when at least one fallback file was written; the in-memory value keeps the
            // user's choice either way.
            return commands.Any(cmd => cmd.Exitcode == 0);
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [LocalizedDisplayName("Edge_StartMaintenanceModeLabel")]
        [DescriptionLocalizer("Edge_StartMaintenanceModeDescription", typeof(Resources))]
        [TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool StartInMaintenanceMode
        {
            get
            {
                if (_startInMaintenanceMode == null)
                {
                    return false;
                }

                return _startInMaintenanceMode.Value;
            }
            set
            {
                // There is no comparison with the old value, so assigning the same value after
                // construction still marks the object dirty and enables saving.
                if (initFinished)
                {
                    isDirty = true;
                }

                _startInMaintenanceMode = value;

                validate();
            }
        }

        private void validate()
        {
            // Saving is enabled exactly while there are unsaved changes.
            SetSaveEnabled(isDirty);
        }
    }

    public class Edge : ProductBase, IGetEditableProperties
    {
        public Edge(string APRoot) : base(APRoot)
        {
            // Pairs with MessageService.EmitCheckGateway, which BeagleBoneBlack.Install calls
            // after a successful install.
            MessageService.OnCheckGateway(CheckInstallEdgeGateway); 
        }

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            // On PLCnext targets the CPU architecture is not checked; support depends only on the
            // add-on package file existing locally.
            if (IsPlcNext())
            {
                return IsPlcNextEdgeAddonAvailable();
            }
            else
            {
                string detectedArch;
                return IsSupportedTarget(out detectedArch);
            }
        }

        public override string SysVActiveIdentifier
        {
            get
            {
                return "elreviaedge running";
            }
        }

        public override string SysVInactiveIdentifier
        {
            get
            {
                return "elreviaedge not running";
            }
        }

        protected override List<InitProcessType> CompatibleInitProcesses
        {
            get
            {
                return new List<InitProcessType> { InitProcessType.Systemd, InitProcessType.SysV };
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Edge Gateway for Linux";
            }
        }

        public override string Package_Name
        {
            get
            {
                return "elreviaedge";
            }
        }

        public override string Cfg_Filename
        {
            get
            {
                return "Gateway";
            }
        }

        public override bool Install(string version, string arch)
        {
            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }

            // Runs after the package file is set. An unsupported CPU is reported with its uname
            // name, or with an empty name when uname failed.
            string detectedArch;
            if (!IsSupportedTarget(out detectedArch))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_CpuArchitectureNotSupported, detectedArch), Severity.Error);
                return false;
            }

            // At this point IsPlcNext() returns false for both cases:
            // * IsSupportedTarget returned false because of incompatible architecture which is handled above
            // * detectedArch indicates that the PLCnext-Runtime is running on plcnext firmware
            // So if it is a PLCnext-Runtime one must check seperately by looking for the ARP folder
            if (IsPlcNext())
            {
                if (!IsPlcNextEdgeAddonAvailable())
                {
                    string packageDirectory = System.IO.Path.Combine(Package_Directory_Default, "Delivery");
                    UpdateMessage.ShowMessage(string.Format(Resources.Edge_NoPlcNextElreviaedgeAddonPackageFound, packageDirectory), Severity.FatalError);
                    return false;
                }

                // The add-on path comes from the armhf package path by renaming. For example,
                // elreviaedge_edgearmhf_X becomes elreviaedgeaddon_edgeplcnext_X. A filename
                // without these tokens stays unchanged.
                string elreviaedgeAddonFilepath = Package_Filepath.Replace("elreviaedge_edgearmhf_", "elreviaedgeaddon_edgeplcnext_").Replace("edgearmhf", "edgeplcnext");
                // The add-on is copied to the device and installed with dpkg before
                // PrepareInstallDefault and the main package install.
                System.Collections.Generic.List<RemoteCommand> edgeAddonCmds = GetPlcNextElreviaedgeAddonPackageInstallCommands(elreviaedgeAddonFilepath, "");
                DeviceManager.ExecuteCommands(edgeAddonCmds);

                // A non-zero exit from either the copy or the install step stops the install
                // before the main package is touched.
                if (!edgeAddonCmds.All(cmd => cmd.Exitcode == 0))
                {
                    UpdateMessage.ShowMessage(Resources.Error_InstallPrereqsFailed, Severity.Error);
                    return false;
                }
            }

            if (!PrepareInstallDefault())
            {
                return false;
            }

            return PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(Package_Filepath), 3 * 10000);
        }

        public override bool Remove()
        {
            bool success = base.Remove();
            // Refreshed after base.Remove so the lookup sees the package list as it is once the
            // main package is gone.
            PackageMgmt.RefreshPackageList();

            Package addonPackage = PackageMgmt.FindPackageByName("elreviaedgeaddon");
            if(addonPackage != null)
            {
                // The && skips the add-on removal when base.Remove failed. The add-on is removed
                // only when the refreshed list contains it.
                success = success && PackageMgmt.DoRemovePackage(addonPackage.PackageName);
            }

            return success;
        }

        // ********************
        // PREREQUISITES CHECKS
        // ********************

        private List<RemoteCommand> CheckPrereqCommands
        {
            get
            {
                // Each read builds a new list with a new command, so output from an earlier check
                // never carries into the next one.
                return new List<RemoteCommand>
                {
                    CheckPrereqCommand_CpuArchitecture
                };
            }
        }

        private RemoteCommand CheckPrereqCommand_CpuArchitecture
        {
            get
            {
                // ExpectedExitValue 0 together with bNoExpectedExitValue false makes the exit code
                // the success signal that IsSupportedTarget checks.
                return new RemoteCommand
                {
                    Description = Resources.RemoteCommand_CheckPrereq_Uname,
                    ExpectedExitValue = 0,
                    bNoExpectedExitValue = false,
                    bCancelOnExitValue = false,
                    bCancelOnErrorOutput = false,
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = false,
                    SSHCommand = "uname -m"
                };
            }
        }

        private bool IsSupportedTarget(out string detectedArch)
        {
            System.Collections.Generic.List<RemoteCommand> cmds = CheckPrereqCommands;

            DeviceManager.ExecuteCommands(cmds);

            RemoteCommand cmd = cmds[0];
            if (cmd.Exitcode == 0)
            {
                detectedArch = cmd.sbStdOutput.ToString().Trim();

                // This is a substring test on the trimmed uname -m output. For example, 'armv6l'
                // or 'armv5tejl' is rejected, while 'armv7l', 'aarch64' or 'x86_64' is accepted.
                if ((detectedArch.Contains("armv4"))
                    || (detectedArch.Contains("armv5"))
                    || (detectedArch.Contains("armv6")))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // A failed uname leaves the architecture empty and the target unsupported.
                detectedArch = "";
                return false;
            }
        }

        private bool IsPlcNextEdgeAddonAvailable()
        {
            // Only the first armhf package in AvailablePackages is considered, and the renamed
            // add-on file is looked up on the local disk, not on the device.
            if (!AvailablePackages.Any(pckg => pckg.FilePath.Contains("armhf")))
            {
                return false;
            }

            string preReqEdgeAddonFilepath = AvailablePackages.Where(pckg => pckg.FilePath.Contains("armhf")).First().FilePath.Replace("elreviaedge_edgearmhf_", "elreviaedgeaddon_edgeplcnext_").Replace("edgearmhf", "edgeplcnext");

            if (!System.IO.File.Exists(preReqEdgeAddonFilepath))
            {
                return false;
            }
            
            return true;
        }

        private bool IsPlcNext()
        {
            List<RemoteCommand> cmds = new List<RemoteCommand>(1);
            RemoteCommand cmd;

            // The shell prints 1 when /etc/plcnext/arpversion exists and 0 otherwise; only the
            // exact cleaned output '1' counts as PLCnext.
            cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("[ -f /etc/plcnext/arpversion ] && echo 1 || echo 0"),
                Description = Resources.RemoteCommand_CheckPrereq_Addons,
                bSuppressStdOutput = true
            };
            cmds.Add(cmd);

            DeviceManager.ExecuteCommands(cmds);

            bool support = cmd.stdOutputClean == "1";
            return support;
        }

        private Package GetEdgePackageRemote()
        {
            this.PackageMgmt.RefreshPackageList();

            Package package = this.PackageMgmt.FindPackageByName("elreviaedge");
            // A package that is listed but not in the Installed state is treated like no package.
            return package != null && package.Status == InstallationStatus.Installed ? package : null;
        }

        /// <summary>
        /// Finds the greatest version of all locally installable elreviaedge packages
        /// </summary>
        private string GetEdgePackageVersionGreatestLocally()
        {
            // Versions are compared as numbers, so "3.5.10" ranks above "3.5.9". It returns null
            // when no packages are installable.
            return InstallablePackages.Select(pckg => pckg.Version).OrderBy(version => version, Comparer<string>.Create(TargetVisualization.CompareVersions)).LastOrDefault();
        }

        /// <summary>
        /// Called through MessageService. It offers the Edge install only when the local maximum
        /// version is greater than the installed one, comparing versions as numbers.
        /// </summary>
        private void CheckInstallEdgeGateway()
        {

            // Check pre-requisites
            if (IsPlcNext() && !IsPlcNextEdgeAddonAvailable())
            {
                return;
            }

            // Check if device is supported
            string detectedArch;
            // Every early return in this method leaves the device untouched and shows no message.
            if (!IsSupportedTarget(out detectedArch))
            {
                return;
            }

            // If Edge Gateway is already installed, we are fine, nothing to do
            Package remotePackage = GetEdgePackageRemote();
            string localVersion = GetEdgePackageVersionGreatestLocally();
            // With no installable local package there is nothing to offer, even when Edge is
            // missing on the device.
            if (localVersion == null)
            {
                return;
            }
            if (remotePackage != null)
            {
                // Versions are compared numerically. Installed 3.5.10 against local 3.5.9 gives a
                // positive result and no prompt, while installed 3.5.9 against local 3.5.10 goes
                // on to the dialog. When Edge is not installed, the dialog is reached directly.
                if (TargetVisualization.CompareVersions(remotePackage.Version, localVersion) >= 0)
                {
                    return;
                }
            }

            // open the dialog
            if (MessageBox.Show(Resources.Runtime_Dialog_EdgeInstall_Text,
                Resources.Runtime_Dialog_EdgeInstall_Title, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                // Any answer other than Yes ends the check.
                return;
            }

            // Install Edge Gateway, as version is greater than what is already installed
            string filepath = InstallablePackages.Last().FilePath;

            // test to see if the compatible elreviaedge tarparcel could be found
            if (filepath != "" && System.IO.File.Exists(filepath))
            {
                ParsedPackageName parsedPckgName;
                // The version passed to Install is rebuilt from the file name as VersionStr
                // followed by BranchMinus.
                Package.ParsePackageFileName(filepath, out parsedPckgName);
                this.Install(parsedPckgName.VersionStr + parsedPckgName.BranchMinus, "");
                return;
            }
            // Could not find compatible elreviaedge package
            UpdateMessage.ShowMessage(Resources.Edge_Error_SetupInconsistent, Severity.FatalError);
        }

        // ******************
        // INSTALL/REMOVE CMD
        // ******************

        private List<RemoteCommand> GetPlcNextElreviaedgeAddonPackageInstallCommands(string filepath, string additionalOptions)
        {
            string package = System.IO.Path.GetFileName(filepath);
            List<RemoteCommand> cmds = new List<RemoteCommand>();

            // The local add-on file is copied by SCP into the device's package directory under its
            // own file name.
            RemoteCommand cmd = new RemoteCommand
            {
                CmdType = ConnectionType.SCP,
                SCPSourceFilePath = filepath,
                SCPDestinationFilePath = DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(package),
                Description = Resources.RemoteCommand_PackageInstall_Transfer_PlcNextElreviaedgeAddonPackage,
                bSuppressStdOutput = true
            };
            cmds.Add(cmd);

            // The exit code of this step comes from sleep 5, not from dpkg, whose failure is
            // masked by '|| true'; 2>&1 sends dpkg's messages to standard output.
            // additionalOptions is inserted between dpkg and -i.
            cmd = new RemoteCommand
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("({0} dpkg {1} -i {2} 2>&1 || true); sleep 5", DeviceManager.Login_Sudo, additionalOptions, DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(package)),
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_PackageInstall_Install_PlcNextElreviaedgeAddonPackage,
                bCancelOnExitValue = false,
                bCancelOnErrorOutput = false,
                bSuppressStdOutput = true
            };
            cmds.Add(cmd);

            return cmds;
        }

        public object GetEditableProperties(Action<bool> setSaveEnabled)
        {
            // Each call builds a new EdgeProperties, which reads the remote config over SSH right
            // away.
            return new EdgeProperties(setSaveEnabled, this);
        }
    }
}
