/*
 * Virtual Edge Gateway version of the container product: it keeps the base class's scanning,
 * install and filtering logic and changes only the product name, the type, the archive search
 * pattern and the identifier used to pick installed images.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using System.IO;
using ELREVIA.VirtualPlcCommunicator;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class VirtualEdge : VirtualControl
    {
        public VirtualEdge(String APRoot) : base(APRoot)
        {
            // basepath points at the Virtual Control folder under the component root, not at a
            // folder named for this product.
            String root = ComponentManager.Singleton.RootFolder;
            basepath = Path.Combine(root, "ELREVIA Virtual Control for Linux SL");
        }
        public override ProductType ProductType
        {
            get
            {
                return ProductType.Gateway;
            }
        }

        public override String ProductName
        {
            get
            {
                return "ELREVIA Virtual Edge Gateway for Linux";
            }
        }

        public override String InstalledImageIdentifier
        {
            get
            {
                return StringConstants.VirtualEdgeImageIdentifier;
            }
        }

        protected override String DockerfileIdentifier
        {
            get
            {
                return "Docker_elreviaedge_edge*.tar.gz";
            }
        }
    }
}
