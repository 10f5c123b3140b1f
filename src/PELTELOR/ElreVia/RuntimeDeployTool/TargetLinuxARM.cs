/*
 * Describes the Linux ARM target as a TargetLinuxSL variant that changes only its names, subkey,
 * default login of root, its own DPKGPackageMgmt instance and armhf as both the package and
 * CodeMeter architecture.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{A07926B8-E29A-4762-B255-5AA6A3D758D3}")]
    public class TargetLinuxARM : TargetLinuxSL
    {
        DPKGPackageMgmt dpkgMgmt;

        public TargetLinuxARM()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName { get { return "Linux ARM"; } }

        public override string ProductName { get { return "ELREVIA Control for Linux ARM SL"; } }
        
        public override string OptionHelperSubkey
        {
            get { return "{7BB09957-BB7B-40DB-9BEB-41D133CDE3B0}"; }
        }

        public override string Login_NameDefault
        {
            get { return "root"; }
        }

        public override IPackageMgmt PackageMgmt
        {
            get
            {
                return dpkgMgmt;
            }
        }

        /// <summary>
        /// Each get builds a new one-element array; it names the same architecture that
        /// CodemeterArchitecture returns.
        /// </summary>
        public override string[] PackageArchitectures
        {
            get
            {
                return new string[] { "armhf" };
            }
        }

        public override string CodemeterArchitecture
		{
			get { return "armhf"; }
		}
	}
}
