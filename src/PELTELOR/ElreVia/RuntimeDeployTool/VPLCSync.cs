/*
 * Holds a static flag telling whether an update is in progress.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    internal static class VPLCSync
    {
        public static bool IsUpdateInProgress { get; set; }
    }
}
