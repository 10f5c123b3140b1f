/*
 * Holds fixed strings: two IPC values and the image identifiers that
 * VirtualControlUtil.ProductTypeToImageIdentifier returns for each virtual product type.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public static class StringConstants
    {
        public static readonly string IpcContainerIdentifier = "container:";
        public static readonly string IpcShareable = "shareable";
        public static readonly string VirtualRuntimeImageIdentifier = "elreviacontrol";
        public static readonly string VirtualEdgeImageIdentifier = "elreviaedge";
        public static readonly string VirtualSafetyImageIdentifier = "elreviasafecontrol";
        public static readonly string VirtualTimeproviderImageIdentifier = "elreviasafetimeprovider";
    }
}
