using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	/// <summary>
	/// ELREVIA Paket für PLCnext Geräte
	/// </summary>
	public class PLCnext : ProductBase, IRemoveBootApp
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="APRoot">Relativer Pfad der Deployment APs</param>
		public PLCnext(string APRoot) : base(APRoot)
		{

		}

		/// <summary>
		/// Name der ELREVIA PLC Runtime für PLCnext
		/// </summary>
		public override string ProductName
		{
			get
			{
				return "ELREVIA Control for PLCnext SL";
			}
		}

		/// <summary>
		/// The device requires this specific product, it is no other suitable runtime than this.
		/// </summary>
		public override bool IsExclusiveProduct => true;

		/// <summary>
		/// Überprüft, ob es sich um das aktuell verwendete Gerät handelt
		/// </summary>
		/// <param name="deviceInfo">Geräteinformationen des in der Oberfläche ausgewählten Gerätes.</param>
		/// <returns>True: Wenn das Produkt für dieses Gerät verwendet werden kann</returns>
		public override bool IsDeviceMatch(DeviceInfo deviceInfo)
		{
			return IsPlcNext();
		}

		/// <summary>
		/// Installiert das Produktpaket auf dem Zielsystem
		/// </summary>
		/// <param name="version">Ausgewählter Versions-String</param>
		/// <param name="arch">Ausgewählter Architektur-String</param>
		/// <returns>True=Ok; False=Error</returns>
		public override bool Install(string version, string arch)
		{
			if (!SetPackageFilepathDefault(version))
			{
				return false;
			}

			if (!InstallPrerequisites())
			{
				return false;
			}
			if (!PrepareInstallDefault())
			{
				return false;
			}


			bool success = PackageMgmt.DoInstallPackage((DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath)), 30000);

			// nach erfolgreicher Installation die Gateway-Prüfung anstoßen
			if (success)
			{
				MessageService.EmitCheckGateway();
			}
			return success;
		}

		/// <summary>
		/// Überprüft ob auf dem zu installierenden Gerät ein plcnext Controller vorhanden ist.
		/// </summary>
		/// <returns>true, wenn ein plcnext vorhanden ist.</returns>
		private bool IsPlcNext()
		{
			const string command1 = "[ -f /etc/plcnext/arpversion ] && echo 1 || echo 0";
			List<RemoteCommand> RemoteCommands = new List<RemoteCommand>(1);
			RemoteCommand remcmd1 = new RemoteCommand() { CmdType = ConnectionType.SSH, SSHCommand = string.Format(command1), Description = Resources.RemoteCommand_CheckPrereq_Addons, bSuppressStdOutput = true };
			RemoteCommands.Add(remcmd1);
			DeviceManager.ExecuteCommands(RemoteCommands);
			// This is true only when /etc/plcnext/arpversion exists on the device.
			return remcmd1.stdOutputClean == "1";
		}

		/// <summary>
		/// Bootapplikation aus der Konfigurationsdatei entfernen
		/// </summary>
		public override string RuntimeRemoveBootAppCommand_GlobalCfg => string.Format("{0} [ -f {1}{2}.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}.cfg; {0} sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg >/tmp/{2}.cfg; {0} cp /tmp/{2}.cfg {1}{2}.cfg; rm -f /tmp/{2}.cfg) || true", DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Filename);

		/// <summary>
		/// Bootapplikation aus der Konfigurationsdatei entfernen
		/// </summary>
		public override string RuntimeRemoveBootAppCommand_UserCfg => string.Format("{0} [ -f {1}{2}_User.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}_User.cfg; {0} sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg >/tmp/{2}_User.cfg; {0} cp /tmp/{2}_User.cfg {1}{2}_User.cfg; rm -f /tmp/{2}_User.cfg) || true", DeviceManager.Login_Sudo, Cfg_Directory_Target, Cfg_Filename);

		/// <summary>
		/// Bootapplikation aus der Konfigurationsdatei entfernen
		/// </summary>
		public override string RuntimeRemoveBootAppCommand_GlobalCfg_Legacy => string.Format("{0} [ -f {1}{2}.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}.cfg; {0} sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg >/tmp/{2}.cfg; {0} cp /tmp/{2}.cfg {1}{2}.cfg; rm -f /tmp/{2}.cfg) || true", DeviceManager.Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);

		/// <summary>
		/// Bootapplikation aus der Konfigurationsdatei entfernen
		/// </summary>
		public override string RuntimeRemoveBootAppCommand_UserCfg_Legacy => string.Format("{0} [ -f {1}{2}_User.cfg ] && ({0} /bin/chown admin:plcnext {1}{2}_User.cfg; {0} sed -e '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg >/tmp/{2}_User.cfg; {0} cp /tmp/{2}_User.cfg {1}{2}_User.cfg; rm -f /tmp/{2}_User.cfg) || true", DeviceManager.Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);

		/// <summary>
		/// Installiert das zur Firmware passende elrevia-arp Paket auf dem Zielsystem, falls es fehlt, fehlerhaft oder veraltet ist.
		/// </summary>
		/// <returns>true, wenn die Voraussetzungen erfüllt sind.</returns>
		public bool InstallPrerequisites()
		{
			// Suche im lokalen Verzeichnis nach Paketen.
			List<Version> arpVersions = GetArpPackagesLocally();
			// Without a local elrevia-arp package, the prerequisites cannot be satisfied, so the
			// installation stops and names the folder that was searched.
			if (arpVersions.Count == 0)
			{
				string errorDeps = Path.Combine(Package_Directory_Default, "Dependency");
				UpdateMessage.ShowMessage(string.Format(Resources.PLCnextSL_NoArpPackageFound, errorDeps), ElreVia.Core.Messages.Severity.Warning);
				return false;
			}

			//Versions-Informationen über die arp-kit Firmenware des Zielgerätes abrufen.
			List<RemoteCommand> RemoteCommands = new List<RemoteCommand>(1);
			RemoteCommand versionCmd = new RemoteCommand() { CmdType = ConnectionType.SSH, SSHCommand = string.Format("cat /etc/plcnext/arpversion | head -1 | cut -f2 -d' ' | cut -f-3 -d '.'"), Description = Resources.RemoteCommand_DetermineFirmwareVersion, bSuppressStdOutput = true };
			RemoteCommands.Add(versionCmd);
			DeviceManager.ExecuteCommands(RemoteCommands);
			Version arpVersion;
			// The firmware text is the second space-separated field of the first line, cut to
			// three dot parts, for example "2022.6.1". If it cannot be parsed, the operation
			// aborts with a warning.
			if (!Version.TryParse(versionCmd.sbStdOutput.ToString(), out arpVersion))
			{
				UpdateMessage.ShowMessage(Resources.PLCnextSL_ErrorRetrievingFirmware, ElreVia.Core.Messages.Severity.Warning);
				return false;
			}
			arpVersion = new Version(versionCmd.sbStdOutput.ToString());

			//Lokale Paketversion lokalisieren.
			Version arpCandidate = arpVersions.First<Version>();
			foreach (Version vCandidate in arpVersions)
			{
				// The last matching candidate wins, because the sorted list is scanned in
				// ascending order. For firmware 2022.6.1 with local 2021.9.0, 2022.6.0 and
				// 2023.0.0, the choice is 2022.6.0: the same major.minor overrides the earlier
				// older match. Candidates that are newer and do not match do not replace the
				// choice, and when nothing matches, the first (lowest) version remains.
				if (arpVersion.Major == vCandidate.Major && arpVersion.Minor == vCandidate.Minor)
				{
					arpCandidate = vCandidate;
				}
				else if (arpVersion.CompareTo(vCandidate) > 0)
				{
					arpCandidate = vCandidate;
				}
			}

			// Auf dem Gerät vorhandene Paketversion lokalisieren.
			PackageMgmt.RefreshPackageList();
			Package elrevia_arp = PackageMgmt.FindPackageByName("elrevia-arp");
			// Installation happens when the package is missing, when its status is not ok, or when
			// the chosen local version is newer than the installed one. An equal or newer
			// installed version is left untouched.
			if (elrevia_arp == null)
			{
				List<RemoteCommand> RemoteCommands2 = GetArpPackageInstallCommands(arpCandidate.ToString(), "");
				DeviceManager.ExecuteCommands(RemoteCommands2);
				// The result counts as success only if both the copy and the dpkg step exit with
				// 0.
				return RemoteCommands2.All((cmd) => cmd.Exitcode == 0);
			}
			else if (elrevia_arp.Status != InstallationStatus.Installed)
			{
				List<RemoteCommand> RemoteCommands2 = GetArpPackageInstallCommands(arpCandidate.ToString(), "");
				DeviceManager.ExecuteCommands(RemoteCommands2);
				return RemoteCommands2.All((cmd) => cmd.Exitcode == 0);
			}
			else if (arpCandidate.CompareTo(new Version(elrevia_arp.Version)) > 0)
			{
				List<RemoteCommand> RemoteCommands2 = GetArpPackageInstallCommands(arpCandidate.ToString(), "");
				DeviceManager.ExecuteCommands(RemoteCommands2);
				return RemoteCommands2.All((cmd) => cmd.Exitcode == 0);
			}
			else
				return true;
		}

		/// <summary>
		/// SysV Identifier: Aktive Runtime
		/// </summary>
		public override string SysVActiveIdentifier => "elreviacontrol running";

		/// <summary>
		/// Suche nach lokal installierten arp-kit Paketen.
		/// </summary>
		private List<Version> GetArpPackagesLocally()
		{
			string arpDepsFolder = Path.Combine(Package_Directory_Default, "Dependency");
			List<Version> arpCandidates = new List<Version>();
			try
			{
				if (Directory.Exists(arpDepsFolder))
				{
					foreach (string file in Directory.EnumerateFiles(arpDepsFolder, "elrevia-arp_arm_plcnext_*.deb", SearchOption.TopDirectoryOnly))
					{
						Version v = null;
						// The version is taken from the file name after the prefix, for example
						// "elrevia-arp_arm_plcnext_2022.6.0.deb" gives 2022.6.0. Files whose
						// suffix does not parse are skipped.
						if (Version.TryParse(Path.GetFileNameWithoutExtension(file).Replace("elrevia-arp_arm_plcnext_", ""), out v))
						{
							arpCandidates.Add(v);
						}
					}
				}
				// The sort is ascending, which InstallPrerequisites relies on for First() and for
				// the scan order.
				arpCandidates.Sort();
			}
			catch (DirectoryNotFoundException)
			{
			}
			return arpCandidates;
		}

		/// <summary>
		/// Kommandos zur Installation eines Paketes auf dem Gerät
		/// </summary>
		/// <param name="additionalOptions">Zusaetzliche Optionen für die Paketinstallation</param>
		private List<RemoteCommand> GetArpPackageInstallCommands(string version, string additionalOptions)
		{
			string arpPackageFilepath = Path.Combine(Path.Combine(Package_Directory_Default, "Dependency"), "elrevia-arp_arm_plcnext_" + version + ".deb");
			string arpPackageFilename = Path.GetFileName(arpPackageFilepath);
			List<RemoteCommand> retCmds = new List<RemoteCommand>();

			RemoteCommand remcmd1 = new RemoteCommand() { CmdType = ConnectionType.SCP, SCPSourceFilePath = arpPackageFilepath, SCPDestinationFilePath = DeviceManager.Package_Directory_Device + Path.GetFileName(arpPackageFilename), Description = Resources.RemoteCommand_PackageInstall_Transfer_ArpPackage };
			retCmds.Add(remcmd1);
			// Errors from dpkg are swallowed by "|| true", so this step always exits with 0. The
			// sleep adds a 5 second pause after the installation.
			RemoteCommand remcmd2 = new RemoteCommand() { CmdType = ConnectionType.SSH, SSHCommand = string.Format("({0} dpkg {1} -i {2} 2>&1 || true); sleep 5", DeviceManager.Login_Sudo, additionalOptions, DeviceManager.Package_Directory_Device + Path.GetFileName(arpPackageFilename)), ExpectedExitValue = 0, Description = Resources.RemoteCommand_PackageInstall_Install_ArpPackage, bCancelOnExitValue = false, bCancelOnErrorOutput = false };
			retCmds.Add(remcmd2);
			return retCmds;
		}

		/// <summary>
		/// Entfernt das ELREVIA Runtime-Paket vom Zielsystem
		/// </summary>
		public override bool Remove()
		{
			if (!base.Remove())
			{
				return false;
			}

			// Edge-Gateway und Plcnext-Addons aus dem Debian-Paketmanager entfernen
			if (!PackageMgmt.DoRemovePackage("elreviaedgeaddon"))
			{
				return false;
			}

			if (!PackageMgmt.DoRemovePackage("elrevia-arp"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Aktueller Handler für Ereignis RemoveBootApp
		/// </summary>
		/// <param name="sender">Absender des Ereignisses</param>
		/// <param name="e">Parameter des Ereignisses</param>
		public void RemoveBootApp(object sender, System.EventArgs e)
		{
			RemoveBootAppDefault();
		}
	}
}
