using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.Core.Components;
using System.IO;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class RaspberryPi : ProductBase, IRemoveBootApp, IGetEditableProperties
    {
        public RaspberryPi(string APRoot) : base(APRoot) { }

        public void RemoveBootApp(object sender, EventArgs e)
        {
            RemoveBootAppDefault();
        }

        public override string DeliveryPath
        {
            get
            {
                return Path.Combine(ComponentManager.Singleton.RootFolder, @"ELREVIA Control for Raspberry PI", "Delivery");
            }
        }

        public override string SysVActiveIdentifier
        {
            get
            {
                return "elreviacontrol running";
            }
        }

        public override string SysVInactiveIdentifier
        {
            get
            {
                return "elreviacontrol not running";
            }
        }

        // overriden from ProductBase, to additionally check if connected device is really a raspberry pi
        // could have chosen the wrong product in add deivce dialog
        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            List<RemoteCommand> rcs = GetDeviceMatchCommands();
            DeviceManager.ExecuteCommands(rcs);
            // Only the first command is inspected; its output is the model name printed by
            // /proc/cpuinfo, which must contain "Raspberry" for the product to match.
            RemoteCommand rcName = rcs.First();
            return (rcName.Exitcode == 0 && rcName.stdOutputClean.Trim().Contains("Raspberry"));
        }

        public override bool IsInstalled(out List<string> installedVersions)
        {
            // first check if at least one elrevia runtime package is present (using base class)
            if (!base.IsInstalled(out installedVersions))
                return false;

            // count the number of raspberry pi specific files in the elrevia package, where the number indicates if another runtime has been installed
            RemoteCommand rc = CountRaspiRuntimes;
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { rc });

            if (rc.Exitcode != 0)
                return false;

            int count;
            // A non-numeric line count (for example an empty output) is treated as not installed
            // rather than as zero.
            if (!int.TryParse(rc.stdOutputClean, out count))
                return false;

            // The count is the number of lines of the package file list that contain "raspberry",
            // so any such file marks this runtime as installed.
            return (count > 0);
        }

        public static RemoteCommand CountRaspiRuntimes
        {
            get
            {
                // A new command object is built on every access, so each caller gets its own exit
                // code and output.
                RemoteCommand rc = new RemoteCommand
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("{0} dpkg -L elreviacontrol | grep raspberry | wc -l", DeviceManager.Login_Sudo),
                    bNoExpectedExitValue = true,
                    Description = Resources.Info_CheckInstalledRaspi,
                    bCancelOnErrorOutput = true,
                    bSuppressStdOutput = true
                };
                return rc;
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for Raspberry Pi SL";
            }
        }

        public override bool Install(string version, string arch)
        {
            if (!SetPackageFilepathDefault(version))
                return false;

            if (!PrepareInstallDefault())
                return false;

            if (!PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000)) // 30 sec. timeout
                return false;

            // after package installation, selected arch and installed arch may differ.
            // therefore read back configured arch from ELREVIAControl_User.cfg 
            string readback_arch = ReadArch();

            // if read arch success, set this after installation
            bool bok = SetArch(readback_arch, true);

            if (bok)
                MessageService.EmitCheckGateway();
            
            return bok;
        }

        public bool SetArch(string arch, bool isInstall)
        {
            // only plain architecture names are passed on to the remote shell
            if (string.IsNullOrEmpty(arch) || !Regex.IsMatch(arch, @"^[A-Za-z0-9_\-]+$"))
            {
                UpdateMessage.ShowMessage(Resources.Error_SetRaspiArch, Core.Messages.Severity.Warning);
                return false;
            }

            // "Architecture=<architecture>" must be a line in the standard elrevia cfg file, for raspi
            // sed searches and replaces this line
            // this is important for elrevia runtime settings and target visu installation!

            RemoteCommand rc = new RemoteCommand
            {
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true,
                CmdType = ConnectionType.SSH,
                Description = string.Format(Resources.RemoteCommand_SetArchitecture, arch),
                ExpectedExitValue = 0,
                SSHCommand = string.Format("{0} sed -i '/^Architecture=/ s,^Architecture.*,Architecture={1},' {2}ELREVIAControl_User.cfg", DeviceManager.Login_Sudo, arch, Cfg_Directory_Target),
                Timeout = 0 // no timeout
            };

            // On install the runtime is stopped before the cfg edit and started after it, so the
            // new architecture is only read on a fresh start.
            List<RemoteCommand> commands = new List<RemoteCommand>();
            if (isInstall)
            {
                commands.AddRange(RuntimeStopCommands);
            }
            commands.Add(rc);
            if (isInstall)
            {
                commands.Add(RuntimeStartCommand);
            }

            DeviceManager.ExecuteCommands(commands);
            // Success requires every command, including stop and start, to exit with 0, even
            // though each one is set not to cancel on a bad exit value.
            bool success = commands.All(cmd => cmd.Exitcode == 0);
            if (!success)
            {
                UpdateMessage.ShowMessage(Resources.Error_SetRaspiArch, Core.Messages.Severity.Warning);
                return success;
            }
            if (isInstall)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SetRaspiArch, arch), Core.Messages.Severity.Warning);
            }
            return success;
        }

        public string ReadArch()
        {
            string lscpu_arch;
            string raspi_arch_cfg;
            bool hasLoaderArmhf;
            bool hasLoaderAarch64;
            // Only the cfg value decides the result; the other outputs are discarded here.
            GetRaspiConfiguration(out lscpu_arch, out raspi_arch_cfg, out hasLoaderArmhf, out hasLoaderAarch64); // out nur für Log
            if (!string.IsNullOrEmpty(raspi_arch_cfg))
                return raspi_arch_cfg;
            
            UpdateMessage.ShowMessage(Resources.Warning_UnableDetectRaspi, Core.Messages.Severity.Warning);
            // The fallback is returned only when no Architecture line was found inside the
            // [CmpRasPi] section.
            return "armv6l"; //"armv6l" is chosen, because it probably runs on armv7/8 (according to infosheet)
        }

        // get architecture from target and configuration as lscpu result output string.
        // no error check
        // used in Install and ProductBase.SetIsInstallable
        public void GetRaspiConfiguration(out string lscpu_arch, out string raspi_arch_cfg, out bool hasLoaderArmhf, out bool hasLoaderAarch64)
        {
            // All outputs are reset first, so an exception leaves them empty or false instead of
            // half-filled.
            lscpu_arch = "";
            raspi_arch_cfg = "";
            hasLoaderAarch64 = false;
            hasLoaderArmhf = false;
            try
            {
                // create commands with some sort of error checking
                // if a command fails, no exception is thrown, command returns normally
                // but script grep command, executed in bash returns 1 in the not-found case, so these two commands do not *fail* in the
                List<RemoteCommand> rcs = new List<RemoteCommand>();

                RemoteCommand rc1 = new RemoteCommand
                {
                    bCancelOnErrorOutput = false,
                    bCancelOnExitValue = false,
                    bSuppressStdOutput = true,
                    bNoExpectedExitValue = true,
                    CmdType = ConnectionType.SSH,
                    Description = Resources.RemoteCommand_ReadLscpu,
                    ExpectedExitValue = 0,
                    SSHCommand = "lscpu" // only printed for log
                };

                // Both the current and the legacy cfg paths are read, so when both exist their
                // text is joined and a later Architecture entry overwrites an earlier one.
                RemoteCommand rc2 = new RemoteCommand
                {
                    bCancelOnErrorOutput = false,
                    bCancelOnExitValue = false,
                    bSuppressStdOutput = true,
                    bNoExpectedExitValue = true,
                    CmdType = ConnectionType.SSH,
                    Description = Resources.RemoteCommand_ReadUserCfg,
                    SSHCommand = string.Format("{0} [ -f {1}{3}_User.cfg ] && ({0} cat {1}{3}_User.cfg); [ -f {2}{3}_User.cfg ] && ({0} cat {2}{3}_User.cfg);", DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Directory_Target_Legacy, Cfg_Filename)
                };

                // The glob lists the dynamic loaders; their file names contain "armhf" or
                // "aarch64", which shows which user space is present.
                RemoteCommand rc3 = new RemoteCommand
                {
                    bCancelOnErrorOutput = false,
                    bCancelOnExitValue = false,
                    bNoExpectedExitValue = true,
                    bSuppressStdOutput = true,
                    CmdType = ConnectionType.SSH,
                    Description = Resources.RemoteCommand_ReadDl,
                    SSHCommand = "ls /lib*/ld-linux-*"
                };
                rcs.Add(rc1);
                rcs.Add(rc2);
                rcs.Add(rc3);
                DeviceManager.ExecuteCommands(rcs);

                // prepare output
                string tmp_lscpu_out = rcs[0].sbStdOutput.ToString();
                lscpu_arch = "";
                using (var reader = new StringReader(tmp_lscpu_out))
                {
                    string line = string.Empty;
                    do
                    {
                        line = reader.ReadLine();
                        if (line != null && line.Contains("Architecture:"))
                        {
                            // Takes only the text after the first colon, for example
                            // "Architecture:        armv7l" gives "armv7l".
                            lscpu_arch = line.Split(new[] { ':' })[1].Trim();
                            break;
                        }
                    } while (line != null);
                }

                // raspi variants for cfg file
                string tmp_cfg_out = rcs[1].sbStdOutput.ToString();
                raspi_arch_cfg = "";
                using (var reader = new StringReader(tmp_cfg_out))
                {
                    string line = string.Empty;
                    bool entityfound = false;
                    do
                    {
                        line = reader.ReadLine();
                        if (line != null)
                        {
                            // The Architecture key is only taken inside the [CmpRasPi] section, so
                            // the same key in other sections is ignored.
                            if (line.StartsWith("[CmpRasPi]"))
                            {
                                entityfound = true;
                            }
                            if (entityfound && line.StartsWith("Architecture="))
                            {
                                raspi_arch_cfg = line.Split(new[] { '=' })[1].Trim();
                                // After a match the flag is cleared, so only the first
                                // Architecture line per section is used.
                                entityfound = false;
                            }

                            // A blank line ends the section, so a key after the blank line is not
                            // read as part of it.
                            if (entityfound && string.IsNullOrWhiteSpace(line))
                            {
                                entityfound = false;
                            }
                        }
                    } while (line != null);
                }

                // to determine a more  architecture info
                using (var reader = new StringReader(rcs[2].sbStdOutput.ToString()))
                {
                    string line = string.Empty;
                    do
                    {
                        line = reader.ReadLine();
                        if (line != null)
                        {
                            if (line.Contains("armhf"))
                                hasLoaderArmhf = true;
											
                            if (line.Contains("aarch64"))
                                hasLoaderAarch64 = true;
                        }
                    } while (line != null);
                }
            }
            catch { }
        }

        // Runs additional commands so that the wrong product is not selected, when in add device dialog
        private List<RemoteCommand> GetDeviceMatchCommands()
        {
            RemoteCommand rcName = new RemoteCommand
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = "cat /proc/cpuinfo | grep ^Model | awk -F':' '{print $2}'",
                bNoExpectedExitValue = true,
                Description = Resources.Info_ReadProcCpuinfo,
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true,
                bSuppressErrOutput = true,
            };
            
            List<RemoteCommand> commands = new List<RemoteCommand>();
            commands.Add(rcName);
            return commands;
        }

        public object GetEditableProperties(Action<bool> setSaveEnabled)
        {
            return new RaspberryProperties(setSaveEnabled, this);
        }
    }
}
