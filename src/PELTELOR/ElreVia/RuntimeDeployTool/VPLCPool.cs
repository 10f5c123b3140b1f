/*
 * Keeps one static, process-wide view of the virtual PLC containers on the connected Linux device,
 * and runs operations on them through a single VirtualControlClient. OnConnectedChanged builds
 * that client from DeviceManager's connection data, or disposes it and clears the cached state.
 * OnDeviceInfoUpdated uploads the Python API script, and CanExecuteVplc allows operations only
 * after that upload has succeeded. Update refreshes the shared caches in a fixed order: instances,
 * then their configurations, then images and network adapters. Each guarded operation sets
 * VPLCSync.IsUpdateInProgress as a busy flag, waits for the client's task and reports errors
 * through UpdateMessage. On connection or unexpected errors it usually calls
 * DeviceManager.Disconnect, and it clears the flag before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using ELREVIA.VirtualPlcCommunicator;
using Renci.SshNet.Common;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// All members are static, so there is one shared pool per process. Callers read the public
    /// dictionaries and lists directly once Update has filled them.
    /// </summary>
    public sealed class VPLCPool
    {
        // Client (network connection)
        private static VirtualControlClient vcClient;
        /// <summary>
        /// Assigned on each connect and read by Host. It stays null until the first connect, so
        /// reading Host before then throws.
        /// </summary>
        private static ClientConfiguration vcClientConfig;

        // Instances
        public static Dictionary<string, Instance> DictInstances = new Dictionary<string, Instance>();
        /// <summary>
        /// Rebuilt by UpdateInstanceConfigList with one entry per key of DictInstances, so after an
        /// Update its keys are a subset of those keys. Both dictionaries are replaced with new
        /// objects on refresh, so a caller that keeps an old reference sees stale data.
        /// </summary>
        public static Dictionary<string, InstanceConfig> DictInstanceConfig = new Dictionary<string, InstanceConfig>();

        // Adapters and containers
        public static Dictionary<string, NetworkAdapter> Adapters;
        /// <summary>
        /// Rebuilt from the device's image list by UpdateImageList. RemoveUnusedImages compares it
        /// against the images that the configurations name.
        /// </summary>
        public static List<Image> InstalledImages = new List<Image>();
        /// <summary>
        /// True only after the API script was uploaded with exit code 0. While it is false,
        /// CanExecuteVplc returns false, which blocks every guarded operation.
        /// </summary>
        public static bool HasApiFile = false;

        public static void Init()
        {
            // Until these handlers are registered, no client is created on connect and the API
            // script is never uploaded.
            MessageService.OnConnectedChanged(OnConnectedChanged);
            MessageService.OnDeviceInfoUpdated(OnDeviceInfoUpdated);
        }

        /// <summary>
        /// Returns the names of instances whose configured image equals the image's
        /// ImageNameInConfig, in DictInstanceConfig enumeration order. The list is empty if no
        /// configuration uses the image or none have been read yet.
        /// </summary>
        public static List<string> ContainersWithImage(Image image)
        {
            List<string> result = new List<string>();
            foreach (var kp in DictInstanceConfig)
            {
                // An exact string comparison, so names that differ only in case or suffix do not
                // match.
                if (image.ImageNameInConfig == kp.Value.Image)
                {
                    result.Add(kp.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// Uploads the API script by SCP only if it exists under the local install root. The path
        /// checked here must match the one in UploadVirtualApiCmd, or the check and the upload
        /// refer to different files. The result is both returned and stored in HasApiFile.
        /// </summary>
        private static bool DeployApiFile()
        {
            var rootFolder = ComponentManager.Singleton.RootFolder;
            if (!File.Exists(Path.Combine(rootFolder, "ELREVIA Virtual Control for Linux SL", "Delivery", "virtuallinux", "VirtualControlAPI.py")))
            {
                HasApiFile = false;
                return false;
            }
            // The property builds a new command on every read, so this one object is kept and
            // passed to ExecuteCommands, and its Exitcode is read afterwards.
            RemoteCommand cmd = UploadVirtualApiCmd;
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { cmd });
            // A non-zero exit code shows a warning and leaves HasApiFile false, so later
            // operations stay blocked until another device-info update uploads the script.
            if (cmd.Exitcode != 0)
            {
                UpdateMessage.ShowMessage(Resources.Error_TransferApi, Severity.Warning);
                HasApiFile = false;
                return false;
            }
            HasApiFile = true;
            return true;
        }

        public static string GetApiVersion()
        {
            // Returns "" both when operations are blocked and on any error, so an empty result
            // cannot be told apart from either case.
            if (!CanExecuteVplc()) return "";

            // Held busy during the call so that other guarded operations return early. The try
            // path clears it before returning, and the catch paths clear it after their handlers.
            VPLCSync.IsUpdateInProgress = true;
            try
            {
                var apiTask = vcClient.GetApiVersion();
                var version = AsyncHelper.AwaitMessageLoop(apiTask);
                VPLCSync.IsUpdateInProgress = false;
                // Strips control characters, so a reply of "2.1.0\r\n" becomes "2.1.0".
                return new string(version.Where(ch => !char.IsControl(ch)).ToArray());
            }
            catch (SshException ex)
            {
                // In SSH.NET, connection and timeout failures derive from SshException, so any of
                // them ends up here and drops the device connection.
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                // Other errors only show the message and keep the connection, unlike most methods
                // in this class.
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
            }
            VPLCSync.IsUpdateInProgress = false;
            return "";
        }

        public static string Host => vcClientConfig.Host;

        public static Task<Dictionary<string, NetworkAdapter>> ListNetworkAdaptersAsync()
        {
            // Returns the client's task directly, without CanExecuteVplc, the busy flag or any
            // error handling. The caller must await it and handle failures, and a connect must
            // already have created vcClient.
            return vcClient.ListNetworkAdaptersAsync();
        }

        // Events

        public static void OnDeviceInfoUpdated(DeviceInfo deviceInfo)
        {
            // The upload runs after each device-info update, but only while connected and when the
            // device reports Python, since the uploaded script is a Python file.
            if (!DeviceManager.IsConnected) return;
            if (!DeviceManager.DeviceInfo.HasPython) return;
            DeployApiFile();
        }

        public static void OnConnectedChanged(bool isConnected)
        {
            // On disconnect the client is disposed and all cached instance state is dropped. The
            // busy flag is also cleared, so the next connection does not start out blocked.
            if (!isConnected)
            {
                vcClient?.Dispose();
                DictInstanceConfig.Clear();
                DictInstances.Clear();
                HasApiFile = false;
                VPLCSync.IsUpdateInProgress = false;
                return;
            }

            // SudoRequired and ToolPath "~" are fixed. Host, port and credentials are taken from
            // DeviceManager at the moment of connecting.
            vcClientConfig = new ClientConfiguration
            {
                Host = DeviceManager.Host,
                Port = DeviceManager.Port,
                Username = DeviceManager.Username,
                Password = DeviceManager.Password,
                SudoRequired = true,
                ToolPath = "~",
            };

            // The client is given DeviceManager's existing SSH and SCP clients rather than
            // connection settings alone.
            vcClient = new VirtualControlClient(
                vcClientConfig,
                DeviceManager.SshClient,
                DeviceManager.ScpClient,
                true,
                VirtualControl.KeyFiles
            );
        }

        // Checks

        public static bool CanExecuteVplc()
        {
            // Operations need Python, a container engine and the uploaded API script on the
            // device.
            if (!DeviceManager.DeviceInfo.HasPython ||
                DeviceManager.DeviceInfo.ContainerEngine == ContainerEngine.None ||
                !HasApiFile)
            {
                return false;
            }

            // When the device is capable, the result depends only on the busy flag. Every method
            // that sets the flag must therefore clear it on every path, or all later operations
            // stay blocked.
            return !VPLCSync.IsUpdateInProgress;
        }

        // Data

        public static object GetEditableProperties(string instanceName,
            Action<bool> setSaveEnabled)
        {
            // The name must be present in DictInstanceConfig. Otherwise GetInstanceConfigByName
            // returns null and reading ProductType throws. Gateway instances get
            // VirtualEdgeProperties; every other product type gets VirtualControlProperties.
            var product = GetInstanceConfigByName(instanceName).ProductType;

            if (product == ProductType.Gateway)
            {
                return new VirtualEdgeProperties(instanceName, setSaveEnabled);
            }

            return new VirtualControlProperties(instanceName, setSaveEnabled);
        }

        public static bool RemoveImage(string imageIdentifier, string version)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // Reads the image list live from the device rather than from InstalledImages, so
                // the key matches what the device holds right now.
                var listTask = vcClient.ListImagesAsync();
                AsyncHelper.AwaitMessageLoop(listTask);

                // Matches by substring: the first listed key containing both the identifier and
                // the version is chosen. If no key matches, First throws, and the general handler
                // shows the error and disconnects.
                var image = listTask.Result
                    .Where(kvp => kvp.Key.Contains(imageIdentifier) && kvp.Key.Contains(version))
                    .First();

                // Only that one key is deleted, even if other keys would also have matched.
                AsyncHelper.AwaitMessageLoop(vcClient.DeleteImagesAsync(new[] { image.Key }));
                UpdateMessage.ShowMessage(Resources.Success_DeleteImage, Severity.Information);

                VPLCSync.IsUpdateInProgress = false;
                return true;
            }
            catch (SshConnectionException)
            {
                UpdateMessage.ShowMessage(Resources.Deploy_Connection_Error, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
            return false;
        }

        public static bool RemoveUnusedImages()
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // Both queries are lazy and are evaluated once, at ToArray. Example:
                // InstalledImages has names A and B and the configurations use only A, so B is
                // deleted. The result depends on InstalledImages and DictInstanceConfig as left by
                // the last Update.
                var usedImages = DictInstanceConfig.Select(kvp => kvp.Value.Image);
                var unusedImageNames = InstalledImages.Select(img => img.ImageNameInConfig)
                                                      .Where(imageInConfig => !usedImages.Contains(imageInConfig));
                AsyncHelper.AwaitMessageLoop(vcClient.DeleteImagesAsync(unusedImageNames.ToArray()));

                VPLCSync.IsUpdateInProgress = false;
                return true;
            }
            catch (SshConnectionException)
            {
                UpdateMessage.ShowMessage(Resources.Deploy_Connection_Error, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
            return false;
        }

        public static bool SaveInstanceConfig(string instanceName, InstanceConfig instanceConfig)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // Sends the configuration for one instance. DictInstanceConfig is not changed here
                // and reflects the new values only after the next Update.
                AsyncHelper.AwaitMessageLoop(vcClient.ConfigureInstanceAsync(instanceName, instanceConfig), throwExceptions: true);
                VPLCSync.IsUpdateInProgress = false;
                return true;
            }
            catch (SshException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception e)
            {
                UpdateMessage.ShowMessage(e.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
            return false;
        }

        public static InstanceConfig GetInstanceConfigByName(string instancename)
        {
            // Returns null for an unknown name instead of throwing. Start hands this method to
            // StartInstanceUtils as its lookup.
            if (DictInstanceConfig.ContainsKey(instancename))
                return DictInstanceConfig[instancename];
            return null;
        }

        public static Instance GetInstanceByName(string instancename)
        {
            // Returns null for an unknown name instead of throwing.
            if (DictInstances.ContainsKey(instancename))
                return DictInstances[instancename];
            return null;
        }

        /// <summary>
        /// For an unknown name the result is "". For example, instance "plc1" of type Runtime gives
        /// /var/opt/elreviavcontrol/instances/plc1/data/elreviacontrol/elreviacontrol.log.
        /// </summary>
        public static string GetProductLogPathByInstanceName(string instancename)
        {
            // Looks the name up in DictInstances, not in the configurations. Runtime and any
            // product type not listed below both map to the elreviacontrol folder.
            var instance = GetInstanceByName(instancename);
            if (instance != null)
            {
                var product = "";
                switch (instance.ProductType)
                {
                    case ProductType.Gateway:
                        product = "elreviaedge";
                        break;
                    case ProductType.SafetyRuntime:
                        product = "elreviasafecontrol";
                        break;
                    case ProductType.SafetyTimeprovider:
                        product = "elreviasafetimeprovider";
                        break;
                    case ProductType.Runtime:
                    default:
                        product = "elreviacontrol";
                        break;
                }
                return $"/var/opt/elreviavcontrol/instances/{instancename}/data/{product}/{product}.log";
            }
            return "";
        }

        public static bool Start(List<string> instances)
        {
            if (!CanExecuteVplc()) return false;
            // Set before the dependency checks, so every early return below must clear it.
            VPLCSync.IsUpdateInProgress = true;

            // Check for circular dependencies
            if (StartInstanceUtils.CheckForCircularDependencies(instances,
                GetInstanceConfigByName))
            {
                VPLCSync.IsUpdateInProgress = false;
                UpdateMessage.ShowMessage(Resources.Error_VPLCCircularDependency, Severity.Error);
                return false;
            }
            bool solved;
            string unresolvedInstanceName;
            // The resolved order can have a different number of names than the selection; the
            // check below asks the user in that case.
            var startOrder = StartInstanceUtils.GetInstancesStartOrder(instances,
                GetInstanceConfigByName, out solved, out unresolvedInstanceName);
            if (!solved)
            {
                VPLCSync.IsUpdateInProgress = false;
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ResolveDependency, unresolvedInstanceName), Severity.Warning);
                return false;
            }
            // The user is asked only when the order's count differs from the selection's and not
            // every known instance is selected. Example: selecting 1 of 3 instances with a 2-name
            // order prompts; selecting all 3 never prompts. Answering No aborts before anything
            // starts.
            bool allConfigsSelected = instances.Count() == DictInstances.Count();
            if (startOrder.Count() != instances.Count() && !allConfigsSelected)
            {
                if (GeneralUtils.ShowWarningMessage(
                    Resources.Warning_StartDependenciesTitle,
                    string.Format(Resources.Warning_StartDependenciesMessage, string.Join(", ", startOrder)),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
            }
            UpdateMessage.ShowMessage("Resolved dependencies, starting instances in the following order: " + string.Join(", ", startOrder), Severity.Information);

            // Consistency check
            foreach (string i in startOrder)
            {
                // Every name in the order must have a configuration. A single unknown name aborts
                // before any instance is started.
                if (!DictInstanceConfig.ContainsKey(i))
                {
                    UpdateMessage.ShowMessage("Trying to start instance " + i + " but no instance with this name is known. Abort.", Severity.Error);
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
            }

            // Start instances
            foreach (string i in startOrder)
            {
                // Instances start one at a time in the resolved order. The first failure returns
                // false, and instances already started keep running.
                try
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_Starting_Instance, i), Severity.Information);

                    AsyncHelper.AwaitMessageLoop(vcClient.StartInstancesAsync(new[] { i }), throwExceptions: true);
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Run_Successful, i), Severity.Information);
                }
                catch (SshConnectionException ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
                catch (SshOperationTimeoutException)
                {
                    // A timeout is handled like a lost connection and also disconnects.
                    UpdateMessage.ShowMessage("Command timed out", Severity.Error);
                    DeviceManager.Disconnect();
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
                catch (VirtualApiException ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    MainEditor.PrintVirtualApiException(ex);
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
                catch (Exception ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool StopAll()
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // All instances are stopped with one remote call rather than one call per
                // instance.
                UpdateMessage.ShowMessage(Resources.Info_StopAllInstances, Severity.Information);

                AsyncHelper.AwaitMessageLoop(vcClient.StopAllInstancesAsync(),
                    throwExceptions: true);

                VPLCSync.IsUpdateInProgress = false;
                return true;
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (SshOperationTimeoutException)
            {
                UpdateMessage.ShowMessage("Command timed out", Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
            return false;
        }

        public static bool Stop(string instance)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_Stopping_Instance, instance), Severity.Information);

                // Only the named instance is stopped. Nothing here checks whether other instances
                // depend on it; InstanceIsDependency is a separate call.
                AsyncHelper.AwaitMessageLoop(vcClient.StopInstancesAsync(new[] { instance }),
                                             throwExceptions: true);

                UpdateMessage.ShowMessage(string.Format(Resources.Instance_Stop_Successful, instance), Severity.Information);
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (SshOperationTimeoutException)
            {
                UpdateMessage.ShowMessage("Command timed out", Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                // Unlike StopAll, an unexpected error here only shows the message and keeps the
                // connection open.
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool InstanceIsDependency(string instance, out string dependants)
        {
            dependants = "";
            // Scans every configuration's Dependencies for the exact name. Example: if b and c
            // both list a, the call for "a" returns true with dependants "b, c" in dictionary
            // order. Otherwise dependants stays "".
            if (DictInstanceConfig.Where(kvp => kvp.Value.Dependencies.Contains(instance)).Count() <= 0)
            {
                return false;
            }
            dependants = string.Join(", ", DictInstanceConfig.Where(kvp => kvp.Value.Dependencies.Contains(instance)).Select(kvp => kvp.Key));
            return true;
        }

        public static bool DeleteInstances(string[] instanceNames)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            // Deletes one instance per remote call so that progress is reported per name. The
            // first failure stops the loop, and earlier deletions remain. An empty array passes
            // straight through and returns true.
            foreach (var name in instanceNames)
            {
                try
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Deleting, name), Severity.Information);
                    AsyncHelper.AwaitMessageLoop(vcClient.DeleteInstancesAsync(new[] { name }),
                        throwExceptions: true);
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Delete_Successful, name), Severity.Information);
                }
                catch (SshConnectionException ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
                catch (VirtualApiException ex)
                {
                    // For API errors, the detailed exception is printed and a per-name failure
                    // message is shown instead of the raw exception text.
                    MainEditor.PrintVirtualApiException(ex);
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Delete_Failed, name), Severity.Error);
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
                catch (Exception ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    VPLCSync.IsUpdateInProgress = false;
                    return false;
                }
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool DuplicateInstance(string instancename, string newinstancename)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Instance_Duplicating, instancename), Severity.Information);

                // Copies the instance on the device under the new name. The local dictionaries are
                // not refreshed here.
                AsyncHelper.AwaitMessageLoop(
                    vcClient.DuplicateInstanceAsync(instancename, newinstancename),
                    throwExceptions: true
                );
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;

            return true;
        }

        public static bool ImportInstance(string instancename, string archivefilename)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Instance_Importing, instancename), Severity.Information);

                // FileMode.Open requires the archive to exist. A missing file throws, and the
                // general handler shows the message and disconnects.
                using (var fs = new FileStream(archivefilename, FileMode.Open))
                {
                    AsyncHelper.AwaitMessageLoop(vcClient.ImportInstanceFromFileAsync(instancename, fs));
                }
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool ExportInstance(string instancename, string archivefilename)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Instance_Exporting, instancename), Severity.Information);
                // FileMode.Create replaces any existing file, and the file is created before the
                // remote export starts, so a failed export leaves an empty or partly written file.
                using (var fs = new FileStream(archivefilename, FileMode.Create))
                {
                    AsyncHelper.AwaitMessageLoop(vcClient.ExportInstanceToFileAsync(instancename, fs));
                }
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool ImageAvailableOnArch(Architecture arch, Image image)
        {
            // AMD64 and ARM64 images need the same device architecture. ARM32 images also run on
            // ARM64, and AMD86 images also run on a device reporting None. Example: an ARM32 image
            // on ARM64 gives true, and an AMD64 image on AMD86 gives false. A None image matches
            // only None.
            switch (image.Architecture)
            {
                case Architecture.AMD64:
                    return arch == Architecture.AMD64;
                case Architecture.AMD86:
                    return arch == Architecture.None || arch == Architecture.AMD86;
                case Architecture.ARM64:
                    return arch == Architecture.ARM64;
                case Architecture.ARM32:
                    return arch == Architecture.ARM64 || arch == Architecture.ARM32;
                case Architecture.None:
                default:
                    return image.Architecture == arch;
            }
        }

        public static List<string> GetDependencies(Instance instance)
        {
            // Find out which instance name belongs to the instance
            var name = "";

            // Finds the instance's name by comparing each DictInstances value with ==, so the
            // argument should come from the current dictionary. An object from an earlier refresh
            // may not be found.
            foreach (var instN in DictInstances)
            {
                if (instN.Value == instance)
                {
                    name = instN.Key;
                    break;
                }
            }

            if (name == "")
            {
                // Each of the three failure cases shows a warning and returns a new empty list,
                // never null.
                UpdateMessage.ShowMessage("No instance found to get dependencies from", Severity.Warning);
                return new List<string>();
            }

            // Now fill the dependencies
            if (DictInstanceConfig.Count == 0)
            {
                UpdateMessage.ShowMessage("No instance configs found", Severity.Warning);
                return new List<string>();
            }
            if (DictInstanceConfig.Where(kvp => kvp.Key == name).Count() == 0)
            {
                UpdateMessage.ShowMessage("No matching config found", Severity.Warning);
                return new List<string>();
            }
            return DictInstanceConfig.Where(kvp => kvp.Key == name).First().Value.Dependencies;
        }

        public static void Update()
        {
            // Order matters: UpdateInstanceConfigList reads the keys of the DictInstances that
            // UpdateInstanceList has just built. Each step rechecks CanExecuteVplc itself and
            // returns early when it fails.
            if (!CanExecuteVplc()) return;
            UpdateInstanceList();
            UpdateInstanceConfigList();
            UpdateImageList();
            UpdateNetworkAdapters();
        }

        private static void UpdateNetworkAdapters()
        {
            if (!CanExecuteVplc()) return;
            VPLCSync.IsUpdateInProgress = true;
            // Reset first, so a failed read leaves an empty dictionary instead of the previous
            // adapters.
            Adapters = new Dictionary<string, NetworkAdapter>();
            try
            {
                var taskListAdapters = vcClient.ListNetworkAdaptersAsync();
                AsyncHelper.AwaitMessageLoop(taskListAdapters);
                Adapters = taskListAdapters.Result;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ReadingImages, ex.Message), Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
        }

        private static void UpdateImageList()
        {
            if (!CanExecuteVplc()) return;
            // Reset the list of installed images before reading them again
            InstalledImages = new List<Image>();
            // InstalledImages has already been emptied at this point, so an early return here
            // leaves the list empty.
            if (VPLCSync.IsUpdateInProgress) return;
            VPLCSync.IsUpdateInProgress = true;
            try
            {
                var taskListImages = vcClient.ListImagesAsync();
                AsyncHelper.AwaitMessageLoop(taskListImages);

                foreach (var img in taskListImages.Result)
                {
                    string arch;
                    // arm64 is tested before arm because "arm64" also contains "arm", and a key
                    // with none of the markers is taken as amd64. Example: image "vc" with tag
                    // "1.0" and a key containing "arm64" gives the name "vc_1.0_arm64".
                    if (img.Key.Contains("arm64")) arch = "arm64";
                    else if (img.Key.Contains("arm")) arch = "arm";
                    else if (img.Key.Contains("i386")) arch = "i386";
                    else arch = "amd64";

                    // Entries whose composed name does not parse are skipped without any message.
                    if (Image.ParseImageFile(img.Value.Image + "_" + img.Value.Tag + "_" + arch, out ParsedImageName name))
                    {
                        InstalledImages.Add(new Image(name, "", img.Key));
                    }
                }
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ReadingImages, ex.Message), Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
        }

        private static void UpdateInstanceList()
        {
            if (!CanExecuteVplc()) return;
            VPLCSync.IsUpdateInProgress = true;
            // Replaced before the call, so a failure leaves an empty dictionary rather than the
            // old instances.
            DictInstances = new Dictionary<string, Instance>();

            try
            {
                DictInstances = AsyncHelper.AwaitMessageLoop(vcClient.GetInstancesAsync());
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
        }

        private static void UpdateInstanceConfigList()
        {
            if (!CanExecuteVplc()) return;
            VPLCSync.IsUpdateInProgress = true;
            // Starts from an empty dictionary and reads one configuration per instance. The first
            // error ends the loop, leaving only the configurations read so far.
            DictInstanceConfig = new Dictionary<string, InstanceConfig>();

            foreach (var key in DictInstances.Keys)
            {
                try
                {
                    var ic = AsyncHelper.AwaitMessageLoop(
                        vcClient.GetConfigurationAsync(key));

                    DictInstanceConfig.Add(key, ic);
                }
                catch (SshConnectionException ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    break;
                }
                catch (VirtualApiException ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    MainEditor.PrintVirtualApiException(ex);
                    break;
                }
                catch (Exception ex)
                {
                    UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                    DeviceManager.Disconnect();
                    break;
                }
            }

            VPLCSync.IsUpdateInProgress = false;
        }

        public static bool AddInstance(string name, Image image, ProductType productType)
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // Adding takes three remote steps: create the instance, read back its
                // configuration, then set the image and write the configuration back. If a later
                // step fails, the created instance stays on the device without that image setting.
                AsyncHelper.AwaitMessageLoop(vcClient.AddInstanceAsync(name, productType),
                    throwExceptions: true);
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }

            InstanceConfig instanceConfig;
            try
            {
                instanceConfig = AsyncHelper.AwaitMessageLoop(
                    vcClient.GetConfigurationAsync(name));
                // Only the image name comes from the Image argument. The rest of the configuration
                // is what the device returned for the new instance.
                instanceConfig.Image = image.ImageNameInConfig;
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }

            // Apply the configuration with the image name
            try
            {
                AsyncHelper.AwaitMessageLoop(vcClient.ConfigureInstanceAsync(name, instanceConfig), throwExceptions: true);
                UpdateMessage.ShowMessage(string.Format(Resources.Info_AddedNewInstance, name), Severity.Information);
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        public static bool Purge()
        {
            if (!CanExecuteVplc()) return false;

            VPLCSync.IsUpdateInProgress = true;
            try
            {
                // After the reset, DictInstances, DictInstanceConfig and InstalledImages keep
                // their old contents until the next Update.
                AsyncHelper.AwaitMessageLoop(vcClient.FactoryResetAsync(), throwExceptions: true);
                UpdateMessage.ShowMessage(Resources.Purge_Successful, Severity.Information);
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                VPLCSync.IsUpdateInProgress = false;
                DeviceManager.Disconnect();
                return false;
            }
            VPLCSync.IsUpdateInProgress = false;
            return true;
        }

        /// <summary>
        /// Builds a new SCP upload command on each read, which is why DeployApiFile keeps its own
        /// reference before checking Exitcode. The destination is the bare file name with no
        /// folder.
        /// </summary>
        private static RemoteCommand UploadVirtualApiCmd
        {
            get
            {
                string rootFolder = ComponentManager.Singleton.RootFolder;
                string srcPath = Path.Combine(rootFolder, @"ELREVIA Virtual Control for Linux SL", "Delivery", "virtuallinux", "VirtualControlAPI.py");

                return new RemoteCommand()
                {
                    CmdType = ConnectionType.SCP,
                    SCPTransfer = RemoteCommand.SCPType.Upload,
                    Description = Resources.Info_UploadingApi,
                    SCPSourceFilePath = srcPath,
                    SCPDestinationFilePath = "VirtualControlAPI.py",
                    ExpectedExitValue = 0,
                };
            }
        }
    }
}
