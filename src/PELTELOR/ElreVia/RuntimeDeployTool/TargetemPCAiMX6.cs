/*
 * Describes the emPC-A-iMX6 target with fixed values: names, one MAC prefix, a subkey and dev as
 * the default login. It has its own DPKGPackageMgmt, created in the constructor and returned by
 * every PackageMgmt get. Unlike the BeagleBone target, it overrides Login_NameDefault but not
 * Package_Directory_Default.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{DE8D99BB-2C9D-4619-854E-4262BB4E3FED}")]
    public class TargetemPCAiMX6 : TargetBase
    {
        DPKGPackageMgmt dpkgMgmt;
        public TargetemPCAiMX6()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName { get { return "emPC-A-iMX6"; } }

        public override string ProductName { get { return "ELREVIA Control for emPC-A-iMX6 SL"; } }

        public override string[] MacFilters
        {
            get 
            {
                //emPC-A-iMX6 MAC address
                return new string[]{
                    "00:90:E9"
                };
            }
        }

        public override string OptionHelperSubkey
        {
            get { return "{7E08E044-C47B-4A0D-89FA-61DBE9C387CC}"; }
        }

        public override string Login_NameDefault
        {
            get { return "dev"; }
        }

        public override IPackageMgmt PackageMgmt
        {
            get
            {
                return dpkgMgmt;
            }
        }
    }
}
