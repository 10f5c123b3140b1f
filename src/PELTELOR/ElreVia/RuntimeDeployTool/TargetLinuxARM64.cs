/*
 * Describes the Linux ARM64 target as a TargetLinuxSL variant that changes only its names, subkey,
 * default login of root, its own DPKGPackageMgmt instance created in the constructor, and arm64 as
 * both the package and CodeMeter architecture.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{AA252848-2C03-41B2-BB89-82554E09CBD8}")]
    public class TargetLinuxARM64 : TargetLinuxSL
    {
        DPKGPackageMgmt dpkgMgmt;

        public TargetLinuxARM64()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName
        {
            get
            {
                return "Linux ARM64";
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for Linux ARM64 SL";
            }
        }

        public override string OptionHelperSubkey
        {
            get { return "{17E53197-C9B1-4E7D-A395-9B606BFB301E}"; }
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
        /// CodemeterArchitecture returns below.
        /// </summary>
        public override string[] PackageArchitectures
        {
            get
            {
                return new string[] { "arm64" };
            }
        }

        public override string CodemeterArchitecture
		{
			get { return "arm64"; }
		}
	}
}
