/*
 * Deploys the runtime to a CX9020 device by wrapping an inner ARM Linux target and a dpkg package
 * manager. Before each operation, this target's login settings are copied onto the inner target,
 * and runtime start, stop, boot-app removal and part of package removal are then handed to it.
 * Prerequisite installation looks for a local "elreviacontrol" package file matching the version
 * in this target's own package file name. It compares that version with the one installed on the
 * device and installs through the inner target only when they differ or nothing is installed. The
 * system information dialog is built once around the inner target.
 */
using System;
using System.IO;

using System.Windows;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid( "{BD45F5BE-DAD6-4101-8A54-2716624BDC70}" )]
    public class TargetLinuxARMCX9020 : TargetBase
    {
        public TargetLinuxARMCX9020()
        {
            // The inner target is kept for the object's lifetime and only gets current logins
            // through SetCredentialsForARMSL, so every member that uses it calls that first.
            targetLinuxARM = new TargetLinuxARM();
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName { get { return "CX9020"; } }

        public override string ProductName { get { return "ELREVIA Control for Beckhoff CX9020 SL"; } }

        public override string Package_Name { get { return "elreviacontrol-device"; } }

		public override SystemInformationDialog Target_SystemInformationDialog
		{
			get
			{
				// The extra package name is added only when the dialog is first built, so repeated
				// access doesn't add duplicate entries.
				if (_Target_SystemInformationDialog == null)
				{
					// hack: also provide the base test packages for the SL package, that consists out of elreviacontrol-device and elreviacontrol
					// these aren't directly displayed in the Runtime Toolkit, but need to determined to check dependencies
					targetLinuxARM.ExtensionPackageNames.Add("elreviacontrol-device");

                    _Target_SystemInformationDialog = new SystemInformationDialog(targetLinuxARM);
				}

                // Credentials are copied on every access, not only on creation, so the cached
                // dialog's target follows later login changes.
                SetCredentialsForARMSL();

				return _Target_SystemInformationDialog;
			}
        }

		public override string OptionHelperSubkey { get { return "{352D8FFC-9203-400A-9202-C770920827B9}"; } }

        public override string Login_NameDefault {
			get
			{
				return "root";
			}
		}

		public override string[] MacFilters {
			get {
				return new string[] { "00:01:05" };
			}
		}


        public override string GetOnlineHelpUrl() { return "elrevia_control_for_beckhoff_cx9020_sl.chm::/_lnxarm_cmd_update_runtime.htm"; }

        public override IPackageMgmt PackageMgmt { get { return dpkgMgmt; } }

        public override bool InstallPrerequisites()
		{
            SetCredentialsForARMSL();

            const bool ARMSLdone = true;
            bool bARMSLInstall = false;

            ParsedPackageName ARMSL;
            Package.ParsePackageFileName(Package_Filename , out ARMSL );

            ParsedPackageName ARM;
            string sPackage_Filename_ARMSLinux_ARM = GetARMSLPackageLocallyByVersion( ARMSL.VersionStr );
            Package.ParsePackageFileName( sPackage_Filename_ARMSLinux_ARM , out ARM );

            // An empty name means no matching file was found in the inner target's package
            // directory, so the run stops with an error before any remote check.
            if (sPackage_Filename_ARMSLinux_ARM == "")
            {
                UpdateMessage.ShowMessage(ElreVia.RuntimeDeployTool.Resources.LinuxSL_CX9020_ARMSLSetupInconsistent , Severity.Error);
                return false;
            }

            // check running version on target.  if same version, don't install, otherwise install
            Package package = this.GetARMSLPackageRemote();
            if( package != null )
            {
                // The installed version is cut at its first '-', so "1.2.3-4" becomes "1.2.3" and
                // equals a local "1.2.3"; with System.Version, "1.2" and "1.2.0" still count as
                // different and trigger an install.
                if( new Version(package.Version.Split('-')[0]) == new Version(ARMSL.VersionStr) )
                    bARMSLInstall = false;
                else
                    bARMSLInstall = true;
            }
            else
                bARMSLInstall = true;

            if (bARMSLInstall)
            {
                // The file name must be set first because the inner target's prerequisite and
                // install steps work on its own Package_Filename.
                targetLinuxARM.Package_Filename = sPackage_Filename_ARMSLinux_ARM;
                targetLinuxARM.InstallPrerequisites();
                targetLinuxARM.DoPackageInstall();
            }

            // Once a local file was found, the result is true whether or not an install ran.
            return ARMSLdone;

		}

		public override void DoPackageRemove()
		{
            SetCredentialsForARMSL();

            // This target's uninstall commands run before the inner target removes its own
            // package.
            ExecuteCommands( PackageUninstallCommands );

            targetLinuxARM.DoPackageRemove();
        }

		public override void DoRuntimeStart()
		{
            SetCredentialsForARMSL();

            targetLinuxARM.DoRuntimeStart();
        }
		public override void DoRuntimeStop()
		{
            SetCredentialsForARMSL();

            targetLinuxARM.DoRuntimeStop();
        }
		public override void DoRuntimeRemoveBootapp()
		{
            SetCredentialsForARMSL();

            targetLinuxARM.DoRuntimeRemoveBootapp();
        }

		#region === local helpers ====================================================

        Package GetARMSLPackageRemote()
        {
            // The list is refreshed first so the status reflects the device now; a package that is
            // found but not installed is treated as absent.
            PackageMgmt.RefreshPackageList();
            Package vPackage = PackageMgmt.FindPackageByName( "elreviacontrol" );
            if( vPackage != null && vPackage.Status == InstallationStatus.Installed )
                return vPackage;

            return null;
        }

        string GetARMSLPackageLocallyByVersion(string strVersion)
        {
            string rVersion = "";

            // For version 1.2.3 the pattern is "elreviacontrol_*1.2.3*" followed by
            // Package_FilenameExtension.
            string strLookFor = "elreviacontrol_*" + strVersion + "*" + Package_FilenameExtension;
            // Every subfolder is searched and each match overwrites the previous one, so with
            // several matches the last one enumerated wins; with none, or without the folder, the
            // result stays empty.
            if (System.IO.Directory.Exists( targetLinuxARM.Package_Directory ))
            foreach (string vfile in System.IO.Directory.EnumerateFiles( targetLinuxARM.Package_Directory , strLookFor , System.IO.SearchOption.AllDirectories ))
            {
                rVersion = vfile;
            }

            return rVersion;
        }

        /// <summary>
        /// Copies all seven login settings, so password and key-based logins both reach the inner
        /// target unchanged.
        /// </summary>
        void SetCredentialsForARMSL()
        {
            // define defaults for credentials
            targetLinuxARM.Login_Name = this.Login_Name;
            targetLinuxARM.Login_IP = this.Login_IP;
            targetLinuxARM.Login_Password = this.Login_Password;
            targetLinuxARM.Login_Passphrase = this.Login_Passphrase;
            targetLinuxARM.Login_KeyBased = this.Login_KeyBased;
            targetLinuxARM.Login_KeyFileIndex = this.Login_KeyFileIndex;
            targetLinuxARM.Login_KeyFiles = this.Login_KeyFiles;

        }

        DPKGPackageMgmt dpkgMgmt = null;
        TargetLinuxARM targetLinuxARM = null;

        SystemInformationDialog _Target_SystemInformationDialog = null;

        #endregion === local helpers ====================================================

    }
}
