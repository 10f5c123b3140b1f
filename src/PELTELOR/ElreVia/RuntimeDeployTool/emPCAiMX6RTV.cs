/*
 * Deploys a visualization package that relies on the TargetVisualization product, on a device
 * recognised by the MAC prefix 00:90:e9 on eth0 or eth1. The TargetVisualization instance is
 * looked up by product name in the main editor and used for most steps. Availability requires both
 * products, while installability, package management and non-installable reasons are taken from
 * it. Install puts its package on first, waits ten seconds, then installs this package. Config
 * lives under /data/etc, and editing goes through TargetVisualizationProperties on a fixed config
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.OptionStorage;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class emPCAiMX6RTV : ProductBase, IGetEditableProperties
    {
        private TargetVisualization RTV;

        public emPCAiMX6RTV(Views.MainEditor mainEditor, string APRoot) : base(APRoot)
        {
            // A temporary TargetVisualization is built only to get its ProductName. RTV is null
            // when the editor has no product of that name or it is not a TargetVisualization.
            RTV = mainEditor.GetProductByName(new TargetVisualization(APRoot).ProductName) as TargetVisualization;
        }

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            return IsEmpc();
        }

        public override string DeliveryPath
        {
            get
            {
                // The delivery folder is the one of the TargetVisualization product.
                return RTV.DeliveryPath;
            }
        }

        public override bool IsExclusiveProduct
        {
            get
            {
                return true;
            }
        }

        public override string SysVActiveIdentifier
        {
            get
            {
                return "elreviacontrol running";
            }
        }

        public override string SysVInactiveIdentifier
        {
            get
            {
                return "elreviacontrol not running";
            }
        }

        public override string Cfg_Directory_Target
        {
            get
            {
                // With Package_Name elreviavisualizationempc this gives
                // /data/etc/elreviavisualizationempc/.
                return "/data/etc/" + Package_Name + "/";
            }
        }

        public override string Cfg_Directory_Target_Legacy
        {
            get
            {
                return "/data/etc/";
            }
        }

        private bool IsEmpc()
        {
            string emPC_mac_prefix = "00:90:e9";

            if (DeviceUtils.GetAdapterMac("eth0").Contains(emPC_mac_prefix))
            {
                return true;
            }

            if (DeviceUtils.GetAdapterMac("eth1").Contains(emPC_mac_prefix))
            {
                return true;
            }

            return false;
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA TargetVisu for emPC-A-iMX6 SL";
            }
        }

        public override string Log_FilenameCmd
        {
            get
            {
                return "cat /data/var/opt/elreviavisualizationempc/elreviavisualization.log";
            }
        }

        public override string Package_Name
        {
            get
            {
                return "elreviavisualizationempc";
            }
        }

        protected override List<InitProcessType> CompatibleInitProcesses
        {
            get
            {
                return new List<InitProcessType> { InitProcessType.Systemd };
            }
        }


        public override bool IsAvailable()
        {
            if (RTV == null)
            {
                return false;
            }
            // Available only when both this product and the TargetVisualization product are
            // available.
            return (base.IsAvailable() && RTV.IsAvailable());
        }

        public override void SetInstallablePackages(DeviceInfo deviceInfo)
        {
            base.SetInstallablePackages(deviceInfo);
            // RTV is only used when it was found, as in SetIsInstallable and IsAvailable.
            if (RTV != null)
            {
                RTV.SetInstallablePackages(deviceInfo);
            }
        }

        public override void SetIsInstallable(DeviceInfo deviceInfo)
        {
            if (RTV == null)
            {
                this.IsInstallable = false;
                return;
            }

            // The init process is set from this device before delegating. IsInstallable,
            // PackageMgmt and the reasons list are then taken over from RTV, and the list is
            // shared as the same reference.
            SetInitProcess(deviceInfo);

            RTV.SetIsInstallable(deviceInfo);
            this.IsInstallable = RTV.IsInstallable;
            this.PackageMgmt = RTV.PackageMgmt;
            this.NonInstallableReasons = RTV.NonInstallableReasons;
        }

        public override bool Install(string version, string arch)
        {
            // Install target visu
            if (!RTV.IsAvailable())
            {
                return false;
            }
            if (!RTV.Install(version, arch))
            {
                return false;
            }

            // 10 * 1000 = 10000 ms, a ten-second pause between the two installs.
            System.Threading.Thread.Sleep(10 * 1000);

            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }

            if (!PrepareInstallDefault())
            {
                return false;
            }

            // Uses the PackageMgmt that SetIsInstallable copied from RTV.
            return PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(Package_Filepath), 3 * 10000);
        }

        public override bool Remove()
        {
            // The result of base.Remove is not used. The TargetVisualization package is then
            // removed through RTV's own PackageMgmt, and true is returned.
            base.Remove();

            RTV.PackageMgmt.DoRemovePackage(RTV.Package_Name);
            return true;
        }

        public object GetEditableProperties(Action<bool> setSaveEnabled)
        {
            TargetVisualizationProperties properties = new TargetVisualizationProperties("/data/etc/elreviavisualizationempc/ELREVIAVisualizationTV.cfg", setSaveEnabled);

            // Null is returned when reading the settings from the fixed config file failed.
            if (properties.readSettingsSuccess)
            {
                return properties;
            }

            return null;
        }

    }
}
