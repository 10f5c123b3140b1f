using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Device
{
    /// <summary>
    /// DockerPodman means both engines were found on the device.
    /// </summary>
    public enum ContainerEngine
    {
        Docker,
        Podman,
        DockerPodman,
        None
    }

    /// <summary>
    /// Architecture types of a device. This describes the cpu type.
    /// </summary>
    public enum Architecture
    {
        /// <summary>
        /// AMD64 follows the Docker name for the CPU type rather than x86_64, so compare against
        /// Docker output with this spelling.
        /// </summary>
        AMD64, // We use the CPU ID from Docker here it is AMD64 not x86_64
        AMD86,
        ARM64,
        ARM32,
        /// <summary>
        /// All matches any architecture, e.g. for architecture-independent packages.
        /// </summary>
        All,
        /// <summary>
        /// A device with none of the supported architectures.
        /// </summary>
        None
    }
    /// <summary>
    /// A structure that wraps several information that are read from a device.
    /// </summary>
    public struct DeviceInfo
    {
        public Architecture DeviceArch;
        /// <summary>
        /// The user space may support several architectures besides the kernel's DeviceArch, e.g.
        /// 32-bit binaries on a 64-bit kernel.
        /// </summary>
        public System.Collections.Generic.List<Architecture> UserlandArchs;
        public Architecture ContainerArch;
        public string Distribution;
        public string DistVersion;
        /// <summary>
        /// A device may have more than one package manager, so these are lists; both stay null
        /// until filled, as the struct has no constructor.
        /// </summary>
        public System.Collections.Generic.List<IPackageMgmt> PackageManagers;
        public ContainerEngine ContainerEngine;
        public System.Collections.Generic.List<InitProcessType> InitProcesses;
        public bool HasPython;
        public string TheVersion;
    };
}
