/*
 * Safe Control version of the container product: the base logic stays, with its own product name
 * and type, the archive pattern searched under the delivery folder, and the identifier that
 * selects installed safety images.
 */
using ELREVIA.VirtualPlcCommunicator;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class VirtualSafeControl : VirtualControl
    {
        public VirtualSafeControl(string APRoot) : base(APRoot) { }

        public override ProductType ProductType
        {
            get
            {
                return ProductType.SafetyRuntime;
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Virtual Safe Control SL";
            }
        }

        public override string InstalledImageIdentifier
        {
            get
            {
                return StringConstants.VirtualSafetyImageIdentifier;
            }
        }

        protected override string DockerfileIdentifier
        {
            get
            {
                return "Docker_elreviasafecontrol_linuxsafe*.tar.gz";
            }
        }
    }
}
