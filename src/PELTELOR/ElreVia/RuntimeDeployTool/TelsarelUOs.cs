using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	/// <summary>
	/// ElreVia Paket für Weidmüller u-OS Geräte
	/// </summary>
	public class TelsarelUOs : ProductBase, IOpenWbm, ICustomReboot
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="APRoot">Relativer Pfad der Deployment APs</param>
		public TelsarelUOs(string APRoot) : base(APRoot)
		{
		}

		/// <summary>
		/// Installation-APs für dieses Produkt
		/// </summary>
		public override string DeliveryPath
		{
			get
			{
				return Path.Combine(basepath, "Delivery");
			}
		}

		/// <summary>
		/// SysV-Identifier: Aktive Runtime
		/// </summary>
		public override string SysVActiveIdentifier
		{
			get
			{
				return "=active";
			}
		}

		/// <summary>
		/// Product Name zur Device Discovery der DeployTool-APs
		/// </summary>
		public override string ProductName
		{
			get
			{
				return "ELREVIA Control SL for Telsarel u-OS";
			}
		}

		/// <summary>
		/// Befehl zum Auslesen der PLC-Runtime-Logdatei
		/// </summary>
		public override string Log_FilenameCmd => "tail -n 10000 /tmp/elreviacontrol.log";

		/// <summary>
		/// Das Gerät erfordert dieses spezifische Produkt, das für keine andere Runtime geeignet ist.
		/// </summary>
		public override bool IsExclusiveProduct => true;

		/// <summary>
		/// Überprüft, ob das Paket auf einem Gerät installiert werden kann, ungeachtet dessen, ob die Runtime für das aktuell ausgewählte Gerät zuständig ist.
		/// </summary>
		public override void SetIsInstallable(DeviceInfo deviceInfo)
		{
			// The list is reset on every call so that SetInstallablePackages only adds to a fresh
			// list for the current device.
			InstallablePackages = new List<Package>();

			IsInstallable = true;

			// Read the product ID from the fw environment
			RemoteCommand readProductIDCmd = ReadProductNameCmd;
			DeviceManager.ExecuteCommands(new List<RemoteCommand>() { readProductIDCmd });
			// A non-zero exit code or empty output means the product_name variable is missing. The
			// device is then reported as not installable before any init or package checks run.
			if (readProductIDCmd.Exitcode != 0 || string.IsNullOrEmpty(readProductIDCmd.stdOutputClean))
			{
				IsInstallable = false;
				return;
			}

			SetInitProcess(deviceInfo);
			// Both conditions must hold: the init process has to be in CompatibleInitProcesses,
			// which is systemd only, and IPKG has to be available.
			if (!DeviceUtils.HasMatchingInitProcess(deviceInfo, this.InitProcessType) || !IPKGPackageMgmt.IsAvailable())
			{
				// Unterstützt hat nur Gerät mit systemd und IPKG. 
				IsInstallable = false;
				return;
			}

			// The package type and the package manager are only set when every check passed; the
			// early returns leave them unchanged.
			PackageType = DeviceUtils.DeterminePackageType(deviceInfo, AvailablePackages);
			PackageMgmt = DeviceManager.GetPackageMgmtForPackageType(PackageType);
		}

		/// <summary>
		/// Setzt die für das Gerät installierbaren Pakete
		/// </summary>
		public override void SetInstallablePackages(DeviceInfo deviceInfo)
		{
			//Read the product ID from the fw environment
			RemoteCommand readProductIDCmd = ReadProductNameCmd;
			DeviceManager.ExecuteCommands(new List<RemoteCommand>() { readProductIDCmd });
			string productName = readProductIDCmd.stdOutputClean;

			// Keeps only packages whose immediate parent folder name equals the device's
			// product_name exactly, for example ".../Delivery/X/pkg.ipk" matches only when
			// fw_printenv reports "X". An empty or failed read matches nothing.
			List<Package> filteredPackages = AvailablePackages.Where(pckg => Path.GetDirectoryName(pckg.FilePath).Split(Path.DirectorySeparatorChar).Last().Equals(productName)).ToList();
			InstallablePackages.AddRange(filteredPackages);
		}

		/// <summary>
		/// Liest die Produktbezeichnung vom aktuellen Gerät
		/// </summary>
		private RemoteCommand ReadProductNameCmd => new RemoteCommand()
		{
			Description = "Reading product name",
			CmdType = ConnectionType.SSH,
			bSuppressStdOutput = true,
			bSuppressErrOutput = true,
			bCancelOnExitValue = true,
			SSHCommand = "fw_printenv | grep ^product_name | awk -F'=' '{print $2}'",
		};

		/// <summary>
		/// Kompatible InitProcesse
		/// </summary>
		protected override List<InitProcessType> CompatibleInitProcesses
		{
			get
			{
				return new List<InitProcessType> { InitProcessType.Systemd };
			}
		}

		/// <summary>
		/// Soll-Ist-Vergleich des Produktes mit der Device-Info
		/// </summary>
		/// <param name="deviceInfo">Geräteinformationen des in der Oberfläche ausgewählten Gerätes.</param>
		/// <returns>True: Wenn das Produkt für dieses Gerät verwendet werden kann</returns>
		public override bool IsDeviceMatch(DeviceInfo deviceInfo)
		{
			// Überprüfung, ob das Tool fw_printenv existiert
			RemoteCommand hasFwCmd = HasFwFileCmd;
			DeviceManager.ExecuteCommands(new List<RemoteCommand>() { hasFwCmd });
			// The check exits early when fw_printenv is not found, because the later product_name
			// read depends on it.
			if (hasFwCmd.Exitcode != 0)
			{
				return false;
			}

			// Überprüfung, ob es sich um ein u-OS core basiertes System handelt
			RemoteCommand checkModelCmd = OsReleaseCmd;
			DeviceManager.ExecuteCommands(new List<RemoteCommand>() { checkModelCmd });
			// The grep output is piped to wc -l, so a count of "0" means the os-release line is
			// absent. Any other count is accepted as a match.
			if (checkModelCmd.Exitcode != 0 || checkModelCmd.stdOutputClean == "0")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Befehl zum Auslesen der Systemdaten aus der Datei /usr/lib/os-release
		/// </summary>
		private RemoteCommand OsReleaseCmd => new RemoteCommand()
		{
			Description = "Reading os-release",
			CmdType = ConnectionType.SSH,
			bSuppressStdOutput = true,
			bSuppressErrOutput = true,
			bCancelOnExitValue = true,
			SSHCommand = "grep '^TELSAREL_SUPPORT_PRODUCT=\"u-OS\"' /usr/lib/os-release | wc -l",
		};

		/// <summary>
		/// Befehl zur Überprüfung, ob das Tool fw_printenv existiert
		/// </summary>
		private RemoteCommand HasFwFileCmd => new RemoteCommand()
		{
			Description = "Checking for fw_printenv",
			CmdType = ConnectionType.SSH,
			bSuppressStdOutput = true,
			bSuppressErrOutput = true,
			bCancelOnExitValue = true,
			SSHCommand = "which fw_printenv",
		};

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
			if (!PrepareInstallDefault())
			{
				return false;
			}

			// The package was copied to Package_Directory_Device beforehand, so only its file name
			// is appended there. The installation waits up to 30000 for completion.
			bool bResult = PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000);

			return bResult;
		}

		/// <summary>
		/// Aktueller Handler für Ereignis OpenWbm
		/// </summary>
		/// <param name="sender">Absender des Ereignisses</param>
		/// <param name="e">Parameter des Ereignisses</param>
		public void OpenWbm(object sender, System.EventArgs e)
		{
			try
			{
				string path = "https://" + DeviceManager.Host;
				// The URL is passed to explorer, which opens it with the default handler; any
				// failure is shown as an error message instead of being thrown.
				Process.Start(new ProcessStartInfo("explorer", path));
			}
			catch (Exception exc)
			{
				UpdateMessage.ShowMessage(String.Format(Resources.Error_OpenWbm, exc.Message), ElreVia.Core.Messages.Severity.Error);
			}
		}

		/// <summary>
		/// Gerätespezifischer Reboot-Befehl
		/// </summary>
		public RemoteCommand GetRebootCommand()
		{
			// Timeout 0 is set here; the reboot command is expected to return exit code 0.
			RemoteCommand rebootCmd = new RemoteCommand()
			{
				CmdType = ConnectionType.SSH,
				SSHCommand = string.Format("{0} /sbin/reboot", DeviceManager.Login_Sudo),
				ExpectedExitValue = 0,
				Timeout = 0,
				Description = Resources.RemoteCommand_TargetReboot
			};

			return rebootCmd;
		}
	}
}
