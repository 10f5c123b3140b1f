/*
 * Represents the Virtual Control runtime as a container product that can be deployed: it finds
 * image archives under the delivery folder, filters them by the device's container architecture,
 * and imports a chosen archive onto the device over SSH. The usual order is IsAvailable to fill
 * AvailableImages, then SetIsInstallable, which resets InstallableImages and records reasons not
 * to install, then SetInstallablePackages to refill InstallableImages, and last Install, which
 * picks from that list. A VirtualControlClient is built when device info arrives on a live
 * connection and is disposed when the connection drops. The subclasses change only the product
 * name, the type and the two identifiers used to find archives and installed images.
 */
using ELREVIA.VirtualPlcCommunicator;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using Renci.SshNet.Common;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class VirtualControl : ProductBase
    {
        /// <summary>
        /// Each instance registers both handlers with MessageService, so every product object that
        /// is built reacts to connection and device-info messages on its own.
        /// </summary>
        public VirtualControl(String APRoot) : base(APRoot)
        {
            MessageService.OnConnectedChanged(OnConnectedChanged);
            MessageService.OnDeviceInfoUpdated(OnDeviceInfoUpdated);
        }

        #region fields
        /// <summary>
        /// Built anew in OnDeviceInfoUpdated and disposed in OnConnectedChanged on disconnect, so
        /// Install depends on device info having arrived after the last connect.
        /// </summary>
        private VirtualControlClient vcClient;
        private ClientConfiguration vcClientConfig;
        /// <summary>
        /// Static, so one set of key files is handed to the client of every product instance.
        /// </summary>
        public static PrivateKeyFile[] KeyFiles;
        /// <summary>
        /// AvailableImages is filled by IsAvailable, InstallableImages by SetIsInstallable plus
        /// SetInstallablePackages, and InstalledImages by SetInstalledStatusAndVersion.
        /// </summary>
        public List<Image> AvailableImages { get; private set; } = new List<Image>();
        public List<Image> InstallableImages { get; private set; } = new List<Image>();
        public List<Image> InstalledImages { get; private set; } = new List<Image>();
        #endregion

        #region Virtual Control Properties
        public override String ProductName 
        { 
            get 
            { 
                return "ELREVIA Virtual Control for Linux SL"; 
            }
        }

        public virtual ProductType ProductType
        {
            get
            {
                return ProductType.Runtime;
            }
        }

        /// <summary>
        /// Identifier of Containers for this product as found on the device.
        /// </summary>
        public virtual String InstalledImageIdentifier
        {
            get
            {
                return StringConstants.VirtualRuntimeImageIdentifier;
            }
        }

        /// <summary>
        /// Identifier of Dockerfiles found in Package folder decide if this is a Runtime, Edge, SafetyRuntime, or SafetiyTimeprovider Image.
        /// </summary>
        protected virtual String DockerfileIdentifier
        {
            get
            {
                return "Docker_elreviacontrol_virtuallinux*.tar.gz";
            }
        }
        #endregion

        private void OnConnectedChanged(bool isConnected)
        {
            // On connect nothing is built here, because the client waits for OnDeviceInfoUpdated.
            // On disconnect the installed list is emptied and the client disposed.
            if(isConnected)
            {
                return;
            }
            this.InstalledImages = new List<Image>();
            vcClient?.Dispose();
        }

        private void OnDeviceInfoUpdated(DeviceInfo deviceinfo)
        {
            // Without a connection or an API file no client is made, and any earlier client stays
            // in vcClient.
            if(!DeviceManager.IsConnected || !VPLCPool.HasApiFile) 
            { 
                return;
            }
            vcClientConfig = new ClientConfiguration
            {
                Host = DeviceManager.Host,                          //the hostname or ip of the device
                Port = DeviceManager.Port,                                //the ssh port
                Username = DeviceManager.Username,             //username  
                Password = DeviceManager.Password,                  //user password
                SudoRequired = true,                               //elevate rights
                ToolPath = "~"          //file path to place the wrapper tool on remote
            };
            // The client reuses the SSH and SCP clients held by DeviceManager and also receives
            // the shared KeyFiles array.
            vcClient = new VirtualControlClient(vcClientConfig, DeviceManager.SshClient, DeviceManager.ScpClient, true, KeyFiles);
        }
        /// <summary>
        /// Returns true only after the archive is imported. VPLCSync.IsUpdateInProgress is set for
        /// the whole attempt once CanExecuteVplc allows it, and every path after that clears it
        /// again.
        /// </summary>
        public override Boolean Install(String version, String arch)
        {
            if(!VPLCPool.CanExecuteVplc()) { return false; }
            VPLCSync.IsUpdateInProgress = true;
            // Version and architecture must both match, so a version offered only for another
            // architecture yields null and the warning below. The arch string is turned into the
            // enum by DeviceUtils.StringToArch.
            var imgToInstall = this.InstallableImages.Find(img => img.Version == version && img.Architecture == DeviceUtils.StringToArch(arch));

            if(imgToInstall == null)
            {
                UpdateMessage.ShowMessage(String.Format(Resources.Error_PkgSelectedNotFound, version), Severity.Warning);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }
            // The path came from the folder scan in IsAvailable, so the file may have gone since
            // then; this check catches that before a stream is opened.
            if(!File.Exists(imgToInstall.FilePath))
            {
                UpdateMessage.ShowMessage(String.Format(Resources.Error_PkgSelectedNotFound, imgToInstall.FilePath), Severity.Warning);
                VPLCSync.IsUpdateInProgress = false;
                return false;
            }

            try
            {
                // The stream stays open until the import passed to AsyncHelper.AwaitMessageLoop
                // has returned, and then the using block closes it.
                using(FileStream fs = File.OpenRead(imgToInstall.FilePath))
                {
                    AsyncHelper.AwaitMessageLoop(this.vcClient.ImportImageFromFileAsync(fs), null, null, true);
                }
                UpdateMessage.ShowMessage(String.Format(Resources.Success_TransferImage, imgToInstall.PackageName), Severity.Information);
                VPLCSync.IsUpdateInProgress = false;
                return true;
            }
            catch(SshConnectionException)
            {
                // A lost SSH connection ends the device session through DeviceManager.Disconnect.
                UpdateMessage.ShowMessage(Resources.Deploy_Connection_Error, Severity.Error);
                DeviceManager.Disconnect();
            }
            catch(VirtualApiException ex)
            {
                // Errors reported by the virtual API are shown and printed, but the connection is
                // kept.
                UpdateMessage.ShowMessage(ex.Message, Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch(Exception ex)
            {
                // Any other failure is shown with its message and also disconnects the device.
                UpdateMessage.ShowMessage(String.Format(Resources.Error_ImportImage, ex.Message), Severity.Error);
                DeviceManager.Disconnect();
            }
            VPLCSync.IsUpdateInProgress = false;
            return false;
        }

        public override Boolean Remove()
        {
            return false;
        }

        public override Boolean IsInstalled(out List<String> installedVersions)
        {
            // This overload always yields an empty list and false; SetInstalledStatusAndVersion
            // uses the Image overload below instead.
            installedVersions = new List<String>();
            installedVersions.Clear();
            return false;
        }

        public Boolean IsInstalled(out List<Image> installedImages)
        {
            installedImages = new List<Image>();
            foreach(Image img in VPLCPool.InstalledImages)
            {
                // Images are matched by a substring test of ProductName against
                // InstalledImageIdentifier, so each subclass sees only its own images. Images
                // without a product name are skipped.
                if(!String.IsNullOrEmpty(img.ProductName) && img.ProductName.Contains(InstalledImageIdentifier))
                {
                    installedImages.Add(img);
                }
            }
            return installedImages.Count() > 0;
        }

        public override Boolean IsAvailable()
        {
            // When the folder is missing, false is returned before AvailableImages is replaced, so
            // its earlier contents remain.
            if(!Directory.Exists(DeliveryPath))
            {
                return false;
            }
            this.AvailableImages = new List<Image>();
            // DockerfileIdentifier is a wildcard search pattern applied through all subfolders.
            // Files that match the pattern but fail Image.ParseImageFile are left out.
            foreach(String item in Directory.EnumerateFiles(DeliveryPath, this.DockerfileIdentifier, SearchOption.AllDirectories))
            {
                if(Image.ParseImageFile(item, out ParsedImageName parsedImageName))
                {
                    Image img = new Image(parsedImageName, item, "");
                    this.AvailableImages.Add(img);
                }
            }
            return AvailableImages.Count > 0;
        }

        public override void SetIsInstallable(DeviceInfo deviceInfo)
        {
            // The reasons, the installable list and the flag are reset first, so results from an
            // earlier device do not carry over. InstallableImages is refilled only by
            // SetInstallablePackages.
            this.NonInstallableReasons = new List<String>();
            this.InstallableImages = new List<Image>();
            this.IsInstallable = true;
            if(!deviceInfo.HasPython)
            {
                this.IsInstallable = false;
                this.NonInstallableReasons.Add(String.Format(Resources.Info_PythonVersion, DeviceManager.MinPythonVersion));
            }
            if(deviceInfo.ContainerEngine == ContainerEngine.None)
            {
                this.IsInstallable = false;
                this.NonInstallableReasons.Add(Resources.Info_DockerPodmanMissing);
            }
            // Tested only when an engine exists, so a device missing both Python and an engine
            // gets two reasons, not three.
            if(deviceInfo.ContainerEngine != ContainerEngine.None && !AvailableImages.Any(img => VPLCPool.ImageAvailableOnArch(deviceInfo.ContainerArch, img)))
            {
                this.IsInstallable = false;
                this.NonInstallableReasons.Add(Resources.Info_NoMatchingImage);
            }
        }

        public override void SetInstallablePackages(DeviceInfo deviceInfo)
        {
            // Adds to the list without clearing it, so it must follow SetIsInstallable each time
            // or images appear twice.
            foreach(Image img in AvailableImages)
            {
                if(VPLCPool.ImageAvailableOnArch(deviceInfo.ContainerArch, img))
                {
                    this.InstallableImages.Add(img);
                }
            }
        }

        public override List<String> InstalledVersions 
        { 
            get
            {
                return this.InstalledImages.Select(img => img.Version).ToList();
            }
        }
        public override List<String> AvailableVersions 
        {
            get
            {
                // Offered versions come from InstallableImages, not AvailableImages, so the list
                // is empty until SetInstallablePackages has run.
                return this.InstallableImages.Select(img => img.Version).ToList();
            }
        }

        public override void SetPackageTypeAndManagement(DeviceInfo deviceInfo) { }
        public override void SetInstalledStatusAndVersion() 
        {
            // Replaces InstalledImages with the images in VPLCPool that match this product.
            this.IsInstalledOnDevice = IsInstalled(out List<Image> installedImages);
            this.InstalledImages = installedImages;
        }

    }
}
