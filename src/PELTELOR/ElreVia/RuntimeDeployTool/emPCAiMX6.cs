/*
 * Product for a particular embedded board. It is recognised not from DeviceInfo but by checking
 * whether the MAC address of eth0 or eth1 contains a fixed prefix. It is marked exclusive, keeps
 * its configuration under /data/etc, and reads SysV service state from the given status strings.
 * Install uses the shared default preparation and, after a successful install, emits a gateway
 * check message.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    public class emPCAiMX6 : ProductBase, IRemoveBootApp
    {
        public emPCAiMX6(string APRoot) : base(APRoot)
        {
        }

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            return IsEmpc();
        }

        public override bool IsExclusiveProduct => true;

        public override string SysVActiveIdentifier => "elreviacontrol running";

        public override string SysVInactiveIdentifier => "elreviacontrol not running";

        public override string Cfg_Directory_Target => "/data/etc/" + this.Package_Name + "/";

        /// <summary>
        /// The legacy location is /data/etc/ itself, while the current location adds the package
        /// name as a subfolder.
        /// </summary>
        public override string Cfg_Directory_Target_Legacy => "/data/etc/";

        public void RemoveBootApp(object sender, EventArgs e)
        {
            this.RemoveBootAppDefault();
        }

        private bool IsEmpc()
        {
            var wantedMac = "00:90:e9";
            
            // eth0 is checked first, and eth1 only when eth0 does not match. The test is a
            // substring match, so the prefix may appear anywhere in the returned string.
            var macEth0 = DeviceUtils.GetAdapterMac("eth0");
            if (macEth0.Contains(wantedMac) == true) { return true; }

            var macEth1 = DeviceUtils.GetAdapterMac("eth1");
            if (macEth1.Contains(wantedMac) == true) { return true; }

            return false;
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for emPC-A-iMX6 SL";
            }
        }

        public override string Log_FilenameCmd
        {
            get
            {
                return "cat /data/var/opt/elrevia/elreviacontrol.log";
            }
        }

        public override bool Install(string version, string arch)
        {
            if (!this.SetPackageFilepathDefault(version))
            {
                return false;
            }
            if (!this.PrepareInstallDefault())
            {
                return false;
            }
            // The gateway check message is sent only when the package install succeeds, and the
            // install result is returned in both cases.
            bool flag = PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(base.Package_Filepath), 30000.0);
            if (flag)
            {
                MessageService.EmitCheckGateway();
            }
            return flag;
        }
    }
}
