using System;
using System.Collections.Generic;
using System.Drawing.Design;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Init system variants a target may run.
    /// </summary>
    public enum InitProcess
    {
        SysV,
        Systemd
    }

    /// <summary>
    /// ConfigureRuntime relies on ExecuteCommands running the list in its given order (stop, edit,
    /// start) and filling each command's sbStdOutput.
    /// </summary>
    public interface ISSHRemoteTarget
    {
        void ExecuteCommands(List<RemoteCommand> liCommands);
        bool IsConnected(ConnectionType type);
    }

    public interface ITarget : ISSHRemoteTarget
    {
        PackageType PackageType { get; set; }
        bool EnablePackageMgmt { get; }
        IPackageMgmt PackageMgmt { get; }               // get only
        string TargetName { get; }                      // get only
        string ProductName { get; }                     // get only
        string[] MacFilters { get; }                    // get only
        string Login_Name { get; set; }                 // get and set
        string Login_NameDefault { get; }                 // get only
        string Login_Password { get; set; }             // get and set
        string Login_Passphrase { get; set; }           // get and set
        /// <summary>
        /// Placed before privileged shell commands, e.g. "{0} cat" and "{0} sed".
        /// </summary>
        string Login_Sudo { get; }                      // get only
        string Login_IP { get; set; }                   // get and set
        bool Login_KeyBased { get; set; }               // get and set
        List<string> Login_KeyFiles { get; set; }                 // get and set
        int Login_KeyFileIndex { get; set; }                 // get and set
        string Package_Filename { get; set; }           // get and set
        string Package_FilenameExtension { get; }       // get only
        string Package_Directory { get; set; }          // get and set
        string Package_Directory_Default { get; }       // get only
        string Package_Directory_Target { get; }        // get only
        string Package_Name { get; }                    // get only
        /// <summary>
        /// Directories are joined directly to file names, so they must end with a separator, e.g.
        /// Cfg_Directory_Target + Cfg_Filename + "_User.cfg".
        /// </summary>
        string Cfg_Directory_Target { get; }            // get only
        /// <summary>
        /// ConfigureRuntime reads this directory second, so its Architecture value wins, but it
        /// writes only Cfg_Directory_Target.
        /// </summary>
        string Cfg_Directory_Target_Legacy { get; }     // get only
        string Cfg_Filename { get; }                    // get only
        string OptionHelperSubkey { get; }              // get only

        // dialogs
        ScanDialog Target_ScanDialog { get; }                   // get only
        SystemInformationDialog Target_SystemInformationDialog { get; } // get only

        //Interface methods and properties
        System.Guid TypeGuid { get; }                   // get only
        List<string> GetSettingsFile(string filepath);
        void WriteSettingsFile(List<string> lines, string filepath);

        // command lists
        List<RemoteCommand> TargetRebootCommands { get; }       // get only
        /// <summary>
        /// DoForceArchitecture wraps its cfg edit in RuntimeStopCommands and RuntimeStartCommands.
        /// </summary>
        List<RemoteCommand> RuntimeStartCommands { get; }       // get only
        List<RemoteCommand> RuntimeStopCommands { get; }        // get only

        // command lists
        List<RemoteCommand> RuntimeRemoveBootAppCommands { get; }  

        //for SaveRestoreDialog
        string RuntimeRemoveBootAppCommand_GlobalCfg { get; }       
        string RuntimeRemoveBootAppCommand_UserCfg { get; }       

        #region Package specific commands

        // command lists
        List<RemoteCommand> PackageInstallCommands { get; }     // get only

        //for SaveRestoreDialog
        List<RemoteCommand> PackageInstallCommand_RemoveOldPackage { get; }
        List<RemoteCommand> PackageInstallCommand_SaveOldConfig { get; }
        List<RemoteCommand> PackageInstallCommand_TransferPackage { get; }
        List<RemoteCommand> PackageInstallCommand_InstallPackage { get; }

        List<RemoteCommand> PackageUninstallCommands { get; }   // get only

        // command lists
        RemoteCommand SystemInformationCommand_CpuInfo { get; }  // get only
        /// <summary>
        /// ConfigureRuntime changes this command's suppress flags and parses output lines starting
        /// with "ii" that contain "elreviacontrol".
        /// </summary>
        RemoteCommand SystemInformationCommand_PackageInfo { get; }    // get only
        RemoteCommand SystemInformationCommand_NetworkInfo { get; }    // get only
        RemoteCommand SystemInformationCommand_RuntimeInfo { get; }    // get only

        //methods
        bool DoPackageInstall();
        void AfterPackageInstall();
        bool InstallPrerequisites();

        void ConfigureRuntime();


        void CheckInstallEdgeGateway();

        void DoPackageRemove();
        void DoTargetReboot();
        void DoRuntimeStart();
        void DoRuntimeStop();
        void DoRuntimeRemoveBootapp();

        //Online Help
        string GetOnlineHelpKeyword();
        string GetOnlineHelpUrl();
        #endregion
    }
}
