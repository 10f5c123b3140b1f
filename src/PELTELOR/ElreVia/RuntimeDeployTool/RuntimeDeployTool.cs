/*
 * Provides the pieces a runtime deployment plug-in hooks into the host environment. A package
 * manager backend lists and removes packages over SSH through a script on the device; installing
 * is refused with a warning. Other types match device identifications, offer a context-menu
 * command and a lazily registered target setting for an external event task, and parse image file
 * names into Image records. IPHLPAPI pings every address of each local IPv4 subnet, which makes
 * the OS resolve them, and reads the OS IPv4 neighbour table through the IP Helper API.
 * MessageService is a static publish/subscribe hub that OptionEditor.Save uses to announce changed
 * SSH keys.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Package backend that runs a shell script on the device over SSH: RefreshPackageList parses
    /// its listing output, DoRemovePackage calls its remove option, and installing is not offered.
    /// </summary>
    public class ElreviaPackageMgmt : DPKGPackageMgmt
    {

        public string DisplayName
        {
            get
            {
                return "";
            }
        }

        public bool SupportPackageManagementDialog
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores both arguments. It stops in an attached debugger, shows a warning and returns
        /// false, so any caller treats installation as failed.
        /// </summary>
        public bool DoInstallPackage(string packagePathOnDevice, double timeout = 30000)
        {
            if (Debugger.IsAttached)
                Debugger.Break();
            UpdateMessage.ShowMessage(string.Format("{0}", Resources.Warning_PackageMgmtInstallNotSupported.ToString()), Severity.Warning);
            return false;
        }

        /// <summary>
        /// The path has no leading directory, so the shell resolves it against its current working
        /// directory on the device. DoRemovePackage spells the same script as ~/.3sdpkg/install.sh.
        /// </summary>
        public string DpkgCmd { get { return ".3sdpkg/install.sh"; } }
        

        /// <summary>
        /// Runs the script with -l in one SSH command, waits for ExecuteCommands, and rebuilds
        /// AllPackages from the output lines that follow the header marker.
        /// </summary>
        public override void RefreshPackageList()
        {
            List<RemoteCommand> commands = new List<RemoteCommand>();

            RemoteCommand remCmd = new RemoteCommand
            {
                CmdType = ConnectionType.SSH,
                Description = Resources.PackageManager_RefreshPackageList,
                SSHCommand = string.Format("{0} {1} -l", Device.DeviceManager.Login_Sudo, DpkgCmd),
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressStdOutput = true,
                bNoExpectedExitValue = true
            };

            commands.Add(remCmd);
            Device.DeviceManager.ExecuteCommands(commands);

            // The list is replaced before the exit code is checked, so a failed listing leaves
            // AllPackages empty rather than holding the previous result.
            AllPackages = new List<Package>();
            
            if (remCmd.Exitcode == 0)
            {
                string[] content = remCmd.sbStdOutput.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                // Lines printed before the line starting with *** are banners or log output and
                // are not parsed.
                bool bListStarted = false;

                foreach (string line in content)
                {
                    //Look for the following string that is the beginning of the package list:
                    //   *** List of packages installed by opkg or in /usr/bin/ : ***
                    if (line.StartsWith("***"))
                    {
                        bListStarted = true;
                    }
                    else if (bListStarted)
                    {
                        Package pkg = new Package { };
                        //example for 3S_DPKG package in version 1.0.2.0 with revision 5:
                        //  3S_DPKG:1.0.2.0.5:3S_DPKG_1.0.2.0.5.38_generic-x86.deb
                        Regex r = new Regex(@"^\s*(?<name>[^\s:]+):(?<version>[^:]+):(?<filename>[^:]+)");
                        if (r.IsMatch(line))
                        {
                            Match m = r.Match(line);
                            pkg.PackageName = m.Groups["name"].Value;
                            pkg.Version = m.Groups["version"].Value;
                            // The listing line carries no architecture or description, so neutral
                            // values are set, and every listed entry counts as installed.
                            pkg.Architecture = Device.Architecture.None;
                            pkg.Description = "";
                            pkg.Status = InstallationStatus.Installed;
                            AllPackages.Add(pkg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one package with the script's -r option. The whole command runs only if the
        /// script exists on the device; otherwise the test fails with a non-zero status and the
        /// method returns false. Stderr is merged into stdout.
        /// </summary>
        public bool DoRemovePackage(string packageName)
        {
            List<RemoteCommand> commands = new List<RemoteCommand>();

            //-------- Run package removal -----------
            RemoteCommand remCmd = new RemoteCommand
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = string.Format("{0} [ -f ~/.3sdpkg/install.sh ] &&  ({0}  ~/.3sdpkg/install.sh -r {1} 2>&1)",
                    Device.DeviceManager.Login_Sudo, QuoteForShell(packageName)),
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_PackageRemove,
                bCancelOnErrorOutput = true
            };
            commands.Add(remCmd);

            Device.DeviceManager.ExecuteCommands(commands);
            // Success is judged only by exit code 0 after ExecuteCommands returns.
            return (remCmd.Exitcode == 0);
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' so the shell
        /// sees one literal word. Example: a'b becomes 'a'\''b', and null becomes ''.
        /// </summary>
        private static string QuoteForShell(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Removes the packages one after another, each in its own SSH command. Per-package results
        /// are not collected, and the method returns true in every case.
        /// </summary>
        public bool DoRemovePackages(List<Package> packages)
        {
            foreach (Package pkg in packages)
            {
                DoRemovePackage(pkg.PackageName);
            }
            return true;
        }
    }

    // This Guid must match the one in the DeviceDescription.xml.
    // Guid for ELREVIA Control for Plattform-independent package distribution
    [TypeGuid("{73F00CFE-CD96-4EE6-AE2C-AB3AC710974A}")]
    class CustomDeviceIdentificationActivator : ICustomDeviceIdentificationActivator
    {
        /// <summary>
        /// Example: two idents of type 4102 with Ids "0000 0010" and "0000 0012" fail the equality
        /// test but match in the second branch, unless bIsSettingActivePath is true. Identical Id
        /// and type match even while the active path is being set. Ids are compared
        /// case-insensitively, and stLocalizedErrorText is always empty.
        /// </summary>
        public bool IsMatch(IDeviceIdentification identToMatch, IDeviceIdentification identToCheck, bool bIsSettingActivePath, out string stLocalizedErrorText)
        {
            // Initialize output parameters
            stLocalizedErrorText = "";
            // Control variable. Initially set to the return value. That is to false.
            bool bMatch = false;

            // Check if the ident to match and the ident to check are identically.
            // If both are of device type 4102 and both ids are one of the
            // special IDs (0000 0010, 0000 0011, 0000 0012) then we also want to match,
            // unless the active path is being set.

            if (identToMatch.Id.ToUpperInvariant() == identToCheck.Id.ToUpperInvariant() && identToMatch.Type == identToCheck.Type)
            {
                bMatch = true;
            }

            else if (identToMatch.Type == 4102 && identToCheck.Type == 4102)
            {
                if (identToMatch.Id.ToUpperInvariant() == "0000 0010" || identToMatch.Id.ToUpperInvariant() == "0000 0011" ||
                 identToMatch.Id.ToUpperInvariant() == "0000 0012")
                {
                    if (identToCheck.Id.ToUpperInvariant() == "0000 0010" || identToCheck.Id.ToUpperInvariant() == "0000 0011" ||
                   identToCheck.Id.ToUpperInvariant() == "0000 0012")
                    {
                        if (bIsSettingActivePath == false)
                        {

                            bMatch = true;
                        }
                    }
                }

            }

            return bMatch;
        }
    }

    [TypeGuid("{7216F96F-88E1-4B47-AD03-01D00AFAAC4A}")]
    // Class for command
    public class ExternalEventTaskCommand : IStandardCommand
    {
        Guid PELTELOR.ElreVia.Core.Commands.ICommand.Category
        {
            get { return UpdateCommandCategory.GUID_COMMAND_CATEGORY; }
        }

        string PELTELOR.ElreVia.Core.Commands.ICommand.Name
        {
            get { return Resources.ExternalEventTask_Desc; }
        }

        string PELTELOR.ElreVia.Core.Commands.ICommand.Description
        {
            get { return Resources.ExternalEventTask_Desc; }
        }

        string PELTELOR.ElreVia.Core.Commands.ICommand.ToolTipText
        {
            get { return Resources.ExternalEventTask_Desc; }
        }

        Icon PELTELOR.ElreVia.Core.Commands.ICommand.SmallIcon
        {
            get { return null; }
        }

        Icon PELTELOR.ElreVia.Core.Commands.ICommand.LargeIcon
        {
            get { return null; }
        }

        bool PELTELOR.ElreVia.Core.Commands.ICommand.Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Name under which the command can be run as a batch command; it takes no arguments.
        /// </summary>
        string[] PELTELOR.ElreVia.Core.Commands.ICommand.BatchCommand
        {
            get { return new string[] { "addeventtask" }; }
        }

        string[] PELTELOR.ElreVia.Core.Commands.IStandardCommand.CreateBatchArguments()
        {
            // no arguments
            return new string[0];
        }

        void PELTELOR.ElreVia.Core.Commands.ICommand.AddedToUI()
        {
        }

        void PELTELOR.ElreVia.Core.Commands.ICommand.RemovedFromUI()
        {
        }

        /// <summary>
        /// Visible only in a context menu, with a primary project, exactly one selected object of
        /// type TaskConfigObject, and a root device whose target settings have the runtimesl
        /// section with the external event task flag set.
        /// </summary>
        bool PELTELOR.ElreVia.Core.Commands.ICommand.IsVisible(bool bContextMenu)
        {
            if (!bContextMenu)
            {
                return false;
            }
            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return false;
            }

            // get current object
            var submObj = GetSelectedObject();
            if (submObj != null && submObj.ObjectType.Name == "TaskConfigObject")
            {
                // find dev object
                var devObject = GetDeviceObjectByGuid(submObj.ObjectGuid);

                if (devObject != null)
                {
                    // get target settings
                    ITargetSettings settings = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(devObject.DeviceIdentification);

                    // The section is checked first, so the flag is read only for devices whose
                    // settings describe this runtime.
                    if (settings != null && settings.Sections["runtimesl"] != null)
                    {
                        if (LocalTargetSettings.ExternalEventTaskDialog_Enabled.GetBoolValue(settings))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Finds the root of the object tree that contains the given object and returns it if it is
        /// a device object; otherwise it returns null. Any exception during the lookup is swallowed
        /// and also yields null.
        /// </summary>
        internal static IDeviceObject GetDeviceObjectByGuid(Guid guid)
        {
            IDeviceObject root = null;
            Guid devObjGuid = System.Guid.Empty;

            if (APEnvironment.Engine.Projects.PrimaryProject != null)
            {
                //no GUID passed -> use active application
                if (System.Guid.Empty == guid)
                {
                    // An empty guid means the active application is used as the starting object.
                    guid = APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication;
                }

                var objectManager = APEnvironment.ObjectMgr;

                try
                {
                    int handle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

                    // An unknown guid returns null before any stub is read.
                    if (objectManager.ExistsObject(handle, guid) == false)
                    {
                        return root;
                    }

                    IMetaObjectStub metaObj = objectManager.GetMetaObjectStub(handle, guid);

                    if (metaObj != null)
                    {

                        IMetaObjectStub parentObj = metaObj;
                        //iterate up the tree until we find a device objectDB
                        if (metaObj.ParentObjectGuid != System.Guid.Empty)
                        {
                            parentObj = objectManager.GetMetaObjectStub(handle, metaObj.ParentObjectGuid);
                            // Climbs parents until it reaches an object with an empty parent guid.
                            // Example: task config → application → device returns the device's
                            // guid.
                            while (parentObj != null && parentObj.ParentObjectGuid != System.Guid.Empty)
                            {
                                parentObj = objectManager.GetMetaObjectStub(handle, parentObj.ParentObjectGuid);
                            }

                            devObjGuid = parentObj.ObjectGuid;
                        }
                        else
                        {
                            // The object has no parent, so it is already the root.
                            devObjGuid = guid;
                        }

                        var metaObjectDevice = objectManager.GetObjectToRead(handle, devObjGuid);
                        if (metaObjectDevice.Object != null)
                        {
                            // A root that is not a device object, such as a plain folder, leaves
                            // the result null.
                            if (metaObjectDevice.Object is IDeviceObject)
                            {
                                root = metaObjectDevice.Object as IDeviceObject;
                            }
                        }
                    }
                }
                catch
                {
                    // ignore
                }
            }

            return root;
        }

        /// <summary>
        /// Returns a stub only when exactly one node is selected; no selection or several selected
        /// nodes give null.
        /// </summary>
        internal static IMetaObjectStub GetSelectedObject()
        {
            var primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
            if (primaryProject != null)
            {
                var selectedObjects = primaryProject.SelectedSVNodes;
                if (selectedObjects.Length == 1)
                {
                    return selectedObjects[0].GetMetaObjectStub();
                }
            }

            return null;
        }

        /// <summary>
        /// Arguments are ignored. It opens the form without waiting for it to close, and the
        /// target-setting flag that IsVisible checks is not checked again here.
        /// </summary>
        void PELTELOR.ElreVia.Core.Commands.ICommand.ExecuteBatch(string[] arguments)
        {

            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return;
            }

            var submObj = GetSelectedObject();
            if (submObj != null && submObj.ObjectType.Name == "TaskConfigObject")
            {
                var dialog = new Views.ExternalEventForm(submObj.ObjectGuid);
                dialog.Show();
            }
        }
    }

    [TypeGuid("{8C217773-8128-4D93-B34A-FD827B2873BF}")]
    internal class LocalTargetSettings : ITargetSettingsUser
    {
        /// <summary>
        /// Lies in the runtimesl section that IsVisible requires to exist.
        /// </summary>
        private static string _ExternalEventTaskDialog_Enabled_Path = @"runtimesl\enable_externaleventtask";

        private static IRegisteredTargetSetting _ExternalEventTaskDialog_Enabled = null;
        /// <summary>
        /// Registers the setting on first access, with default false, and reuses the registered
        /// instance afterwards.
        /// </summary>
        internal static IRegisteredTargetSetting ExternalEventTaskDialog_Enabled
        {
            get
            {
                if (_ExternalEventTaskDialog_Enabled == null)
                {
                    _ExternalEventTaskDialog_Enabled = APEnvironment.TargetSettingsMgr.RegisterSetting(_ExternalEventTaskDialog_Enabled_Path, false, string.Empty, "");
                }
                return _ExternalEventTaskDialog_Enabled;
            }
        }
    }
}

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Holds the fields that ParseImageFile extracts from an image file name.
    /// </summary>
    public class ParsedImageName
    {
        public string PackageName;
        public string ProductName;
        public string Version;
        public string Arch;
        public string Branch;
        //This will be needed for empty branch names to keep the minus sign for devices without 3SPackageMgmt that are introduced by conversions.
        public string BranchMinus;
    }

    public class ParsedPackageName
    {
        public string PackageName;
        public string TargetName;
        public string VersionStr;
        public string Branch;
        public string BranchMinus;
        public string Arch;
        public string FileExt;
    }


    /// <summary>
    /// Built from a parsed file name; the branch is appended to the version, so images on different
    /// branches stay distinct.
    /// </summary>
    public class Image
    {
        public Image(ParsedImageName parsedImageName, string filepath_on_disk, string imageNameInConfig)
        {
            this.PackageName = parsedImageName.PackageName;
            this.Version = parsedImageName.Version + parsedImageName.BranchMinus;
            try
            {
                // StringToArch may throw for an unknown architecture string; the user is warned
                // and Architecture falls back to None, so construction still succeeds.
                this.Architecture = Device.DeviceUtils.StringToArch(parsedImageName.Arch);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Warning);
                this.Architecture = Device.Architecture.None;
            }
            this.FilePath = filepath_on_disk;                
            this.ProductName = parsedImageName.ProductName;

            //when 'Refresh image list' is invoked, we need the original imageName string - as it was in RecommendedImageList.json
            // when 'Create project from template' is invoked, we dont offer such a name - hence it is created from the filename
            if (imageNameInConfig != "")
            {
                this.ImageNameInConfig = imageNameInConfig;
            }
            else
            {
                this.ImageNameInConfig = ProductName + "_" + PackageName + ":" + Version;
            }
        }
        public string FilePath { get; set; }
        public string PackageName { get; set; }
        public string ProductName { get; set; }
        public string Version { get; set; }
        public Device.Architecture Architecture { get; set; }
        public string ImageNameInConfig { get; set; }

        static public bool ParseImageFile(string imageFileName, out ParsedImageName imgNameInfo)
        {
            ParsedImageName imageName = new ParsedImageName();
            // New format for images available in RecommendedImageList
            string pattern = @"(Docker_)?(?<productname>[^_.:]+)_(?<packagename>[^-_.:]+)_(?<version>[0-9]+.[0-9]+.[0-9]+.[0-9]+)(?:-(?<branch>.*))?_(?<arch>[a-zA-Z0-9]+)(.tar.gz)?";
            // Only the file name part is matched, and the pattern is not anchored, so a match
            // anywhere in the name counts.
            if (Regex.IsMatch(Path.GetFileName(imageFileName), pattern))
            {
                Match match = Regex.Match(Path.GetFileName(imageFileName), pattern);
                imageName.PackageName = match.Groups["packagename"].Value.ToString();
                imageName.ProductName = match.Groups["productname"].Value.ToString();
                imageName.Version = match.Groups["version"].Value.ToString();
                imageName.Branch = match.Groups["branch"].Value.ToString();

                //Fix DUIT-3840: a minus sign is needed after version if no branch was defined
                if (!string.IsNullOrEmpty(imageName.Branch))
                {
                    imageName.BranchMinus = "-" + imageName.Branch;
                }
                else
                {
                    // An unmatched branch group has an empty Value, so BranchMinus is empty and no
                    // minus sign is added.
                    imageName.BranchMinus = imageName.Branch;
                }

                imageName.Arch = match.Groups["arch"].Value.ToString();

                imgNameInfo = imageName;
                return true;
            }
            // On failure the out object is still non-null, but all its fields are null.
            imgNameInfo = imageName;
            return false;
        }
    }
}

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Pings every address of each local IPv4 subnet and reads the Windows IPv4 neighbour (ARP)
    /// table through IpHlpApi.dll. The instance holds the ping state, so one sweep should run at a
    /// time.
    /// </summary>
    internal class IPHLPAPI
    {
        /// <summary>
        /// Mirrors the native MIB_IPNETROW layout: interface index, address length, eight address
        /// bytes, IPv4 address and entry type, 24 bytes in sequence. ReadIpNetTable steps through
        /// the native buffer by this size.
        /// </summary>
        public struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public int dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public int dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
        }

        /// <summary>
        /// With a zero pointer the call reports the required buffer size in pdwSize; with bOrder
        /// false the rows come unsorted.
        /// </summary>
        [DllImport("IpHlpApi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern int GetIpNetTable(IntPtr pIpNetTable,
              [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        /// <summary>
        /// Equals the eight mac fields of MIB_IPNETROW.
        /// </summary>
        const int MAXLEN_PHYSADDR = 8;
        const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Shared between the sweep thread and the ping callbacks: instances counts pings still
        /// outstanding and is changed under _lock, result counts successful replies, timeOut is in
        /// milliseconds and ttl is the hop limit.
        /// </summary>
        List<Ping> pingers = new List<Ping>();
        object _lock = new object();
        int result = 0;
        int timeOut = 250;
        int instances = 0;
        int ttl = 5;

        /// <summary>
        /// For each usable IPv4 address it computes the network range from the mask and pings it in
        /// batches of 255. Setting stopThread to true from another thread ends the sweep after the
        /// running batch. All exceptions are swallowed, so a bad adapter or address is skipped.
        /// </summary>
        public void PingBroadcast(ref Boolean stopThread)
        {
            try
            {
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    try
                    {
                        // Adapters that are down or have no gateway are skipped. If these checks
                        // throw, the exception is ignored and the adapter is still processed.
                        if (adapter.OperationalStatus == OperationalStatus.Down)
                            continue;
                        if (adapter.GetIPProperties().GatewayAddresses.Count == 0)
                            continue;
                    }
                    catch (Exception)
                    {

                    }

                    foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                    {
                        try
                        {
                            // Only IPv4 addresses with a mask continue; IPv6 text contains "::" or
                            // no dot.
                            if (ip.IPv4Mask == null)
                                continue;

                            if (ip.Address.ToString().Contains("::") || !ip.Address.ToString().Contains("."))
                                continue;

                            string[] SrcIP = ip.Address.ToString().Split('.');
                            string[] SrcMask = ip.IPv4Mask.ToString().Split('.');

                            string SrcNet = ((int.Parse(SrcIP[0]) & int.Parse(SrcMask[0])).ToString() + "." +
                                             (int.Parse(SrcIP[1]) & int.Parse(SrcMask[1])).ToString() + "." +
                                             (int.Parse(SrcIP[2]) & int.Parse(SrcMask[2])).ToString() + "." +
                                             (int.Parse(SrcIP[3]) & int.Parse(SrcMask[3])).ToString());


                            string destEndIp;

                            string[] netArr = SrcNet.Split('.');
                            destEndIp = ((int.Parse(netArr[0]) + 255 - (int.Parse(SrcMask[0]))).ToString() +
                                      "." + (int.Parse(netArr[1]) + 255 - (int.Parse(SrcMask[1]))).ToString() + "." +
                                      (int.Parse(netArr[2]) + 255 - (int.Parse(SrcMask[2]))).ToString() + "." +
                                      (int.Parse(netArr[3]) + 255 - (int.Parse(SrcMask[3]))).ToString());



                            for (int Net0 = int.Parse(SrcNet.Split('.')[0]); Net0 <= int.Parse(destEndIp.Split('.')[0]); Net0++)
                            {
                                for (int Net1 = int.Parse(SrcNet.Split('.')[1]); Net1 <= int.Parse(destEndIp.Split('.')[1]); Net1++)
                                {
                                    for (int Net2 = int.Parse(SrcNet.Split('.')[2]); Net2 <= int.Parse(destEndIp.Split('.')[2]); Net2++)
                                    {
                                        // A fresh set of 255 Ping objects per batch, one per host
                                        // address .1 to .255; DestroyPingers releases them before
                                        // the next batch.
                                        CreatePingers(255);

                                        string networkaddr = Net0.ToString() + "." + Net1.ToString() + "." + Net2.ToString() + ".";

                                        PingOptions po = new PingOptions(ttl, true);
                                        // 32-byte ASCII payload; PingOptions(ttl, true) sets the
                                        // do-not-fragment flag.
                                        byte[] buffer = new ASCIIEncoding().GetBytes("abababababababababababababababab");
                                        SpinWait wait = new SpinWait();
                                        int i = 1;

                                        instances = 0;

                                        // instances is raised under the lock before each
                                        // SendAsync, so a fast completion cannot bring the counter
                                        // to zero before all pings are sent.
                                        foreach (Ping ping in pingers)
                                        {
                                            lock (_lock)
                                                instances++;
                                            ping.SendAsync(networkaddr + i.ToString(), timeOut, buffer, po);
                                            i++;
                                        }

                                        // Busy-waits until every callback has run or a stop is
                                        // requested; with a 250 ms timeout a batch usually ends
                                        // after about that long.
                                        while (instances > 0 && stopThread == false)
                                            wait.SpinOnce();

                                        DestroyPingers();

                                        if (stopThread)
                                            return;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Completion callback for each Ping; it lowers the outstanding count and counts successful
        /// replies.
        /// </summary>
        void Ping_completed(object s, PingCompletedEventArgs e)
        {
            lock (_lock)
                instances--;

            if (e.Reply != null && e.Reply.Status == IPStatus.Success)
                result++;
        }

        void CreatePingers(int cnt)
        {
            for (int i = 1; i <= cnt; i++)
            {
                Ping p = new Ping();
                p.PingCompleted += new PingCompletedEventHandler(Ping_completed);

                pingers.Add(p);
            }
        }

        void DestroyPingers()
        {
            foreach (Ping p in pingers)
            {
                // A new delegate for the same instance method compares equal to the one added, so
                // this unsubscribes the handler.
                p.PingCompleted -= new PingCompletedEventHandler(Ping_completed);
                p.Dispose();
            }

            pingers.Clear();
        }

        /// <summary>
        /// Returns neighbour table rows that have a hardware address. Rows are filtered by MAC
        /// prefix if strMacFilter is not empty, otherwise by IP prefix if strIP is not empty,
        /// otherwise only all-zero and all-FF MACs are dropped. Prefixes are compared
        /// case-insensitively.
        /// </summary>
        public List<MIB_IPNETROW> ReadIpNetTable(string strMacFilter, string strIP)
        {
            List<MIB_IPNETROW> result = new List<MIB_IPNETROW>();

            int bytesNeeded = 0;
            // The first call only asks for the buffer size; any status other than
            // ERROR_INSUFFICIENT_BUFFER is raised as a Win32Exception.
            int rt = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, false);

            if (rt != ERROR_INSUFFICIENT_BUFFER)
            {
                throw new Win32Exception(rt);
            }

            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);

                rt = GetIpNetTable(buffer, ref bytesNeeded, false);
                if (rt != 0)
                {
                    throw new Win32Exception(rt);
                }

                // The native table starts with a 32-bit row count, and the rows follow directly
                // after it, 4 bytes in.
                int count = Marshal.ReadInt32(buffer);
                IntPtr pointer = new IntPtr(buffer.ToInt64() + 4);

                MIB_IPNETROW[] table = new MIB_IPNETROW[count];

                for (int index = 0; index < count; index++)
                {
                    table[index] = (MIB_IPNETROW)
                        Marshal.PtrToStructure(new IntPtr(pointer.ToInt64() + (index * Marshal.SizeOf(typeof(MIB_IPNETROW)))),
                        typeof(MIB_IPNETROW));
                }
                foreach (MIB_IPNETROW item in table)
                {
                    if (item.dwPhysAddrLen > 0)
                    {
                        string strMac = GetMacFromIPTableEntry(item);
                        string strCurrIP = GetIPFromIPTableEntry(item);

                        if (strMacFilter != "")
                        {
                            if (strMac.ToUpperInvariant().StartsWith(strMacFilter.ToUpperInvariant())) result.Add(item);
                        }
                        else if (strIP != "")
                        {
                            if (strCurrIP.ToUpperInvariant().StartsWith(strIP.ToUpperInvariant())) result.Add(item);
                        }
                        else
                        {
                            if (strMac.ToUpperInvariant() != "00:00:00:00:00:00" && strMac.ToUpperInvariant() != "FF:FF:FF:FF:FF:FF")
                            {
                                result.Add(item);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Freed in finally, so the unmanaged buffer is released even when the second call
                // throws.
                Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }

        /// <summary>
        /// PhysicalAddress.ToString gives uppercase hex without separators, and the regex inserts
        /// colons. Example: bytes 00 1A 2B 3C 4D 5E give "00:1A:2B:3C:4D:5E". Lengths other than 6
        /// are printed with all eight bytes.
        /// </summary>
        public static string GetMacFromIPTableEntry(MIB_IPNETROW item)
        {
            string strReval = "";

            if (item.dwPhysAddrLen != 6)
            {
                strReval = System.Text.RegularExpressions.Regex.Replace(new System.Net.NetworkInformation.PhysicalAddress(
                   new byte[] { item.mac0, item.mac1, item.mac2, item.mac3, item.mac4, item.mac5, item.mac6, item.mac7 }).ToString(),
                   "(..)(..)(..)(..)(..)(..)(..)(..)", "$1:$2:$3:$4:$5:$6:$7:$8");
            }
            else
            {
                strReval = System.Text.RegularExpressions.Regex.Replace(new System.Net.NetworkInformation.PhysicalAddress(
                   new byte[] { item.mac0, item.mac1, item.mac2, item.mac3, item.mac4, item.mac5 }).ToString(),
                   "(..)(..)(..)(..)(..)(..)", "$1:$2:$3:$4:$5:$6");
            }
            return strReval;
        }

        public static string GetIPFromIPTableEntry(MIB_IPNETROW item)
        {
            return new IPAddress(BitConverter.GetBytes(item.dwAddr)).ToString();
        }
    }
}

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Static publish/subscribe hub: On... registers a callback, and Emit... calls every registered
    /// callback synchronously, in registration order, on the caller's thread. There is no
    /// unregistration.
    /// </summary>
    public static class MessageService
    {
        private static List<Action<Device.DeviceInfo>> _onDeviceInfoUpdatedCallbacks = new List<Action<Device.DeviceInfo>>();
        private static List<Action<bool>> _onConnectedChangedCallbacks = new List<Action<bool>>();
        private static List<Action> _onProductsUpdatedCallbacks = new List<Action>();
        private static List<Action> _onSshKeysUpdatedCallbacks = new List<Action>();

        private static List<Action> _onCheckGatewayCallbacks = new List<Action>();

        //Caching of most recent values. To be used when calling OnDeviceInfoUpdated() or OnConnectedChanged().
        private static Device.DeviceInfo _latestDeviceInfo = default(Device.DeviceInfo);
        private static bool _latestIsConnected = false;

        /// <summary>
        /// A new subscriber gets the last device info right away, unless nothing but the default
        /// value has been emitted so far.
        /// </summary>
        public static void OnDeviceInfoUpdated(Action<Device.DeviceInfo> callback)
        {
            _onDeviceInfoUpdatedCallbacks.Add(callback);
            //Notify right away that we've registered with latest values.
            if (!_latestDeviceInfo.Equals(default(global::PELTELOR.ElreVia.RuntimeDeployTool.Device.DeviceInfo)))
                callback(_latestDeviceInfo);
        }

        public static void EmitDeviceInfoUpdated(Device.DeviceInfo deviceInfo)
        {
            _latestDeviceInfo = deviceInfo;
            foreach (var _onDeviceInfoUpdatedCallback in _onDeviceInfoUpdatedCallbacks)
            {
                _onDeviceInfoUpdatedCallback(deviceInfo);
            }
        }

        /// <summary>
        /// Unlike device info, the cached state is always replayed, so a subscriber that registers
        /// before any emit receives false.
        /// </summary>
        public static void OnConnectedChanged(Action<bool> callback)
        {
            _onConnectedChangedCallbacks.Add(callback);
            callback(_latestIsConnected);
        }

        public static void EmitConnectedChanged(bool isConnected)
        {
            _latestIsConnected = isConnected;
            foreach (var _onConnectedChangedCallback in _onConnectedChangedCallbacks)
            {
                _onConnectedChangedCallback(isConnected);
            }
        }

        /// <summary>
        /// Product, SSH key and gateway events carry no data and are not replayed to late
        /// subscribers.
        /// </summary>
        public static void OnProductsUpdated(Action callback)
        {
            _onProductsUpdatedCallbacks.Add(callback);
        }

        public static void EmitProductsUpdated()
        {
            foreach (var _onProductsUpdatedCallback in _onProductsUpdatedCallbacks)
            {
                _onProductsUpdatedCallback();
            }
        }

        public static void OnSshKeysUpdated(Action callback)
        {
            _onSshKeysUpdatedCallbacks.Add(callback);
        }

        public static void EmitSshKeysUpdated()
        {
            foreach (var _onSshKeysUpdatedCallback in _onSshKeysUpdatedCallbacks)
            {
                _onSshKeysUpdatedCallback();
            }
        }

        public static void OnCheckGateway(Action callback)
        {
            _onCheckGatewayCallbacks.Add(callback);
        }

        public static void EmitCheckGateway()
        {
            foreach (var _onCheckGateway in _onCheckGatewayCallbacks)
            {
                _onCheckGateway();
            }
        }
    }
}

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Options page of the plug-in; the host asks it for a control and calls Save when the options
    /// are accepted.
    /// </summary>
    [TypeGuid("{1970958A-04DE-4BA4-8A70-CBB1D601B416}")]
    public class OptionEditor : IOptionEditor
    {
        public string Description
        {
            get
            {
                return Resources.OptionEditor_Description;
            }
        }

        /// <summary>
        /// Same value as the TypeGuid attribute on this class.
        /// </summary>
        public static Guid Guid
        {
            get
            {
                return new Guid("{1970958A-04DE-4BA4-8A70-CBB1D601B416}");
            }
        }

        public Icon LargeIcon
        {
            get
            {
                // The small icon is reused as the large icon.
                return this.SmallIcon;
            }
        }

        public string Name
        {
            get
            {
                return Resources.OptionEditor_Name;
            }
        }

        public OptionRoot OptionRoot
        {
            get
            {
                return OptionRoot.Options;
            }
        }

        public Icon SmallIcon
        {
            get
            {
                // Each call creates a new Icon from a new handle.
                return System.Drawing.Icon.FromHandle(Resources.DeviceIconSmall.GetHicon());
            }
        }

        public Control CreateControl()
        {
            return new Views.OptionControl();
        }

        /// <summary>
        /// The control must be the OptionControl from CreateControl, or the cast throws. After
        /// saving, SSH key subscribers are notified, and the method reports success without
        /// validating anything.
        /// </summary>
        public bool Save(Control control, ref string stMessage, ref Control failedControl)
        {
            ((Views.OptionControl)control).Save();
            MessageService.EmitSshKeysUpdated();
            return true;
        }
    }
}
