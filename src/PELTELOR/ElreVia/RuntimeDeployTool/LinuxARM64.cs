/*
 * Linux SL variant for ARM64 devices that takes its packages from the linuxarm64 delivery folder
 * and reports ARM64 as its CodemeterArch. It counts as installed only when the base LinuxSL check
 * succeeds and the setting-file line read here equals ";linuxarm64" exactly.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.IO;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    public class LinuxARM64 : LinuxSL
    {
        #region Constructors

        public LinuxARM64(string APRoot) : base(APRoot)
        {
        }

        #endregion Constructors

        #region Properties

        public override string DeliveryPath
        {
            get
            {
                return Path.Combine(basepath, "Delivery", "linuxarm64");
            }
        }

        protected override Architecture CodemeterArch
        {
            get
            {
                return Architecture.ARM64;
            }
        }

        public override string ProductName => "ELREVIA Control for Linux ARM64 SL";

        #endregion Properties

        #region Methods

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            // Only ARM64 devices match, whereas LinuxARM accepts both ARM32 and ARM64.
            return (deviceInfo.DeviceArch == Architecture.ARM64);
        }

        public override bool IsInstalled(out List<string> installedVersions)
        {
            PackageMgmt.RefreshPackageList();

            if (!base.IsInstalled(out installedVersions))
            {
                return false;
            }
            return this.IsLinuxArm64();
        }

        private bool IsLinuxArm64()
        {
            string line = DeviceUtils.ReadSettingFileLines(this, 1);

            // The whole line is compared, so a line of ";linuxarm" does not match here.
            return string.Compare(";linuxarm64", line) == 0;
        }

        #endregion Methods
    }
}
