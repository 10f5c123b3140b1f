/*
 * Defines a Raspberry Pi deployment target for a safety runtime package that runs beside three
 * helper services: safetyproxy, srts_1 and srts_2. The target builds SSH RemoteCommand objects to
 * start and stop those four services, query the installed package, and gather process and log
 * output. The inherited InitProcess and PackageType settings choose the shell syntax in every
 * builder. SrtsStartStopUnit maps a service name to a systemd unit or init script, and
 * CreateStartStopCommand and the runtime-info query both use that mapping.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	[TypeGuid("{F342F0B3-01B1-40BC-A7BF-403A529C8EF4}")]
    public class TargetRaspberryPiSRTS : TargetRaspberryPi
    {
		public TargetRaspberryPiSRTS()
		{
		}

		public override string TargetName
		{
			get { return "Raspberry Pi with Test-SRTS"; }
		}

		public override string ProductName
		{
			get { return "ELREVIA Control for Raspberry Pi SL with SRTS"; }
		}

		/// <summary>
		/// Returns the inherited filters unchanged, as do the login, package-directory and
		/// package-remove overrides below.
		/// </summary>
		public override string[] MacFilters
		{
			get
			{
				return base.MacFilters;
			}
		}

		public override string OptionHelperSubkey
        {
            get { return "{E98F99D1-822B-4380-B22A-1FBC066B3D2F}"; }
        }
        
        public override string Login_NameDefault
        {
            get { return base.Login_NameDefault; }
        }
        public override string Package_Directory_Default
        {
            get { return base.Package_Directory_Default; }
        }

        public override string Package_FilenameExtension
        {
            // The '*' makes this value a wildcard pattern rather than a fixed suffix, so any text
            // may sit between "-safety" and ".deb".
            get { return "-safety*.deb"; }
        }

        public override string Package_Name
        {
            // The same name is written as a literal in the start/stop lists and the package-info
            // commands, so changing it here does not change those commands.
            get { return "elreviacontrolsafetysil3"; }
        }

        public override string Cfg_Filename
        {
            get { return "ELREVIAControl_Safety"; }
        }

        public override void DoPackageRemove()
        {
            base.DoPackageRemove();
        }

        internal string SrtsStartStopUnit(string stCommandName)
        {
            // A snap service unit is named snap.<app>.<app>, e.g. "srts_1" gives
            // "snap.srts_1.srts_1"; other systemd installs use the service name itself, and
            // every other case uses the init script path, e.g. "/etc/init.d/srts_1".
            if (InitProcess == InitProcess.Systemd && PackageType == PackageType.SNAP)
            {
                return String.Format("snap.{0}.{0}", stCommandName);
            }
            else if (InitProcess == InitProcess.Systemd)
            {
                return stCommandName;
            }
            else
            {
                return String.Format("/etc/init.d/{0}", stCommandName);
            }
        }

        /// <summary>
        /// stStartStop is placed verbatim as the service action, so callers pass "start" or "stop".
        /// stCommandName goes through SrtsStartStopUnit to pick the unit or script form.
        /// </summary>
        internal RemoteCommand CreateStartStopCommand(string stStartStop, string stCommandName)
        {
            RemoteCommand cmd = new RemoteCommand();
            cmd.CmdType = ConnectionType.SSH;
            // For SysV with service "srts_1", this gives "<sudo> [ -f /etc/init.d/srts_1 ] &&
            // <sudo> /etc/init.d/srts_1 start || true". A missing script is skipped instead of
            // run, and "|| true" forces exit status 0 either way.
            if (InitProcess == InitProcess.SysV)
            {
                cmd.SSHCommand = String.Format("{0} [ -f {1} ] && {0} {1} {2} || true",
                                                    Login_Sudo, SrtsStartStopUnit(stCommandName), stStartStop);
            }
            else if (InitProcess == InitProcess.Systemd)
            {
                // Note the swapped placeholders: the action {2} comes before the unit {1}, e.g.
                // "<sudo> systemctl stop snap.srts_1.srts_1 || true" for a snap install. If
                // InitProcess is neither SysV nor Systemd, SSHCommand is left unset.
                cmd.SSHCommand = String.Format("{0} systemctl {2} {1} || true",
                                                    Login_Sudo, SrtsStartStopUnit(stCommandName), stStartStop);
            }
            // Because each command string ends in "|| true", this exit value is always met. Error
            // output is the only other condition set on the command.
            cmd.ExpectedExitValue = 0;
            // This description is set for every command built here, whether the action is start or
            // stop.
            cmd.Description = Resources.RemoteCommand_RuntimeStart;
            cmd.bCancelOnErrorOutput = true;
            return cmd;
        }

        /// <summary>
        /// The list of OS shell commands to start the runtime
        /// </summary>
        public override List<RemoteCommand> RuntimeStartCommands
        {
            get
            {
                // A new list and new command objects are built on each read. The order is the
                // package service, then safetyproxy, srts_1 and srts_2.
                return new List<RemoteCommand>
                {
                    CreateStartStopCommand("start", "elreviacontrolsafetysil3"),
                    CreateStartStopCommand("start", "safetyproxy"),
                    CreateStartStopCommand("start", "srts_1"),
                    CreateStartStopCommand("start", "srts_2")
                };
            }
        }

        /// <summary>
        /// The list of OS shell commands to stop the runtime
        /// </summary>
        public override List<RemoteCommand> RuntimeStopCommands
        {
            get
            {
                // The stop list uses the same order as the start list, not the reverse.
                return new List<RemoteCommand>
                {
                    CreateStartStopCommand("stop", "elreviacontrolsafetysil3"),
                    CreateStartStopCommand("stop", "safetyproxy"),
                    CreateStartStopCommand("stop", "srts_1"),
                    CreateStartStopCommand("stop", "srts_2")
                };
            }
        }

        /// <summary>
        /// The command string to retrieve the package info in the system info dialog
        /// </summary>
        public override RemoteCommand SystemInformationCommand_PackageInfo
        {
            get
            {
                RemoteCommand cmd = new RemoteCommand();
                cmd.CmdType = ConnectionType.SSH;
                // Only DPKG, IPKG and SNAP are handled; for any other package type SSHCommand
                // stays unset. Each query is capped at 1500 output lines by head.
                if (PackageType == PackageType.DPKG)
                {
                    cmd.SSHCommand = String.Format("{0} dpkg -l elreviacontrolsafetysil3 | head -n 1500;", Login_Sudo);
                }
                else if (PackageType == PackageType.IPKG)
                {
                    cmd.SSHCommand = String.Format("{0} ipkg status elreviacontrolsafetysil3 | head -n 1500", Login_Sudo);
                }
                else if (PackageType == PackageType.SNAP)
                {
                    // This names the snap unit directly, in the same "snap.<app>.<app>" form that
                    // SrtsStartStopUnit builds.
                    cmd.SSHCommand = String.Format("{0} systemctl status snap.elreviacontrolsafetysil3.elreviacontrolsafetysil3 | head -n 1500", Login_Sudo);
                }
                cmd.ExpectedExitValue = 0;
                // Error output does not cancel this informational query, unlike the start/stop
                // commands.
                cmd.bCancelOnErrorOutput = false;
                cmd.Description = Resources.SystemInfoDialog_Cmd_PackageInfo;
                return cmd;
            }
        }

        /// <summary>
        /// The command string to retrieve the runtime info in the system info dialog
        /// </summary>
        public override RemoteCommand SystemInformationCommand_RuntimeInfo
        {
            get
            {
                RemoteCommand cmd = new RemoteCommand();
                cmd.CmdType = ConnectionType.SSH;
                if (InitProcess == InitProcess.SysV)
                {
                    // Lists the four processes from "ps -ef", drops the grep lines themselves, and
                    // keeps columns 9-15 and 48 onward to match the " pid    process" header.
                    // Then, for {0}=srts_1 and {1}=srts_2, it prints a banner and the last 1500
                    // lines of /var/log/<name>.log, but only if that file exists. The [[ ]] test
                    // requires a bash-compatible shell.
                    cmd.SSHCommand = String.Format("echo ' pid    process'; " +
                                                        "echo '----------------------------------------------------------------------'; " +
                                                        "(ps -ef | grep elreviacontrol; ps -ef | grep safetyproxy; ps -ef | grep 'srts_1'; ps -ef | grep 'srts_2') | grep -v grep | cut -c9-15,48-; " +
                                                        "echo; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "echo ':      {0}'; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "[[ -f /var/log/{0}.log ]] && tail -n 1500 /var/log/{0}.log; " +
                                                        "echo; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "echo ':      {1}'; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "[[ -f /var/log/{1}.log ]] && tail -n 1500 /var/log/{1}.log; ",
                                                        "srts_1", "srts_2");
                }
                else if (InitProcess == InitProcess.Systemd)
                {
                    // Same process list as the SysV branch, but the logs come from journalctl. {0}
                    // is Login_Sudo, {1} and {3} are the unit names, and {2} and {4} are the plain
                    // names for the banners. For a snap install, srts_1 is read from unit
                    // "snap.srts_1.srts_1" but its banner shows "srts_1".
                    cmd.SSHCommand = String.Format("echo ' pid    process'; " +
                                                        "echo '----------------------------------------------------------------------'; " +
                                                        "(ps -ef | grep elreviacontrol; ps -ef | grep safetyproxy; ps -ef | grep 'srts_1'; ps -ef | grep 'srts_2') | grep -v grep | cut -c9-15,48-; " +
                                                        "echo; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "echo ':      {2}'; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "{0} journalctl -u {1} | tail -n 1500; " +
                                                        "echo; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "echo ':      {4}'; " +
                                                        "echo ':'; " +
                                                        "echo ': =========================================='; " +
                                                        "echo ':'; " +
                                                        "{0} journalctl -u {3} | tail -n 1500; ",
                                                        Login_Sudo, SrtsStartStopUnit("srts_1"), "srts_1", SrtsStartStopUnit("srts_2"), "srts_2"
                                                        );
                }
                // If InitProcess matches neither branch, the command is returned with no
                // SSHCommand set.
                cmd.ExpectedExitValue = 0;
                cmd.bCancelOnErrorOutput = false;
                cmd.Description = Resources.SystemInfoDialog_Cmd_RuntimeInfo;
                return cmd;
            }
        }
    }
}
