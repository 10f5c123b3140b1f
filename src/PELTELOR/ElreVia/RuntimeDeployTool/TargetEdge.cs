/*
 * Describes the Edge Gateway deployment target and adds steps around the base install and remove
 * flow for PLCnext devices. For an edgearmhf package only, InstallPrerequisites first asks the
 * device over SSH whether a PLCnext marker file exists. If it does, it copies and dpkg-installs an
 * add-on package whose path is derived from the main package path. It then runs the base
 * prerequisite commands and rejects ARMv4 to ARMv6 CPUs. DoPackageRemove runs the base removal,
 * then looks up the add-on in the refreshed package list and removes it with dpkg when found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	[TypeGuid("{E39DF806-FCAC-4A68-843D-6597212E6527}")]
	public class TargetEdge : TargetBase
	{
		DPKGPackageMgmt dpkgMgmt;

		public TargetEdge()
		{
			dpkgMgmt = new DPKGPackageMgmt();
		}

		public override string TargetName 
		{ 
			get 
			{ 
				return "Edge Gateway";
			} 
		}

		public override string ProductName
		{
			get
			{
				return "ELREVIA Edge Gateway for Linux";
			}
		}

		public override string OptionHelperSubkey
		{
			get { return "{E92C7EEF-85D5-47A1-A954-70046E56BC49}"; }
		}

		public override string Package_Directory_Default
		{
			get
			{
				return Path.Combine(ComponentManager.Singleton.RootFolder, "ELREVIA Edge Gateway for Linux");
			}
		}

		public override string GetOnlineHelpUrl()
		{
			return "elrevia_control_sl.chm::/_rtsl_cmd_update_edge_gateway.html";
        }

		public override IPackageMgmt PackageMgmt 
		{
			get
			{
				return dpkgMgmt;
			}
		}

        public override string[] PackageArchitectures
        {
            get
            {
				return new string[] { "amd64", "armhf", "i386" };
            }
        }

        public override string Package_Name
        {
            get { return "elreviaedge"; }
        }

        public override string Cfg_Filename
		{
			get { return "Gateway"; }
		}

		public override bool InstallPrerequisites()
		{
			// Only packages whose path contains this marker take the PLCnext branch; all others go
			// straight to the CPU check below.
			if (Package_Filename.Contains("elreviaedge_edgearmhf_"))
			{
				//PLCnext update
				//first find out if firmware is plcnext
				List<RemoteCommand> CheckPrereqCommands = new List<RemoteCommand>(1);
				RemoteCommand checkPlcNext = new RemoteCommand();
				checkPlcNext.CmdType = ConnectionType.SSH;
				// Prints 1 when /etc/plcnext/arpversion exists and 0 otherwise; the output is
				// hidden from display but still read from sbStdOutput below.
				checkPlcNext.SSHCommand = string.Format("[ -f /etc/plcnext/arpversion ] && echo 1 || echo 0");
				checkPlcNext.Description = Resources.RemoteCommand_CheckPrereq_Addons;
				checkPlcNext.bSuppressStdOutput = true;
				CheckPrereqCommands.Add(checkPlcNext);
				ExecuteCommands(CheckPrereqCommands);
				int plcNext = 0;
				// int.TryParse accepts the trailing newline from echo; empty or other output, for
				// example when the SSH command could not run, ends the prerequisites with an error
				// and false.
				if (!int.TryParse(checkPlcNext.sbStdOutput.ToString(), out plcNext))
				{
					UpdateMessage.ShowMessage(Resources.Edge_ErrorPlcNextCheck, PELTELOR.ElreVia.Core.Messages.Severity.Error);
					return false;
				}

				if (plcNext == 1)
				{
					string packageDir = Path.Combine(Package_Directory_Default, "Delivery");
					// The add-on file is derived from the main package path, e.g.
					// "elreviaedge_edgearmhf_4.1.deb" becomes
					// "elreviaedgeaddon_edgeplcnext_4.1.deb" in the same folder.
					string addonPkg = Package_Filename.Replace("elreviaedge_edgearmhf_", "elreviaedgeaddon_edgeplcnext_").Replace("edgearmhf", "edgeplcnext");

					// packageDir only fills in the error text; the existence check is made on
					// addonPkg itself, on the local machine.
					if (!File.Exists(addonPkg))
					{
						UpdateMessage.ShowMessage(string.Format(Resources.Edge_NoPlcNextElreviaedgeAddonPackageFound, packageDir), PELTELOR.ElreVia.Core.Messages.Severity.Error);
						return false;
					}

					// The result is not checked, and the dpkg step swallows failures, so execution
					// continues to the CPU check even when the add-on install did not succeed.
					ExecuteCommands(GetPlcNextElreviaedgeAddonPackageInstallCommands(addonPkg, ""));
				}
			}

            List<RemoteCommand> cmds = CheckPrereqCommands;
            ExecuteCommands(cmds);

            // Check CPU architecture
            RemoteCommand cmd = cmds[0];
            // cmds[0] is read as the CPU report; its trimmed output is matched by substring, so
            // "armv6l" counts as armv6 and fails with a warning.
            if (cmd.Exitcode == 0)
            {
                string cpu = cmd.sbStdOutput.ToString().Trim();
                if (cpu.Contains("armv4") ||
                    cpu.Contains("armv5") ||
                    cpu.Contains("armv6"))
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_CpuArchitectureNotSupported,
                        cpu),
                        PELTELOR.ElreVia.Core.Messages.Severity.Warning);
                    return false;
                }
            }
            else
            {
                // When that command fails, the architecture is unknown; the user is informed and
                // installation still continues with true.
                UpdateMessage.ShowMessage(Resources.Warning_CouldNotDeterminteCpuArchitecture, PELTELOR.ElreVia.Core.Messages.Severity.Information);
                return true;
            }

            return true;
		}

		private List<RemoteCommand> GetPlcNextElreviaedgeAddonPackageInstallCommands(string filepath, string additionalOptions)
		{
			string packageFilename = Path.GetFileName(filepath);
			List<RemoteCommand> Cmds = new List<RemoteCommand>();
			// Transfer package to target
			RemoteCommand Cmd_TransferPackage = new RemoteCommand();
			Cmd_TransferPackage.CmdType = ConnectionType.SCP;
			Cmd_TransferPackage.SCPSourceFilePath = filepath;
			Cmd_TransferPackage.SCPDestinationFilePath = this.Package_Directory_Target;
			Cmd_TransferPackage.Description = Resources.RemoteCommand_PackageInstall_Transfer_PlcNextElreviaedgeAddonPackage;
			Cmds.Add(Cmd_TransferPackage);
			// DPKG
			RemoteCommand Cmd_DPKG = new RemoteCommand();
			Cmd_DPKG.CmdType = ConnectionType.SSH;
			// Package_Directory_Target is joined to the quoted name with no separator added, so it
			// must end in "/": "/tmp/" gives /tmp/'x.deb', which the shell reads as /tmp/x.deb.
			// "|| true" makes the group exit 0, and the 5 second sleep follows every attempt.
			Cmd_DPKG.SSHCommand = string.Format("({0} dpkg {1} -i {2} 2>&1 || true); sleep 5",
				Login_Sudo,
				additionalOptions,
				this.Package_Directory_Target + QuoteShellArgument(Path.GetFileName(packageFilename)));
			Cmd_DPKG.ExpectedExitValue = 0;
			Cmd_DPKG.Description = Resources.RemoteCommand_PackageInstall_Install_PlcNextElreviaedgeAddonPackage;
			Cmd_DPKG.bCancelOnExitValue = false;
			Cmd_DPKG.bCancelOnErrorOutput = false;
			Cmds.Add(Cmd_DPKG);

			return Cmds;
		}

		/// <summary>
		/// Wraps the value in single quotes and turns each inner quote into '\'' so the shell sees
		/// one literal word: it's becomes 'it'\''s', and null becomes ''.
		/// </summary>
		private static string QuoteShellArgument(string value)
		{
			return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
		}

		public override void DoPackageRemove()
		{
			base.DoPackageRemove();

			// Refreshed after the base removal so the lookup sees the package state at that point;
			// a null result means no add-on is installed and nothing more runs.
			PackageMgmt.RefreshPackageList();
			Package plcNextAddonPkg = PackageMgmt.FindPackageByName("elreviaedgeaddon", Device.Architecture.ARM32);
			if (plcNextAddonPkg != null)
			{
				//remove PLCnext depenedency package as well
				ExecuteCommands(GetPlcNextElreviaedgeAddonPackageRemoveCommands(plcNextAddonPkg.PackageName));
			}

		}

		private List<RemoteCommand> GetPlcNextElreviaedgeAddonPackageRemoveCommands(string package)
		{
			List<RemoteCommand> Cmds = new List<RemoteCommand>();

			// DPKG
			RemoteCommand Cmd_DPKG = new RemoteCommand();
			Cmd_DPKG.CmdType = ConnectionType.SSH;
			// 2>&1 merges dpkg's error text into standard output; the package name comes from the
			// package list entry found above, not from a fixed string.
			Cmd_DPKG.SSHCommand = string.Format("{0} dpkg -r {1} 2>&1",
				Login_Sudo,
				package);
			Cmd_DPKG.ExpectedExitValue = 0;
			Cmd_DPKG.Description = Resources.RemoteCommand_PackageRemove_PlcNextElreviaedgeAddonPackage;
			Cmd_DPKG.bCancelOnExitValue = false;
			Cmd_DPKG.bCancelOnErrorOutput = false;
			Cmds.Add(Cmd_DPKG);

			return Cmds;
		}
	}
}
