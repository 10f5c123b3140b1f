/*
 * Describes the Safe Control SL product for Linux deployment. It points at its delivery files
 * under the component root, accepts only AMD86 devices, decides whether a device can take the
 * package, and installs it with the device's package manager. SetIsInstallable builds on the base
 * check and adds its own reason when the AMD86 C library is missing. Install runs path setup,
 * preparation and package installation in that order and stops at the first step that fails.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool {
    public class LinuxSafeSL : ProductBase {
        public LinuxSafeSL(string APRoot)
          : base(APRoot) {
            // basepath is rooted at the component root folder, so DeliveryPath resolves to a
            // folder below it.
            string compDir = ComponentManager.Singleton.RootFolder;
            // first get the folder for delivery files.
            basepath = Path.Combine(compDir, "ELREVIA Virtual Safe Control SL");
        }

        public override string DeliveryPath => Path.Combine(basepath, "Delivery", "linuxsafei386");

        public override string SysVActiveIdentifier => "elreviasafecontrol running";

        public override string SysVInactiveIdentifier => "elreviasafecontrol not running";

        protected override List<InitProcessType> CompatibleInitProcesses => new List<InitProcessType>() { InitProcessType.Systemd, InitProcessType.SysV };

        /// <summary>
        /// Only devices whose architecture is AMD86 match.
        /// </summary>
        public override bool IsDeviceMatch(DeviceInfo deviceInfo) {
            return (deviceInfo.DeviceArch == Architecture.AMD86 ||
                   deviceInfo.DeviceArch == Architecture.AMD86);
        }

        public override void SetIsInstallable(DeviceInfo deviceInfo) {
            base.SetIsInstallable(deviceInfo);
            // Without a matching package manager, IsInstallable stays as the base call left it.
            if (!HasMatchingPackageManager) {
                return;
            }

            // An AMD86 (i386) device is installable without further checks. Any other device
            // additionally needs the AMD86 C library, found as libc6 or glibc.
            if (deviceInfo.DeviceArch == Architecture.AMD86) {
                IsInstallable = true;
                return;
            }

            // The package list is refreshed first so that both lookups below see the device's
            // current packages.
            PackageMgmt.RefreshPackageList();
            IsInstallable = (PackageMgmt.FindPackageByName("libc6", Architecture.AMD86) != null) ||
                            (PackageMgmt.FindPackageByName("glibc", Architecture.AMD86) != null);

            if (!IsInstallable) {
                NonInstallableReasons.Add(Resources.Info_Missinglibc6);
            }
        }

        public override string ProductName => "ELREVIA Safe Control SL";

        public override string Package_Name => "elreviasafecontrol";

        public override bool Install(string version, string arch) {
            if (!SetPackageFilepathDefault(version))
                return false;


            if (!PrepareInstallDefault())
                return false;

            // The package is addressed by its file name inside the device package directory, and
            // 30000 is passed as the time limit.
            bool success = PackageMgmt.DoInstallPackage(Device.DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000);
            if (success)
                MessageService.EmitCheckGateway();
            return success;
        }
    }
}
