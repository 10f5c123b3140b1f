/*
 * Deploys and manages a runtime package on a Linux device over SSH and SFTP, with login data and
 * folders kept in per-user option storage. Each operation (install, remove, start, stop, reboot,
 * boot-app removal) is an ordered list of RemoteCommand objects built by virtual properties that
 * subclasses can override, and each list is handed to ExecuteCommands. ExecuteCommands connects on
 * demand, runs every command through ExecuteRemoteCommand or one of the SFTP transfer helpers, and
 * logs output and exit-value mismatches. It stops after the first command that cancels and then
 * closes both clients. One progress session per list is shared with Connect, and the fields cmd
 * and asyncRes carry the running command between ExecuteRemoteCommand and the timer handler that
 * cancels it.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Object;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Preferences;
using PELTELOR.ElreVia.Core.References;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Newtonsoft.Json;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Base for each deployable target type. Subclasses supply the display name, product folder,
    /// package management, option subkey and view type, and can override any command list to change
    /// what runs on the device. Remote calls run on the calling thread and pump the Windows Forms
    /// message loop while they wait.
    /// </summary>
    public abstract class TargetBase : AbstractTargetViewFactory, ITarget, ISSHRemoteTarget, PELTELOR.ElreVia.Core.Commands.IStandardCommand, PELTELOR.ElreVia.Core.Commands.ICommand
    {

        #region Options Helper

        /// <summary>
        /// Option names. All of them except OPT_KEYAUTH_KEYFILES are read and written under the
        /// subclass's own OptionKey, so each target type keeps its own user, address, key choice
        /// and package folder.
        /// </summary>
        public static readonly string OPT_USEKEYAUTH = "keybasedauth";
        private readonly string OPT_USERNAME = "username";
        private readonly string OPT_IPADDRESS = "ipaddress";
        private readonly string OPT_PACKAGEDIR = "packagedir_aproot";
        /// <summary>
        /// Earlier option name for the package folder, still read by Package_Directory as a
        /// fallback.
        /// </summary>
        private readonly string OPT_PACKAGEDIR_OLD = "packagedir";
        private readonly string OPT_KEYAUTH_KEYINDEX = "keyauthfileindex";

        /// <summary>
        /// The key-file list is stored under StaticOptionKey, so every target type sees the same
        /// list while each keeps its own index into it.
        /// </summary>
        public static readonly string OPT_KEYAUTH_KEYFILES = "keyauthfiles";

        #endregion

        #region Variables

        /// <summary>
        /// Created anew by each call to Connect and cleared by Disconnect; ExecuteRemoteCommand and
        /// the transfer helpers return -1 unless the matching client is connected.
        /// </summary>
        private SshClient sshClient; // Client-Object for SSH-Connection
        private SftpClient sftpClient; // Client-Object for SCP-Connection (SFTP does it)
        /// <summary>
        /// asyncRes and cmd hold the command that is currently running, so that tim_Elapsed, which
        /// fires on a timer thread, can check it and cancel it.
        /// </summary>
        private IAsyncResult asyncRes; // For executing timeout-able commands
        private SshCommand cmd; // For executing timeout-able commands
        /// <summary>
        /// Non-null only between BeginCommand and EndCommand; Connect and ExecuteCommands send
        /// progress text through it while it is set.
        /// </summary>
        private IProgressCallback callback = null; // To display Message
        /// <summary>
        /// Set by tim_Elapsed to end the polling loop in ExecuteRemoteCommand early; reset at the
        /// start of each command.
        /// </summary>
        private bool bCancelRemoteCommand; // Set when a timeout-able command was canceled

        protected TargetBase()
        {

        }
        #endregion

        #region implements ITarget

        // Static Attributes
        public abstract string TargetName { get; } // Shown in Dialogs and as GUI-Name
        /// <summary>
        /// Also names the folder under the component root that Package_Directory_Default returns.
        /// </summary>
        public abstract string ProductName { get; } // For reading Registry Key and other Directories
        public abstract IPackageMgmt PackageMgmt { get; }
        public virtual string[] MacFilters => new string[] { };


        // GUI-Elements
        private ScanDialog _Target_ScanDialog = null;
        /// <summary>
        /// Built on first access and then reused for the life of this target object.
        /// </summary>
        public ScanDialog Target_ScanDialog
        {
            get
            {
                if (_Target_ScanDialog == null)
                {
                    _Target_ScanDialog = new ScanDialog(TargetName);
                }
                return _Target_ScanDialog;
            }
        }
        private SystemInformationDialog _Target_SystemInformationDialog = null;
        /// <summary>
        /// Same lazy creation as the scan dialog, with this target passed in so the dialog can
        /// reach its commands.
        /// </summary>
        public virtual SystemInformationDialog Target_SystemInformationDialog
        {
            get
            {
                if (_Target_SystemInformationDialog == null)
                {
                    _Target_SystemInformationDialog = new SystemInformationDialog(this);
                }
                return _Target_SystemInformationDialog;
            }
        }


        // Login-Informations
        private string strPassword = "";
        /// <summary>
        /// Kept only in memory on this object, unlike the user name and address, which go to option
        /// storage.
        /// </summary>
        public virtual string Login_Password
        {
            get
            {
                return strPassword;
            }
            set
            {
                strPassword = value;
            }
        }
        private string strPassphrase = "";
        public virtual string Login_Passphrase
        {
            get
            {
                return strPassphrase;
            }
            set
            {
                strPassphrase = value;
            }
        }
        /// <summary>
        /// Reads false when the option is missing or holds a value that is not a bool.
        /// </summary>
        public virtual bool Login_KeyBased
        {
            get
            {
                return OptionKey.HasValue(OPT_USEKEYAUTH, typeof(bool)) && (bool)OptionKey[OPT_USEKEYAUTH];
            }
            set
            {
                OptionKey[OPT_USEKEYAUTH] = value;
            }
        }
        /// <summary>
        /// Instance view of the static Login_KeyFileNames, so an assignment here changes the list
        /// for every target type.
        /// </summary>
        public List<string> Login_KeyFiles
        {
            get
            {
                return Login_KeyFileNames;
            }
            set
            {
                Login_KeyFileNames = value;
            }
        }
        /// <summary>
        /// The getter stores an empty list first when none is saved, so it never returns null; the
        /// setter turns null into an empty list for the same reason.
        /// </summary>
        public static List<string> Login_KeyFileNames
        {
            get
            {
                if (!StaticOptionKey.HasValue(OPT_KEYAUTH_KEYFILES, typeof(List<string>)))
                {
                    StaticOptionKey[OPT_KEYAUTH_KEYFILES] = new List<string>();
                }
                return (List<string>)StaticOptionKey[OPT_KEYAUTH_KEYFILES];
            }
            set
            {
                if (value == null)
                {
                    value = new List<string>();
                }
                StaticOptionKey[OPT_KEYAUTH_KEYFILES] = value;
            }
        }
        /// <summary>
        /// Index into Login_KeyFiles, zero when unset; Connect refuses an index equal to or past
        /// the list length.
        /// </summary>
        public int Login_KeyFileIndex
        {
            get
            {
                return OptionKey.HasValue(OPT_KEYAUTH_KEYINDEX, typeof(int)) ? (int)OptionKey[OPT_KEYAUTH_KEYINDEX] : 0;
            }
            set
            {
                OptionKey[OPT_KEYAUTH_KEYINDEX] = value;
            }
        }
        /// <summary>
        /// Prefix placed before privileged commands. For non-root users the password is piped once
        /// into a sudo date run whose output is discarded, and again into the sudo that precedes
        /// the real command; -p '' silences the prompt and -S reads the password from stdin. Any
        /// user name that starts with root, such as rootadmin, gets an empty prefix.
        /// </summary>
        public virtual string Login_Sudo
        {
            // if no root-user-login prefix with sudo
            get
            {
                // $'...' is bash ANSI-C quoting, so the password goes through EscapeAnsiCQuoted
                // first to keep its quotes and backslashes from ending or changing the quoted
                // string.
                string strSudo = string.Format(" echo $'{0}' | sudo -p '' -S date >/dev/null 2>&1; echo $'{0}' | sudo -p '' -S", EscapeAnsiCQuoted(Login_Password));
                if (Login_Name.StartsWith("root"))
                {
                    strSudo = "";
                }
                return strSudo;
            }
        }
        /// <summary>
        /// Backslashes are doubled before each quote gets its backslash; in the reverse order the
        /// backslash just added would be doubled too. Example: a\b'c becomes a\\b\'c. Null or empty
        /// input gives an empty string.
        /// </summary>
        private static string EscapeAnsiCQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        /// <summary>
        /// Falls back to Login_NameDefault, root here, when no user name is stored.
        /// </summary>
        public virtual string Login_Name
        {
            get
            {
                return OptionKey.HasValue(OPT_USERNAME, typeof(string)) ? (string)OptionKey[OPT_USERNAME] : Login_NameDefault;
            }
            set
            {
                OptionKey[OPT_USERNAME] = value;
            }
        }
        public virtual string Login_NameDefault
        {
            get
            {
                return "root";
            }
        }
        public virtual string Login_IP
        {
            get
            {
                return OptionKey.HasValue(OPT_IPADDRESS, typeof(string)) ? (string)OptionKey[OPT_IPADDRESS] : "192.168.xxx.yyy";
            }
            set
            {
                OptionKey[OPT_IPADDRESS] = value;
            }
        }
        /// <summary>
        /// Evaluated on every access: it opens or creates the subclass's subkey under the per-user
        /// root each time.
        /// </summary>
        private IOptionKey OptionKey => APEnvironment.OptionStorage.GetRootKey(OptionRoot.HKCU).CreateSubKey(OptionHelperSubkey);
        public abstract string OptionHelperSubkey { get; }
        /// <summary>
        /// Fixed subkey shared by all target types, used for static settings such as the key-file
        /// list.
        /// </summary>
        public static IOptionKey StaticOptionKey => APEnvironment.OptionStorage.GetRootKey(OptionRoot.HKCU).CreateSubKey(StaticOptionHelperSubkey);
        public static string StaticOptionHelperSubkey { get { return "{0A2210B2-A838-4FD6-81DB-1D65A1AFEEBD}"; } }

        #region Package Information
        private string _Package_Filename = "";
        public string Package_Filename
        {
            get
            {
                return _Package_Filename;
            }
            set
            {
                _Package_Filename = value;
            }
        }
        public virtual string Package_Name
        {
            get
            {
                return "elreviacontrol";
            }
        }
        /// <summary>
        /// Extension for the package manager in use; any other PackageType value falls back to
        /// .deb.
        /// </summary>
        public virtual string Package_FilenameExtension
        {
            get
            {
                switch (PackageType)
                {
                    case PackageType.DPKG:
                        return ".deb";
                    case PackageType.IPKG:
                        return ".ipk";
                    case PackageType.SNAP:
                        return ".snap";
                }
                return ".deb";
            }
        }
        /// <summary>
        /// Chooses in order: the stored folder if it exists on disk, otherwise the default; if that
        /// choice still does not exist, the folder under the older option name if it exists.
        /// Example: the stored folder was deleted, the default is missing and the old folder
        /// exists, so the old one is returned. When none of them exist, the missing default is
        /// returned.
        /// </summary>
        public string Package_Directory
        {
            get
            {
                string strPkgDir = Package_Directory_Default;
                if (OptionKey.HasValue(OPT_PACKAGEDIR, typeof(string)) && Directory.Exists((string)OptionKey[OPT_PACKAGEDIR]))
                {
                    strPkgDir = (string)OptionKey[OPT_PACKAGEDIR];
                }
                if (!Directory.Exists(strPkgDir) && OptionKey.HasValue(OPT_PACKAGEDIR_OLD, typeof(string)) && Directory.Exists((string)OptionKey[OPT_PACKAGEDIR_OLD]))
                {
                    // Old approot-dir might be in options
                    strPkgDir = (string)OptionKey[OPT_PACKAGEDIR_OLD];
                }
                return strPkgDir;
            }
            set
            {
                OptionKey[OPT_PACKAGEDIR] = value;
            }
        }
        /// <summary>
        /// Product folder under the component manager's root; the edge-package helpers add Delivery
        /// to the edge target's value of this.
        /// </summary>
        public virtual string Package_Directory_Default
        {
            get
            {
                string strComponentDir = ComponentManager.Singleton.RootFolder;
                return Path.Combine(strComponentDir, ProductName);
            }
        }
        /// <summary>
        /// Upload folder on the device. The trailing slash matters because file names are appended
        /// to it directly.
        /// </summary>
        public virtual string Package_Directory_Target
        {
            get
            {
                return "/tmp/";
            }
        }
        /// <summary>
        /// Config folder named after the package, with a trailing slash so that Cfg_Filename can be
        /// appended; the legacy folder below is plain /etc/.
        /// </summary>
        public virtual string Cfg_Directory_Target
        {
            get
            {
                return "/etc/" + Package_Name + "/";
            }
        }
        public virtual string Cfg_Directory_Target_Legacy
        {
            get
            {
                return "/etc/";
            }
        }
        public virtual string Cfg_Filename
        {
            get
            {
                return "ELREVIAControl";
            }
        }
        /// <summary>
        /// DPKG until it is set; CheckInstallEdgeGateway copies it to the edge target it creates.
        /// </summary>
        private PackageType _PackageType = PackageType.DPKG;
        public virtual PackageType PackageType
        {
            get
            {
                return _PackageType;
            }
            set
            {
                _PackageType = value;
            }
        }
        public virtual InitProcess InitProcess
        {
            get
            {
                return InitProcess.SysV;
            }
        }
        /// <summary>
        /// Name used by the start, stop and log commands. With systemd and snap the unit is
        /// snap.&lt;name&gt;.&lt;name&gt;, with systemd alone it is the package name, and otherwise
        /// it is the path of the SysV init script. Example: SysV with package name pkg gives
        /// /etc/init.d/pkg.
        /// </summary>
        public virtual string StartStopUnit
        {
            get
            {
                if (InitProcess == InitProcess.Systemd && PackageType == PackageType.SNAP)
                {
                    return string.Format("snap.{0}.{0}", Package_Name);
                }
                if (InitProcess == InitProcess.Systemd)
                {
                    return Package_Name;
                }
                return string.Format("/etc/init.d/{0}", Package_Name);
            }
        }

        #endregion

        #endregion

        #region ICommand
        Guid PELTELOR.ElreVia.Core.Commands.ICommand.Category
        {
            get
            {
                return UpdateCommandCategory.GUID_COMMAND_CATEGORY;
            }
        }
        string PELTELOR.ElreVia.Core.Commands.ICommand.Name
        {
            get
            {
                return string.Format(Resources.Command_Name, TargetName);
            }
        }
        string PELTELOR.ElreVia.Core.Commands.ICommand.Description
        {
            get
            {
                return string.Format(Resources.Command_Name, TargetName);
            }
        }
        string PELTELOR.ElreVia.Core.Commands.ICommand.ToolTipText
        {
            get
            {
                return TargetName;
            }
        }
        System.Drawing.Icon PELTELOR.ElreVia.Core.Commands.ICommand.SmallIcon
        {
            get
            {
                return null;
            }
        }
        System.Drawing.Icon PELTELOR.ElreVia.Core.Commands.ICommand.LargeIcon
        {
            get
            {
                return null;
            }
        }
        bool PELTELOR.ElreVia.Core.Commands.ICommand.Enabled
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Batch keywords; ExecuteBatch goes on only when its first two arguments equal these.
        /// Example: a TargetName of Foo gives update and update_foo.
        /// </summary>
        string[] PELTELOR.ElreVia.Core.Commands.ICommand.BatchCommand
        {
            get
            {
                return new string[] { "update", "update_" + TargetName.ToLower() };
            }
        }
        /// <summary>
        /// Read from the TypeGuidAttribute on the concrete class; a subclass without that attribute
        /// makes the [0] index throw. ExecuteBatch also uses it as the view type to open.
        /// </summary>
        public Guid TypeGuid
        {
            get
            {
                return (GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false)[0] as TypeGuidAttribute).Guid;
            }
        }
        /// <summary>
        /// Produces no arguments, so the array is empty.
        /// </summary>
        string[] PELTELOR.ElreVia.Core.Commands.IStandardCommand.CreateBatchArguments()
        {
            System.Collections.ArrayList argsList = new System.Collections.ArrayList();


            return (string[])argsList.ToArray(typeof(string));
        }
        void PELTELOR.ElreVia.Core.Commands.ICommand.AddedToUI()
        {

        }
        void PELTELOR.ElreVia.Core.Commands.ICommand.RemovedFromUI()
        {
        }
        /// <summary>
        /// Shown in menus and toolbars but hidden in context menus.
        /// </summary>
        bool PELTELOR.ElreVia.Core.Commands.ICommand.IsVisible(bool bContextMenu)
        {
            return !bContextMenu;
        }
        /// <summary>
        /// Opens and activates this target's view. With six or more arguments it then reads, in
        /// order, two keywords, user, address, password and action. The action install needs a
        /// seventh argument naming the package; remove and remove_bootapp need nothing more. Any
        /// other action, a keyword mismatch, fewer than six arguments or a null view stop here.
        /// Example: update update_foo admin host pw install pkg.deb installs pkg.deb.
        /// </summary>
        void PELTELOR.ElreVia.Core.Commands.ICommand.ExecuteBatch(string[] arguments)
        {
            IView view = APEnvironment.Engine.Frame.OpenView(TypeGuid, TargetName);
            if (view != null)
            {
                APEnvironment.Engine.Frame.ActiveView = view;
                if (arguments.Length >= 6)
                {
                    if (!(arguments[0] == "update" && arguments[1] == "update_" + TargetName.ToLower()))
                    {
                        return;
                    }
                    // User name and address go to option storage and persist; the password stays
                    // on this object only.
                    this.Login_Name = arguments[2];
                    this.Login_IP = arguments[3];
                    this.Login_Password = arguments[4];
                    string commandLine_Command = arguments[5];
                    if (!(commandLine_Command == "install"))
                    {
                        if (!(commandLine_Command == "remove"))
                        {
                            if (!(commandLine_Command == "remove_bootapp"))
                            {
                                return;
                            }
                            DoRuntimeRemoveBootapp();
                        }
                        else
                        {
                            DoPackageRemove();
                        }
                    }
                    else
                    {
                        if (arguments.Length < 7)
                        {
                            return;
                        }
                        this.Package_Filename = arguments[6];
                        DoPackageInstall();
                        return;
                    }
                }
            }
        }

        #endregion

        #region Commands (do in Background)
        /// <summary>
        /// Checks the local package, runs InstallPrerequisites, then the remote install list,
        /// ConfigureRuntime and the edge check, in that order. Returns false only from the three
        /// checks made before ExecuteCommands; remote failures are reported through messages and
        /// the method still returns true.
        /// </summary>
        public bool DoPackageInstall()
        {
            if (string.IsNullOrWhiteSpace(Package_Filename))
            {
                UpdateMessage.ShowMessage(Resources.Error_NoPkgSelectedToInstall, Severity.Error);
                return false;
            }
            if (!File.Exists(Package_Filename))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_PkgSelectedNotFound, Package_Filename), Severity.Error);
                return false;
            }
            if (!InstallPrerequisites())
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_InstallPrereqsFailed), Severity.Warning);
                return false;
            }

            // ExecuteCommands has finished and disconnected before ConfigureRuntime runs, so any
            // command list run later connects again.
            ExecuteCommands(PackageInstallCommands);
            ConfigureRuntime();
            CheckInstallEdgeGateway();

            return true;
        }
        /// <summary>
        /// Default does nothing and succeeds; a subclass that returns false makes DoPackageInstall
        /// stop with a warning.
        /// </summary>
        public virtual bool InstallPrerequisites()
        {
            return true;
        }
        public virtual void ConfigureRuntime()
        {
        }
        /// <summary>
        /// Offers the edge package for the same device when the delivery folder holds one for this
        /// architecture and the device has none installed or an older one. If the user answers Yes,
        /// the login data is copied into a new TargetEdge and its full DoPackageInstall runs.
        /// Because that object is a TargetEdge, it skips this check itself.
        /// </summary>
        public virtual void CheckInstallEdgeGateway()
        {
            // do not install the edge package on the edge target itself
            if (!(this is TargetEdge))
            {
                // install elreviaedge package on this Target too
                Package edgePkg = GetEdgePackageRemote();
                Version localVersion = GetEdgePackageVersionGreatestLocally();
                if (localVersion == null)
                {
                    // edge is not contained in the delivery
                    return;
                }
                else if (edgePkg == null || !(new Version(edgePkg.Version.Split('-')[0]) >= localVersion))
                {
                    if (MessageBox.Show(Resources.Runtime_Dialog_EdgeInstall_Text, Resources.Runtime_Dialog_EdgeInstall_Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // install with same logindata on other target
                        string filename = GetEdgePackageLocallyByVersion(localVersion);
                        if (filename != "" && File.Exists(filename))
                        {
                            TargetEdge otherTarget = new TargetEdge();
                            otherTarget.Package_Filename = filename;
                            otherTarget.PackageType = PackageType;
                            otherTarget.Login_Name = this.Login_Name;
                            otherTarget.Login_IP = this.Login_IP;
                            otherTarget.Login_Password = this.Login_Password;
                            otherTarget.Login_Passphrase = this.Login_Passphrase;
                            otherTarget.Login_KeyBased = this.Login_KeyBased;
                            otherTarget.Login_KeyFileIndex = this.Login_KeyFileIndex;
                            // Both targets read the same static key-file list, so this assignment
                            // stores that same list back.
                            otherTarget.Login_KeyFiles = this.Login_KeyFiles;

                            otherTarget.DoPackageInstall();
                        }
                        else
                        {
                            UpdateMessage.ShowMessage(Resources.Edge_Error_SetupInconsistent, Severity.Information);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes the device's package list first so the lookup reflects its current state.
        /// Returns the package only when its status is Installed, otherwise null.
        /// </summary>
        private Package GetEdgePackageRemote()
        {
            PackageMgmt.RefreshPackageList(); // read installed packages
            Package foundPackage = PackageMgmt.FindPackageByName("elreviaedge");
            if (foundPackage != null && foundPackage.Status == InstallationStatus.Installed)
            {
                return foundPackage;
            }
            return null;
        }
        /// <summary>
        /// Scans the edge target's Delivery folder and its subfolders for edge packages that match
        /// the architecture reported by the device manager and this target's extension. It parses
        /// each file name and returns the highest version, or null when the folder is missing or no
        /// name parses.
        /// </summary>
        private Version GetEdgePackageVersionGreatestLocally()
        {
            // try to get path to delivery directory on current machine
            Version foundVersion = null;
            List<Version> versions = new List<Version>();
            string architecture = Device.DeviceUtils.ArchToString(Device.DeviceManager.DeviceInfo.DeviceArch);
            string strEdgeDir = Path.Combine(new TargetEdge().Package_Directory_Default, "Delivery");
            string searchfile = "elreviaedge_*_" + architecture + Package_FilenameExtension;
            if (Directory.Exists(strEdgeDir))
            {
                foreach (string filename in Directory.EnumerateFiles(strEdgeDir, searchfile, SearchOption.AllDirectories))
                {
                    ParsedPackageName parsed;
                    // Files whose names do not parse are skipped.
                    if (Package.ParsePackageFileName(filename, out parsed))
                    {
                        versions.Add(new Version(parsed.VersionStr));
                    }
                }
            }
            if (versions.Count >= 1)
            {
                // Version compares part by part, so 4.10.0 ranks above 4.9.0, unlike a string
                // sort.
                foundVersion = versions.Max();
            }
            return foundVersion;
        }
        /// <summary>
        /// The pattern puts the version right after the second underscore and allows any suffix
        /// after it. Example: version 4.3.0 with .deb matches names ending in
        /// _4.3.0-1_&lt;arch&gt;.deb. When several files match, the last one enumerated is
        /// returned, and that depends on file system order.
        /// </summary>
        private string GetEdgePackageLocallyByVersion(Version version)
        {
            string strEdgeDir = Path.Combine(new TargetEdge().Package_Directory_Default, "Delivery");
            string architecture = Device.DeviceUtils.ArchToString(Device.DeviceManager.DeviceInfo.DeviceArch);
            List<string> foundFiles = new List<string>();
            string searchfile = "elreviaedge_*_" + version.ToString() + "*_" + architecture + Package_FilenameExtension;
            if (Directory.Exists(strEdgeDir))
            {
                foreach (string filename in Directory.EnumerateFiles(strEdgeDir, searchfile, SearchOption.AllDirectories))
                {
                    foundFiles.Add(filename);
                }
            }
            if (foundFiles.Count > 0)
            {
                return foundFiles.Last();
            }
            return "";
        }
        /// <summary>
        /// Each Do method passes one command list to ExecuteCommands; override the list property to
        /// change the steps.
        /// </summary>
        public virtual void DoPackageRemove()
        {
            ExecuteCommands(PackageUninstallCommands);
        }
        public virtual void DoTargetReboot()
        {
            ExecuteCommands(TargetRebootCommands);
        }
        public virtual void DoRuntimeStart()
        {
            ExecuteCommands(RuntimeStartCommands);
        }
        public virtual void DoRuntimeStop()
        {
            ExecuteCommands(RuntimeStopCommands);
        }
        public virtual void DoRuntimeRemoveBootapp()
        {
            ExecuteCommands(RuntimeRemoveBootAppCommands);
        }
        #endregion

        #region Commands (do on Target via SSH)
        /// <summary>
        /// Stops the runtime, then reboots. The reboot has Timeout 0, so ExecuteRemoteCommand
        /// starts it and reads the exit status without polling for the end.
        /// </summary>
        public virtual List<RemoteCommand> TargetRebootCommands
        {
            get
            {
                List<RemoteCommand> liCommands = new List<RemoteCommand>();
                liCommands.AddRange(RuntimeStopCommands);
                RemoteCommand cmdReboot = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = string.Format("{0} shutdown -r now", Login_Sudo),
                    ExpectedExitValue = 0,
                    Timeout = 0, // no timeout
                    Description = Resources.RemoteCommand_TargetReboot
                };
                liCommands.Add(cmdReboot);
                return liCommands;
            }
        }

        /// <summary>
        /// The SysV form runs the init script only if it exists: first with the sudo prefix and, if
        /// that fails, directly. The systemd form uses systemctl. Both end in || true, so the exit
        /// value is 0, but any text on standard error still cancels the rest of the list because
        /// bCancelOnErrorOutput is set.
        /// </summary>
        public virtual List<RemoteCommand> RuntimeStartCommands
        {
            get
            {
                RemoteCommand cmdRuntimeStart = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                };
                // With neither SysV nor systemd, no SSHCommand is set here.
                if (InitProcess == InitProcess.SysV)
                {
                    cmdRuntimeStart.SSHCommand = string.Format("[ -f {1} ] && (({0} {1} start 2>&1) || ({1} start)) || true", Login_Sudo, StartStopUnit);
                }
                else if (InitProcess == InitProcess.Systemd)
                {
                    cmdRuntimeStart.SSHCommand = string.Format("{0} systemctl start {1} || true", Login_Sudo, StartStopUnit);
                }
                cmdRuntimeStart.ExpectedExitValue = 0;
                cmdRuntimeStart.Description = Resources.RemoteCommand_RuntimeStart;
                cmdRuntimeStart.bCancelOnErrorOutput = true;
                return new List<RemoteCommand>() { cmdRuntimeStart };
            }
        }

        /// <summary>
        /// Stop counterpart of RuntimeStartCommands. Install, remove, reboot and boot-app removal
        /// all begin with this list.
        /// </summary>
        public virtual List<RemoteCommand> RuntimeStopCommands
        {
            get
            {
                RemoteCommand cmdRuntimeStop = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                };
                if (InitProcess == InitProcess.SysV)
                {
                    cmdRuntimeStop.SSHCommand = string.Format("[ -f {1} ] && (({0} {1} stop 2>&1) || ({1} stop)) || true", Login_Sudo, StartStopUnit);
                }
                else if (InitProcess == InitProcess.Systemd)
                {
                    cmdRuntimeStop.SSHCommand = string.Format("{0} systemctl stop {1} || true", Login_Sudo, StartStopUnit);
                }
                cmdRuntimeStop.ExpectedExitValue = 0;
                cmdRuntimeStop.Description = Resources.RemoteCommand_RuntimeStop;
                cmdRuntimeStop.bCancelOnErrorOutput = true;
                return new List<RemoteCommand>() { cmdRuntimeStop };
            }
        }

        /// <summary>
        /// Stops the runtime, comments out the Application entries in four config files (new and
        /// legacy folder, global and _User), then starts the runtime again. The config steps do not
        /// cancel on error output, so a failure in one still lets the others and the restart run.
        /// </summary>
        public virtual List<RemoteCommand> RuntimeRemoveBootAppCommands
        {
            get
            {
                // Always stop runtime first. Otherwise we might get the search string form the running process
                List<RemoteCommand> liCommands = new List<RemoteCommand>();
                liCommands.AddRange(RuntimeStopCommands);

                RemoteCommand cmdRemoveBootapp_Global = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_GlobalCfg,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_Cfg,
                    bCancelOnErrorOutput = false,
                };
                liCommands.Add(cmdRemoveBootapp_Global);
                RemoteCommand cmdRemoveBootapp_GlobalLegacy = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_GlobalCfg_Legacy,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_Cfg,
                    bCancelOnErrorOutput = false,
                };
                liCommands.Add(cmdRemoveBootapp_GlobalLegacy);
                RemoteCommand cmdRemoveBootapp_User = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_UserCfg,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_UserCfg,
                    bCancelOnErrorOutput = false,
                };
                liCommands.Add(cmdRemoveBootapp_User);
                RemoteCommand cmdRemoveBootapp_UserLegacy = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = RuntimeRemoveBootAppCommand_UserCfg_Legacy,
                    ExpectedExitValue = 0,
                    Description = Resources.RemoteCommand_RuntimeRemoveBootApp_UserCfg,
                    bCancelOnErrorOutput = false,
                };
                liCommands.Add(cmdRemoveBootapp_UserLegacy);


                liCommands.AddRange(RuntimeStartCommands);
                return liCommands;
            }
        }
        /// <summary>
        /// sed puts a semicolon before every line that starts with Application, any one character,
        /// optional digits and =. Example: Application.1=Main becomes ;Application.1=Main. Lines
        /// that already start with ; no longer match, so a second run changes nothing. The [ -f ]
        /// test with || true gives exit 0 when the file is absent.
        /// </summary>
        public virtual string RuntimeRemoveBootAppCommand_GlobalCfg
        {
            get
            {
                return string.Format("[ -f {1}{2}.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg) || true", Login_Sudo, Cfg_Directory_Target, Cfg_Filename);
            }
        }
        /// <summary>
        /// Same edit on the _User.cfg file in the new folder.
        /// </summary>
        public virtual string RuntimeRemoveBootAppCommand_UserCfg
        {
            get
            {
                return string.Format("[ -f {1}{2}_User.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg) || true", Login_Sudo, Cfg_Directory_Target, Cfg_Filename);
            }
        }
        /// <summary>
        /// Same edit on the global file in the legacy /etc/ folder.
        /// </summary>
        public virtual string RuntimeRemoveBootAppCommand_GlobalCfg_Legacy
        {
            get
            {
                return string.Format("[ -f {1}{2}.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}.cfg) || true", Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);
            }
        }
        /// <summary>
        /// Same edit on the _User.cfg file in the legacy folder.
        /// </summary>
        public virtual string RuntimeRemoveBootAppCommand_UserCfg_Legacy
        {
            get
            {
                return string.Format("[ -f {1}{2}_User.cfg ] && ({0} sed -i '/^Application.[0-9]*=/ s/^\\(.*\\)$/;\\1/g' {1}{2}_User.cfg) || true", Login_Sudo, Cfg_Directory_Target_Legacy, Cfg_Filename);
            }
        }
        #endregion
        #region Helper

        /// <summary>
        /// Default architecture list; subclasses may override it.
        /// </summary>
        public virtual string[] PackageArchitectures => new string[] { "arm" };

        #endregion

        #region Remote Commands

        /// <summary>
        /// Prints the machine architecture. Standard output stays out of the log but is still
        /// stored in stdOutputClean for the caller, and no outcome cancels the list.
        /// </summary>
        public virtual RemoteCommand CheckPrereqCommand_CpuArchitecture
        {
            get
            {
                return new RemoteCommand()
                {
                    Description = Resources.RemoteCommand_CheckPrereq_Uname,
                    ExpectedExitValue = 0,
                    bNoExpectedExitValue = false,
                    bCancelOnExitValue = false,
                    bCancelOnErrorOutput = false,
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = false,
                    SSHCommand = "uname -m",
                };
            }
        }

        public virtual List<RemoteCommand> CheckPrereqCommands
        {
            get
            {
                return new List<RemoteCommand>() { CheckPrereqCommand_CpuArchitecture };
            }
        }

        /// <summary>
        /// Deletes a file of the same name left in the upload folder before the transfer. Example:
        /// local C:\pkgs\a_1.deb gives /tmp/a_1.deb. A non-zero exit value cancels the install.
        /// </summary>
        public virtual List<RemoteCommand> PackageInstallCommand_RemoveOldPackage
        {
            get
            {
                string strFilename = Path.GetFileName(Package_Filename);
                string strDstFilename = Package_Directory_Target + strFilename;

                return new List<RemoteCommand>()
                {
                    new RemoteCommand()
                    {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = string.Format("[ -f \"{0}\" ] && (rm -f {0}) || true",strDstFilename),
                        ExpectedExitValue = 0,
                        Description = Resources.RemoteCommand_PackageInstall_RemoveOld,
                        bCancelOnExitValue = true,
                    }
                };
            }
        }
        /// <summary>
        /// Copies the global config file in the new folder and in the legacy folder to a name with
        /// a date and time suffix from date +%F-%T, so each install keeps a backup. Missing files
        /// are skipped with exit 0.
        /// </summary>
        public virtual List<RemoteCommand> PackageInstallCommand_SaveOldConfig
        {
            get
            {
                return new List<RemoteCommand>()
                {
                    new RemoteCommand()
                    {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = string.Format("[ -f \"{1}{2}.cfg\" ] &&  ({0} cp {1}{2}.cfg {1}{2}_$(date +%F-%T).cfg)  || true",Login_Sudo, Cfg_Directory_Target,Cfg_Filename),
                        ExpectedExitValue = 0,
                        Description = Resources.RemoteCommand_PackageInstall_StoreCfg,
                        bCancelOnExitValue = true,
                    },
                    new RemoteCommand()
                    {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = string.Format("[ -f \"{1}{2}.cfg\" ] &&  ({0} cp {1}{2}.cfg {1}{2}_$(date +%F-%T).cfg)  || true",Login_Sudo, Cfg_Directory_Target_Legacy,Cfg_Filename),
                        ExpectedExitValue = 0,
                        Description = Resources.RemoteCommand_PackageInstall_StoreCfg,
                        bCancelOnExitValue = true,
                    }
                };
            }
        }
        /// <summary>
        /// Uploads the local package into Package_Directory_Target. The transfer helpers return -1
        /// on failure, and bCancelOnExitValue stops the list when that differs from the expected
        /// exit value, so the package step does not run.
        /// </summary>
        public virtual List<RemoteCommand> PackageInstallCommand_TransferPackage
        {
            get
            {
                return new List<RemoteCommand>()
                {
                    new RemoteCommand()
                    {
                        CmdType = ConnectionType.SCP,
                        SCPSourceFilePath = Package_Filename,
                        SCPDestinationFilePath =  Package_Directory_Target,
                        bCancelOnExitValue = true,
                        bCancelOnErrorOutput = false,
                        Description = Resources.RemoteCommand_PackageInstall_Transfer,
                    }
                };
            }
        }
        /// <summary>
        /// Builds the install line for the package type and quotes the uploaded path with
        /// ShellArgument.Quote. dpkg runs with --force-confdef and --force-confold, and snap
        /// installs in devmode; both of these end in || true. The ipkg/opkg form tries ipkg first
        /// and then opkg, and it can return a non-zero exit that cancels.
        /// </summary>
        public virtual List<RemoteCommand> PackageInstallCommand_InstallPackage
        {
            get
            {
                string strFilename = Path.GetFileName(Package_Filename);

                RemoteCommand cmdPackageInstallInstall  = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                };
                if (PackageType == PackageType.DPKG)
                {
                    cmdPackageInstallInstall.SSHCommand  = string.Format("{0} dpkg --force-confdef --force-confold -i {1} || true",
                        Login_Sudo, 
                        ShellArgument.Quote(Package_Directory_Target + Path.GetFileName(strFilename))
                    );
                }
                else if (PackageType == PackageType.IPKG)
                {
                    cmdPackageInstallInstall.SSHCommand = string.Format("(which ipkg && {0} $(which ipkg) install {1} -force-defaults -force-downgrade) || (which opkg && {0} $(which opkg) install {1} --force-reinstall --force-downgrade)",
                        Login_Sudo,
                        ShellArgument.Quote(Package_Directory_Target + Path.GetFileName(strFilename))
                    );
                }
                else if (PackageType == PackageType.SNAP)
                {
                    cmdPackageInstallInstall.SSHCommand = string.Format("{0} snap install --devmode {1} 1>/dev/null || true",
                        Login_Sudo,
                        ShellArgument.Quote(Package_Directory_Target + Path.GetFileName(strFilename))
                    );               
                }
                cmdPackageInstallInstall.ExpectedExitValue = 0;
                cmdPackageInstallInstall.Description = Resources.RemoteCommand_PackageInstall_Install;
                cmdPackageInstallInstall.bCancelOnExitValue = true;
                return new List<RemoteCommand>() { cmdPackageInstallInstall };
            }
        }
        /// <summary>
        /// Order matters: stop the runtime, back up the config, delete any earlier upload, upload
        /// the package, then install it. A step that cancels stops all later ones.
        /// </summary>
        public virtual List<RemoteCommand> PackageInstallCommands
        {
            get
            {
                // Always stop runtime first. Otherwise DPKG might abort installation -> Please close fronted before installing ...
                List<RemoteCommand> liCommands = new List<RemoteCommand>();
                liCommands.AddRange(RuntimeStopCommands);
                liCommands.AddRange(PackageInstallCommand_SaveOldConfig);
                liCommands.AddRange(PackageInstallCommand_RemoveOldPackage);
                liCommands.AddRange(PackageInstallCommand_TransferPackage);
                liCommands.AddRange(PackageInstallCommand_InstallPackage);

                return liCommands;
            }
        }
        /// <summary>
        /// Stops the runtime, then removes the package with the tool for PackageType; for DPKG a
        /// purge follows that also deletes its config files. Remove and purge cancel on error
        /// output. With 2&gt;&amp;1 the dpkg and ipkg messages go to standard output, so standard
        /// error comes mainly from the snap form.
        /// </summary>
        public virtual List<RemoteCommand> PackageUninstallCommands
        {
            get
            {
                // Always stop runtime first. Otherwise DPKG might abort installation -> Please close fronted before installing ...
                List<RemoteCommand> liCommands = new List<RemoteCommand>();
                liCommands.AddRange(RuntimeStopCommands);

                RemoteCommand cmdPackageRemove = new RemoteCommand()
                {
                    CmdType = ConnectionType.SSH,
                };
                if (PackageType == PackageType.DPKG)
                {
                    cmdPackageRemove.SSHCommand = string.Format("{0} dpkg -r {1} 2>&1",
                        Login_Sudo,
                        Package_Name
                    );
                }
                if (PackageType == PackageType.IPKG)
                {
                    cmdPackageRemove.SSHCommand = string.Format("{0} $(which ipkg || which opkg) remove {1} 2>&1",
                        Login_Sudo,
                        Package_Name
                    );
                }
                if (PackageType == PackageType.SNAP)
                {
                    cmdPackageRemove.SSHCommand = string.Format("{0} snap remove {1} 1>/dev/null",
                        Login_Sudo,
                        Package_Name
                    );                
                }

                cmdPackageRemove.ExpectedExitValue = 0;
                cmdPackageRemove.Description = Resources.RemoteCommand_PackageRemove;
                cmdPackageRemove.bCancelOnErrorOutput = true;
                
                liCommands.Add(cmdPackageRemove);

                // Purge exists only for dpkg, so the other package types get a two-command list.
                if (PackageType == PackageType.DPKG)
                {
                    RemoteCommand cmdPackagePurge = new RemoteCommand()
                    {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = string.Format("{0} dpkg --purge {1} 2>&1",
                            Login_Sudo,
                            Package_Name
                        ),
                        ExpectedExitValue = 0,
                        Description = Resources.RemoteCommand_PackageRemove_Purge,
                        bCancelOnErrorOutput = true
                    };
                    liCommands.Add(cmdPackagePurge);
                }
                return liCommands;
            }
        }

        /// <summary>
        /// Reads CPU details, capped at 1000 lines.
        /// </summary>
        public virtual RemoteCommand SystemInformationCommand_CpuInfo
        {
            get
            {
                return new RemoteCommand()
                {
                    Description = Resources.SystemInfoDialog_Cmd_CpuInfo,
                    bSuppressStdOutput = true,
                    SSHCommand = "cat /proc/cpuinfo | head -n 1000"
                };
            }
        }
        /// <summary>
        /// Uses ip addr and falls back to ifconfig when ip is absent, then appends the routing
        /// table; head caps each part.
        /// </summary>
        public virtual RemoteCommand SystemInformationCommand_NetworkInfo
        {
            get
            {
                return new RemoteCommand()
                {
                    Description = Resources.SystemInfoDialog_Cmd_NetworkInfo,
                    bSuppressStdOutput = true,
                    SSHCommand = string.Format("(which ip >/dev/null && ip addr show | head -n 1500) || (/sbin/ifconfig -a | head -n 1500); (echo; /sbin/route -n | head -n 100);")
                };
            }
        }
        /// <summary>
        /// Status query for the installed package. The exit value and both streams are kept out of
        /// the log, so the caller reads the result from the command's outputs.
        /// </summary>
        public virtual RemoteCommand SystemInformationCommand_PackageInfo
        {
            get
            {
                RemoteCommand cmdSysInfoPackage = new RemoteCommand();
                cmdSysInfoPackage.Description = Resources.SystemInfoDialog_Cmd_PackageInfo;
                cmdSysInfoPackage.bNoExpectedExitValue = true;
                cmdSysInfoPackage.bSuppressStdOutput = true;
                cmdSysInfoPackage.bSuppressErrOutput = true;
                if (PackageType == PackageType.DPKG)
                {
                    cmdSysInfoPackage.SSHCommand = string.Format("{0} dpkg -l {1};", Login_Sudo, Package_Name);
                }
                else if (PackageType == PackageType.IPKG)
                {
                    cmdSysInfoPackage.SSHCommand = string.Format("{0} $(which ipkg || which opkg) status {1}", Login_Sudo, Package_Name);
                }
                else if (PackageType == PackageType.SNAP)
                {
                    cmdSysInfoPackage.SSHCommand = string.Format("{0} systemctl status snap.{1}.{1}", Login_Sudo, Package_Name);
                }
                return cmdSysInfoPackage;
            }
        }
        /// <summary>
        /// With SysV it reads the last 1500 lines of the log under /var/opt and tries /tmp when
        /// that fails; the default package name uses a different /var/opt subfolder from other
        /// names. With systemd it reads the unit's journal instead.
        /// </summary>
        public virtual RemoteCommand SystemInformationCommand_RuntimeInfo
        {
            get
            {
                RemoteCommand cmdSysInfoRuntime = new RemoteCommand();
                cmdSysInfoRuntime.Description = Resources.SystemInfoDialog_Cmd_RuntimeInfo;
                cmdSysInfoRuntime.bNoExpectedExitValue = true;
                cmdSysInfoRuntime.bSuppressStdOutput = true;
                cmdSysInfoRuntime.bSuppressErrOutput = true;
                if (InitProcess == InitProcess.SysV)
                {
                    if (Package_Name == "elreviacontrol")
                    {
                        cmdSysInfoRuntime.SSHCommand = "tail -n 1500 /var/opt/elrevia/" + Package_Name + ".log 2>/dev/null || tail -n 1500 /tmp/" + Package_Name + ".log 2>/dev/null";
                    }
                    else
                    {
                        cmdSysInfoRuntime.SSHCommand = "tail -n 1500 /var/opt/" + Package_Name + "/" + Package_Name + ".log 2>/dev/null || tail -n 1500 /tmp/" + Package_Name + ".log 2>/dev/null";
                    }
                }
                else if (InitProcess == InitProcess.Systemd)
                {
                    cmdSysInfoRuntime.SSHCommand = string.Format("{0} journalctl -u {1} | tail -n 1500; ", Login_Sudo, StartStopUnit);
                }
                return cmdSysInfoRuntime;
            }
        }
        #endregion

        #region Help
        public virtual string GetOnlineHelpKeyword()
        {
            return null;
        }
        public virtual string GetOnlineHelpUrl()
        {
            return "elrevia_control_sl.chm::/_rtsl_cmd_update_runtime.html";
        }
        public virtual bool EnablePackageMgmt => true;

        #endregion

        #region SSH/SCP-Helper
        /// <summary>
        /// True when any requested kind is connected: SSH is checked first, then SCP. A combined
        /// SSH|SCP request is true if either client is up.
        /// </summary>
        public bool IsConnected(ConnectionType type)
        {
            // Do Login
            if (type.HasFlag(ConnectionType.SSH) && sshClient != null && sshClient.IsConnected)
            {
                return sshClient.IsConnected;
            }
            if (type.HasFlag(ConnectionType.SCP) && sftpClient != null && sftpClient.IsConnected && sftpClient.IsConnected)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks address and user, splits an optional port off the address, builds new SSH and
        /// SFTP clients for password or key login, and connects the requested kinds. Every error,
        /// including missing data, is shown as a warning and swallowed, so callers check
        /// IsConnected afterwards, as ExecuteCommands does.
        /// </summary>
        public void Connect(ConnectionType type)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Login_IP))
                {
                    throw new Exception(Resources.Error_SSHLogin_NoIP);
                }
                if (string.IsNullOrWhiteSpace(Login_Name))
                {
                    throw new Exception(Resources.Error_SSHLogin_NoUsername);
                }

                // Do Login
                int intSshPort = 22;
                // The address may carry a port after a colon. Example: host:2222 connects to host
                // on port 2222; without a colon, port 22 is used.
                string strSshIp = Login_IP;
                if (strSshIp.Contains(':') && int.TryParse(strSshIp.Split(':')[1], out intSshPort))
                {
                    strSshIp = strSshIp.Split(':')[0];
                }

                // Both clients are replaced on every call that gets this far, whichever kind was
                // requested.
                if (!Login_KeyBased)
                {
                    sshClient = new SshClient(strSshIp, intSshPort, Login_Name, Login_Password);
                    sftpClient = new SftpClient(strSshIp, intSshPort, Login_Name, Login_Password);
                }
                else
                {
                    List<PrivateKeyFile> keyfiles = new List<PrivateKeyFile>();
                    // Only the key at Login_KeyFileIndex is used; an empty list or an index past
                    // its end ends the call with a message.
                    if (Login_KeyFiles.Count == 0 || Login_KeyFileIndex >= Login_KeyFiles.Count)
                    {
                        throw new Exception("Please choose a correct key file!");
                    }
                    PrivateKeyFile keyfile = new PrivateKeyFile(Login_KeyFiles[Login_KeyFileIndex],Login_Passphrase);
                    keyfiles.Add(keyfile);
                    sshClient = new SshClient(strSshIp, intSshPort, Login_Name, keyfiles.ToArray());
                    sftpClient = new SftpClient(strSshIp, intSshPort, Login_Name, keyfiles.ToArray());
                }
                if (type.HasFlag(ConnectionType.SSH))
                {
                    if (callback != null)
                    {
                        callback.TaskProgress(string.Format(Resources.Taskprogress_Connect_SSH, Login_Name, Login_IP));
                    }
                    // Lets the UI show the progress text before Connect blocks.
                    Application.DoEvents();
                    sshClient.Connect();
                    if (!sshClient.IsConnected)
                    {
                        throw new Exception();
                    }
                }
                if (type.HasFlag(ConnectionType.SCP))
                {
                    if (callback != null)
                    {
                        callback.TaskProgress(string.Format(Resources.Taskprogress_Connect_SSH, Login_Name, Login_IP));
                    }
                    Application.DoEvents();
                    sftpClient.Connect();
                    if (!sftpClient.IsConnected)
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(string.Format("{0}: {1}", Resources.Error_NoConnectionToTarget,ex.Message), Severity.Warning);
            }
        }
        /// <summary>
        /// Disconnects, disposes and clears each requested client that is connected; a client that
        /// is not connected is left as it is.
        /// </summary>
        public void Disconnect(ConnectionType type)
        {
            if (type.HasFlag(ConnectionType.SSH) && sshClient != null && sshClient.IsConnected)
            {
                sshClient.Disconnect();
                sshClient.Dispose();
                sshClient = null;
            }
            if (type.HasFlag(ConnectionType.SCP) && sftpClient != null && sftpClient.IsConnected)
            {
                sftpClient.Disconnect();
                sftpClient.Dispose();
                sftpClient = null;
            }
        }
        /// <summary>
        /// Runs the list in order within one progress session. Each command connects its kind when
        /// needed, and if that fails the rest are dropped. After each command its exit code,
        /// standard error and standard output are logged as its flags allow. A mismatch with
        /// bCancelOnExitValue, or error output with bCancelOnErrorOutput, stops the commands after
        /// it. Both connections are closed at the end, including after a cancel.
        /// </summary>
        public void ExecuteCommands(List<RemoteCommand> liCommands)
        {
            // One task per command plus one; BeginCommand uses this count only when it starts a
            // new session.
            BeginCommand(liCommands.Count + 1);
            bool bCancel = false;
            foreach (RemoteCommand cmd in liCommands)
            {
                if (bCancel) break;
                // Connect builds new clients for both kinds before it connects the requested one.
                if (!IsConnected(cmd.CmdType))
                {
                    Connect(cmd.CmdType);
                }
                if (IsConnected(cmd.CmdType))
                {
                    if (callback != null)
                    {
                        callback.TaskProgress(cmd.Description);
                    }
                    UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ExecutingCommand, cmd.CmdType.ToString(), Login_Name, Login_IP, cmd.Description), Severity.Log);

                    // Now execute
                    if (cmd.CmdType == ConnectionType.SSH)
                    {
                        // The output buffers are passed by ref into the command's own fields, so
                        // callers can read them after the list finishes.
                        cmd.Exitcode = ExecuteRemoteCommand(cmd.SSHCommand, ref cmd.sbStdOutput, ref cmd.sbErrOutput, cmd.Timeout);
                    }
                    else
                    {
                        // Upload and Download work with file paths. The stream kinds use
                        // SCPStream, with the remote path taken from the source for downloads and
                        // from the destination for uploads.
                        if (cmd.SCPTransfer == RemoteCommand.SCPType.Upload || cmd.SCPTransfer == RemoteCommand.SCPType.Download)
                        {
                            cmd.Exitcode = TransferFile(cmd.SCPSourceFilePath, cmd.SCPDestinationFilePath, (cmd.SCPTransfer == RemoteCommand.SCPType.Upload), ref cmd.sbErrOutput);
                        }else
                        {
                            cmd.Exitcode = TransferFileStream(cmd.SCPStream, cmd.SCPTransfer == RemoteCommand.SCPType.DownloadStream ? cmd.SCPSourceFilePath : cmd.SCPDestinationFilePath, (cmd.SCPTransfer == RemoteCommand.SCPType.UploadStream), ref cmd.sbErrOutput);
                        }
                    }
                    
                    // Do error checks
                    if (cmd.ExpectedExitValue != cmd.Exitcode && !cmd.bNoExpectedExitValue)
                    {
                        // bNoExpectedExitValue skips this check entirely; a mismatch is always
                        // logged but cancels only with bCancelOnExitValue.
                        UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ExitValueMismatch, cmd.ExpectedExitValue, cmd.Exitcode), Severity.Warning);
                        if (cmd.bCancelOnExitValue)
                        {
                            UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ExitValueMismatchCanceled), Severity.Warning);
                            bCancel = true;
                        }
                    }
                    string strErrOutput = cmd.sbErrOutput.ToString();
                    if (!string.IsNullOrWhiteSpace(strErrOutput) && !cmd.bSuppressErrOutput)
                    {
                        // Splitting on \r and on \n, with empty entries removed, logs CRLF and LF
                        // output the same way.
                        foreach (string strLine in strErrOutput.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                        {
                            UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ErrorOutput, strLine), Severity.Warning);
                        }
                        if (cmd.bCancelOnErrorOutput)
                        {
                            bCancel = true;
                        }
                    }
                    string strStdOutput = cmd.sbStdOutput.ToString();
                    // Control characters, line breaks included, are removed for callers that read
                    // a single value; this happens even when output is suppressed. Example:
                    // x86_64\n becomes x86_64.
                    cmd.stdOutputClean = new string(strStdOutput.Where(c => !Char.IsControl(c)).ToArray());
                    if (!string.IsNullOrWhiteSpace(strStdOutput) && !cmd.bSuppressStdOutput)
                    {
                        foreach (string strLine in strStdOutput.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                        {
                            UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_StdOutput, strLine), Severity.Log);
                        }
                    }
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format("{0}: {1}", Resources.Error_NoConnectionToTarget, cmd.Description), Severity.Log);
                    bCancel = true;
                }
            }
            // Closes both connections, so the next list logs in again.
            Disconnect(ConnectionType.SSH | ConnectionType.SCP);
            EndCommand();
        }

        /// <summary>
        /// If no session is open, starts a progress session that cannot be aborted, titled
        /// user@address; otherwise keeps the open one and only updates its text.
        /// </summary>
        private void BeginCommand(int NrOfTasks)
        {
            if (callback == null)
            {
                callback = APEnvironment.Engine.StartLengthyOperation();
                callback.Abortable = false;
                callback.NextTask(string.Format("{0}@{1} ", Login_Name, Login_IP), NrOfTasks, "");
                return;
            }
            callback.TaskProgress(string.Format("{0}@{1} ", Login_Name, Login_IP));
            return;
        }
        /// <summary>
        /// Finishes and drops the session, so the next ExecuteCommands opens a new one.
        /// </summary>
        private void EndCommand()
        {
            if (callback != null)
            {
                callback.Finish();
                callback = null;
            }
        }
        /// <summary>
        /// An upload writes the local file to DestinationName plus the file's name, so
        /// DestinationName must end with a separator. Example: /tmp/ and C:\p\a.deb give
        /// /tmp/a.deb. Returns -1 when not connected, when the source is missing or when the
        /// transfer throws; the exception text and server version go to StdErrOutput.
        /// </summary>
        private int TransferFile(string SourceFileName, string DestinationName, bool bUpload, ref StringBuilder StdErrOutput)
        {
            if (sftpClient == null || !sftpClient.IsConnected)
            {
                return -1;
            }
            if (bUpload && !File.Exists(SourceFileName))
            {
                return -1;
            }

            try
            {
                if (bUpload)
                {
                    string strFullDestinationName = DestinationName + Path.GetFileName(SourceFileName);
                    FileStream fileStream = new FileStream(SourceFileName, FileMode.Open, FileAccess.Read);
                    sftpClient.UploadFile(fileStream, strFullDestinationName, null);
                    fileStream.Close();
                }

                return 0;
            }
            catch (Exception exc)
            {
                StdErrOutput.AppendLine("Exception: " + exc.Message);
                StdErrOutput.AppendLine("SSHServer: " + sftpClient.ConnectionInfo.ServerVersion);
            }
            return -1;
        }
        /// <summary>
        /// Moves data between the given stream and the remote file. Returns 0 on success and -1
        /// when not connected or on an exception, whose text and the server version are appended to
        /// StdErrOutput. The stream is left open for the caller.
        /// </summary>
        private int TransferFileStream(Stream stream, string filename, bool bUpload, ref StringBuilder StdErrOutput)
        {
            if (sftpClient == null || !sftpClient.IsConnected)
            {
                return -1;
            }

            try
            {
                if (bUpload)
                {
                    sftpClient.UploadFile(stream, filename, null);
                }
                else
                {
                    sftpClient.DownloadFile(filename, stream);
                }

                return 0;
            }
            catch (Exception exc)
            {
                StdErrOutput.AppendLine("Exception: " + exc.Message);
                StdErrOutput.AppendLine("SSHServer: " + sftpClient.ConnectionInfo.ServerVersion);
            }
            return -1;
        }

        /// <summary>
        /// Starts the command asynchronously. With a non-zero timeout it polls every 100 ms,
        /// pumping UI messages, until the command completes or tim_Elapsed cancels it. Output is
        /// copied only from a completed command, line by line, with blank lines dropped. Returns
        /// the command's exit status, or -1 when there is no connection or the command is blank.
        /// </summary>
        private int ExecuteRemoteCommand(string strCmd, ref StringBuilder StdOutput, ref StringBuilder ErrOutput, double timeout)
        {
            if (sshClient == null || !sshClient.IsConnected || string.IsNullOrWhiteSpace(strCmd))
            {
                return -1;
            }
            try
            {
                bCancelRemoteCommand = false;
                cmd = sshClient.CreateCommand(strCmd);
                asyncRes = cmd.BeginExecute();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
                // cancellation goes through the shared cmd, asyncRes and bCancelRemoteCommand
                // fields.
                System.Timers.Timer tim = new System.Timers.Timer();
                if (timeout != 0)
                {
                    // Interval is in milliseconds. Example: a Timeout of 30000 lets the command
                    // run for 30 seconds before it is cancelled.
                    tim.Interval = timeout;
                    tim.Elapsed += tim_Elapsed;
                    tim.Enabled = true;
                    tim.Start();
                }

                // a timeout of 0 does not wait for the command to finish
                while (!asyncRes.IsCompleted && !bCancelRemoteCommand && timeout != 0)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                // Output is read only from a completed command; with timeout 0 there is no wait
                // before this test.
                if (asyncRes.IsCompleted)
                {
                    if (!string.IsNullOrEmpty(cmd.Error))
                    {
                        foreach (string strLine in cmd.Error.Split('\n'))
                        {
                            if (ErrOutput != null && !string.IsNullOrWhiteSpace(strLine.Trim()))
                            {
                                ErrOutput.AppendLine(strLine);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(cmd.Result))
                    {
                        foreach (string strLine in cmd.Result.Split('\n'))
                        {
                            if (StdOutput != null && !string.IsNullOrWhiteSpace(strLine.Trim()))
                            {
                                StdOutput.AppendLine(strLine);
                            }
                        }
                    }
                }
                // Removing the handler keeps this timer from acting on a later command stored in
                // the shared fields.
                if (timeout != 0)
                {
                    tim.Stop();
                    tim.Enabled = false;
                    tim.Elapsed -= tim_Elapsed;
                }
                Thread.Sleep(50);
                Application.DoEvents();
            }
            catch
            {
            }
            return cmd.ExitStatus;
        }

        /// <summary>
        /// Runs once: it stops the timer, cancels the command only if it is still running, and sets
        /// the flag that ends the polling loop.
        /// </summary>
        private void tim_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer tim = sender as System.Timers.Timer;
            tim.Stop();
            tim.Enabled = false;

            if (!asyncRes.IsCompleted)
            {
                cmd.CancelAsync();
                bCancelRemoteCommand = true;
            }
        }

        #endregion

        #region Other Things

        public virtual void AfterPackageInstall()
        {
        }

        #endregion


        #region ICommand Settings File
        /// <summary>
        /// Downloads the remote file into memory through ExecuteCommands, then splits the text on
        /// \n, drops blank lines and strips control characters. Example: a=1\r\n\r\nb=2 gives a=1
        /// and b=2. If the download fails, the stream stays empty and an empty list comes back; the
        /// warning appears only when reading throws.
        /// </summary>
        public List<string> GetSettingsFile(string filepath)
        {
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SCP,
                SCPTransfer = RemoteCommand.SCPType.DownloadStream
            };
            Stream stream = new MemoryStream();
            cmd.SCPStream = stream;
            cmd.SCPSourceFilePath = filepath;
            cmd.Description = Resources.TV_ReadSettingsFile;
            cmd.bSuppressErrOutput = true;
            cmd.bSuppressStdOutput = true;
            ExecuteCommands(new List<RemoteCommand>() { cmd });
            List<string> list = new List<string>();
            try
            {
                // Rewinds the stream, because writing the download leaves its position at the end.
                cmd.SCPStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(cmd.SCPStream);
                foreach (string trimmedLine in reader.ReadToEnd().Split('\n').Where(line => !string.IsNullOrWhiteSpace(line)).ToList())
                {
                    string trimmedLine2 = new string(trimmedLine.Where(c => !Char.IsControl(c)).ToArray());
                    list.Add(trimmedLine2);
                }
                return list;
            }
            catch (Exception)
            {
                UpdateMessage.ShowMessage(Resources.Error_TV_ReadSettings, Severity.Warning);
            }
            return list;
        }
        /// <summary>
        /// Joins the lines with \n and adds no final newline, then uploads the UTF-8 bytes
        /// (GetBytes adds no byte order mark) from a new memory stream that starts at position 0.
        /// Example: a and b give a\nb.
        /// </summary>
        public void WriteSettingsFile(List<string> lines, string filepath)
        {
            RemoteCommand cmd = new RemoteCommand()
            {
                CmdType = ConnectionType.SCP,
                SCPTransfer = RemoteCommand.SCPType.UploadStream
            };
            string content = string.Join("\n", lines);
            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
            cmd.SCPStream = stream;
            cmd.SCPDestinationFilePath = filepath;
            cmd.Description = Resources.TV_WriteSettingsFile;
            cmd.bSuppressErrOutput = true;
            cmd.bSuppressStdOutput = true;
            ExecuteCommands(new List<RemoteCommand>() { cmd });
        }

        #endregion
    }
}
