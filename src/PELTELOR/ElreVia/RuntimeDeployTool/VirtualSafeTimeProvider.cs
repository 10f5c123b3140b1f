/*
 * Safe Timeprovider version of the container product, which reads its archives from the Safe
 * Control product's delivery folder instead of a folder of its own.
 */
using System.IO;
using ELREVIA.VirtualPlcCommunicator;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class VirtualSafeTimeProvider : VirtualControl
    {
        public VirtualSafeTimeProvider(string APRoot) : base(APRoot) { }
        public override ProductType ProductType
        {
            get
            {
                return ProductType.SafetyTimeprovider;
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Virtual Safe Timeprovider SL";
            }
        }

        public override string DeliveryPath
        {
            get
            {
                // Each read builds a VirtualSafeControl only to take its product name, which also
                // registers that object's handlers with MessageService. It then overwrites
                // basepath, so the result is APRoot, then the Safe Control name, then Delivery.
                VirtualSafeControl parentProduct = new VirtualSafeControl(APRoot);
                this.basepath = Path.Combine(APRoot, parentProduct.ProductName);
                return Path.Combine(this.basepath, "Delivery");
            }
        }

        public override string InstalledImageIdentifier
        {
            get
            {
                return StringConstants.VirtualTimeproviderImageIdentifier;
            }
        }

        protected override string DockerfileIdentifier
        {
            get
            {
                return "Docker_elreviasafetimeprovider_linuxsafetimeprovider*.tar.gz";
            }
        }
    }
}
