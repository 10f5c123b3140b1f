/*
 * Describes the Safe Timeprovider SL product for Linux deployment, with its delivery files in its
 * own subfolder of the Safe Control SL folder. It accepts only AMD86 devices. It is installable
 * when the base check finds a matching package manager and the device has Python. It installs with
 * the same three steps as the Safe Control SL product. GetEditableProperties hands out a
 * SafeTimeProviderProperties object that reads and writes the provider's settings on the device.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using System;
using System.Collections.Generic;
using System.IO;

namespace PELTELOR.ElreVia.RuntimeDeployTool {
    public class LinuxSafeTimeproviderSL : ProductBase, IGetEditableProperties {
        public LinuxSafeTimeproviderSL(string APRoot)
          : base(APRoot) {
            string compDir = ComponentManager.Singleton.RootFolder;
            // first get the folder for delivery files.
            basepath = Path.Combine(compDir, "ELREVIA Virtual Safe Control SL");
        }

        public override string DeliveryPath => Path.Combine(basepath, "Delivery", "linuxsafetimeprovider");

        public override string SysVActiveIdentifier => "elreviasafetimeprovider running";

        public override string SysVInactiveIdentifier => "elreviasafetimeprovider not running";

        protected override List<InitProcessType> CompatibleInitProcesses => new List<InitProcessType>() { InitProcessType.Systemd, InitProcessType.SysV };

        public override string ProductName => "ELREVIA Safe Timeprovider SL";

        public override string Package_Name => "elreviasafetimeprovider";

        /// <summary>
        /// Only devices whose architecture is AMD86 match.
        /// </summary>
        public override bool IsDeviceMatch(Device.DeviceInfo deviceInfo) {
            return (deviceInfo.DeviceArch == Device.Architecture.AMD86 ||
                    deviceInfo.DeviceArch == Device.Architecture.AMD86);
        }

        public override void SetIsInstallable(Device.DeviceInfo deviceInfo) {
            base.SetIsInstallable(deviceInfo);
            if (!HasMatchingPackageManager) {
                return;
            }

            // Python is the only extra requirement here; no C library lookup is done.
            IsInstallable = deviceInfo.HasPython;

            if (!IsInstallable) {
                // The reason text is formatted with the minimum Python version taken from
                // DeviceManager.
                NonInstallableReasons.Add(string.Format(Resources.Info_PythonVersion, Device.DeviceManager.MinPythonVersion));
            }
        }

        /// <summary>
        /// Stops at the first failing step; only a successful install emits the gateway check.
        /// </summary>
        public override bool Install(string version, string arch) {
            if (!SetPackageFilepathDefault(version))
                return false;


            if (!PrepareInstallDefault())
                return false;

            bool success = PackageMgmt.DoInstallPackage(Device.DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000);
            if (success)
                MessageService.EmitCheckGateway();
            return success;
        }

        /// <summary>
        /// Each call builds a new properties object, and that object reads the settings from the
        /// device in its constructor.
        /// </summary>
        public object GetEditableProperties(Action<bool> setSaveEnabled) {
            return new SafeTimeProviderProperties(this, setSaveEnabled);
        }


    }
}
