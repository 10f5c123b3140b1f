/*
 * Linux SL variant for ARM devices that takes its packages from the linuxarm delivery folder and
 * reports ARM32 as its CodemeterArch. A device counts as having this product installed only when
 * the base LinuxSL check succeeds and the setting-file line read here equals ";linuxarm" exactly.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.IO;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    public class LinuxARM : LinuxSL
    {
        #region Constructors

        public LinuxARM(string APRoot) : base(APRoot)
        {
        }

        #endregion Constructors

        #region Properties

        public override string DeliveryPath
        {
            get
            {
                return Path.Combine(basepath, "Delivery", "linuxarm");
            }
        }

        protected override Architecture CodemeterArch
        {
            get
            {
                return Architecture.ARM32;
            }
        }

        public override string ProductName => "ELREVIA Control for Linux ARM SL";

        #endregion Properties

        #region Methods

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            // Both ARM32 and ARM64 devices are accepted, so on an ARM64 device both this product
            // and LinuxARM64 match.
            return (deviceInfo.DeviceArch == Architecture.ARM32 || deviceInfo.DeviceArch == Architecture.ARM64);
        }

        public override bool IsInstalled(out List<string> installedVersions)
        {
            PackageMgmt.RefreshPackageList();

            if (!base.IsInstalled(out installedVersions))
            {
                return false;
            }
            return this.IsLinuxArm();
        }

        private bool IsLinuxArm()
        {
            string line = DeviceUtils.ReadSettingFileLines(this, 1);

            // The whole line is compared, so a setting line of ";linuxarm64" does not count as
            // ";linuxarm".
            return string.Compare(";linuxarm", line) == 0;
        }

        #endregion Methods
    }
}
