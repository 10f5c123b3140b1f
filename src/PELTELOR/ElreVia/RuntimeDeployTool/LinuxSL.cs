using System;
using System.Collections.Generic;
using System.IO;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using Architecture = PELTELOR.ElreVia.RuntimeDeployTool.Device.Architecture;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	/// <summary>
	/// ELREVIA Runtime für Linux 
	/// </summary>
	public class LinuxSL : ProductBase, IRemoveBootApp
	{
		/// <summary>
		/// Konstruktur
		/// </summary>
		public LinuxSL(string APRoot) : base(APRoot)
		{
		}

		/// <summary>
		/// Pfad zu Installation-APs 
		/// </summary>
		public override string DeliveryPath
		{
			get { return Path.Combine(basepath, "Delivery", "linux"); }
		}

		/// <summary>
		/// SysV Identifier: Aktive Runtime
		/// </summary>
		public override string SysVActiveIdentifier => "elreviacontrol running";
		/// <summary>
		/// SysV Identifier: inaktive Runtime
		/// </summary>
		public override string SysVInactiveIdentifier => "elreviacontrol not running";

		/// <summary>
		/// Architektur für die Installation von Codemeter auf dem Gerät
		/// </summary>
		protected virtual Architecture CodemeterArch => Architecture.AMD64;

		/// <summary>
		/// Kompatible InitProcesse
		/// </summary>
		protected override List<InitProcessType> CompatibleInitProcesses => new List<InitProcessType> { InitProcessType.Systemd, InitProcessType.SysV };

		/// <summary>
		/// Name der Runtime
		/// </summary>
		public override string ProductName => "ELREVIA Control for Linux SL";

		/// <summary>
		/// Überprüft, ob es sich um das aktuell verwendete Gerät handelt
		/// </summary>
		/// <param name="deviceInfo">Geräteinformationen des in der Oberfläche ausgewählten Gerätes.</param>
		/// <returns>True: Wenn das Produkt für dieses Gerät verwendet werden kann</returns>
		public override bool IsDeviceMatch(DeviceInfo deviceInfo)
		{
			// Only AMD64 devices match this product.
			return deviceInfo.DeviceArch == Architecture.AMD64;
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

		/// <summary>
		/// Installiert das Produktpaket auf dem Zielsystem
		/// </summary>
		/// <param name="version">Ausgewählter Versions-String</param>
		/// <param name="arch">Ausgewählter Architektur-String</param>
		/// <returns>True: Alles ok; False: Fehler</returns>
		public override bool Install(string version, string arch)
		{
			if (!SetPackageFilepathDefault(version))
				return false;

			// CodeMeter must be present before the runtime package is prepared and installed.
			// Subclasses can change the architecture through CodemeterArch.
			bool ok = CodemeterHelper.CheckInstallCodemeter(CodemeterArch);
			if (!ok)
			{
				UpdateMessage.ShowMessage(String.Format(Resources.Error_InstallPrereqsFailed), ElreVia.Core.Messages.Severity.Error);
				return false;
			}

			if (!PrepareInstallDefault())
				return false;

			bool success = PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000);

			// nach erfolgreicher Installation die Gateway-Prüfung anstoßen
			if (success)
			{		
				MessageService.EmitCheckGateway();
			}		

			return success;
		}

		/// <summary>
		/// Deinstalliert das Runtime-Paket auf dem Zielsystem
		/// </summary>
		public override bool Remove()
		{
			if (!base.Remove())
			{
				return false;
			}
			
			// Codemeter von Gerät entfernen
			return CodemeterHelper.CheckRemoveWibu();
		}
	}
}
