namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    /// <summary>
    /// This is a class for storing constants values.
    /// </summary>
    public static class StringConstants
    {
        /// <summary>
        /// Constant for container identifier in IPC namespace for hostconfig.json. 
        /// </summary>
        public static readonly string IpcContainerIdentifier = "container:";

        /// <summary>
        /// Common ipc namespace option to share the ipc namespace across container(s).
        /// </summary>
        public static readonly string IpcShareable = "shareable";
    }
}
