/*
 * Collects string keys for the localized display-name labels of configuration properties, grouped
 * by a prefix that names the settings area. Each constant's value repeats its own identifier, so a
 * key read as text matches the member that declares it. Being const, the keys can be used wherever
 * C# demands a compile-time constant, such as attribute arguments, and they are inlined into the
 * assemblies that reference them.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	// ReSharper disable once CheckNamespace
	// ReSharper disable InconsistentNaming
	public static class LocalizedDisplayNameResources
	{
		/// <summary>
		/// Single key for the edge device's maintenance-mode start label, and the only entry with
		/// the Edge_ prefix.
		/// </summary>
		public const string Edge_StartMaintenanceModeLabel = "Edge_StartMaintenanceModeLabel";
		/// <summary>
		/// ConfigureTV_ keys for the user, password, host name, app name and request-on-start
		/// labels, the five entries of that group.
		/// </summary>
		public const string ConfigureTV_ElreviaUserLabel = "ConfigureTV_ElreviaUserLabel";
		public const string ConfigureTV_ElreviaPasswordLabel = "ConfigureTV_ElreviaPasswordLabel";
		public const string ConfigureTV_HostNameLabel = "ConfigureTV_HostNameLabel";
		public const string ConfigureTV_AppNameLabel = "ConfigureTV_AppNameLabel";
        public const string ConfigureTV_RequestOnStartLabel = "ConfigureTV_RequestOnStartLabel";
        /// <summary>
        /// Only key for the Raspi architecture setting; like the entries above it keeps the Label
        /// suffix, which the groups below drop.
        /// </summary>
        public const string ConfigureRaspi_ArchitectureLabel = "ConfigureRaspi_ArchitectureLabel";
        /// <summary>
        /// ConfigureVirtualControl_ keys, from product type through dependencies, name the
        /// virtual-control settings without a Label suffix.
        /// </summary>
        public const string ConfigureVirtualControl_ProductType = "ConfigureVirtualControl_ProductType";
        public const string ConfigureVirtualControl_Technology = "ConfigureVirtualControl_Technology";
        public const string ConfigureVirtualControl_Hostname = "ConfigureVirtualControl_Hostname";
        public const string ConfigureVirtualControl_Ports = "ConfigureVirtualControl_Ports";
        public const string ConfigureVirtualControl_Nic = "ConfigureVirtualControl_Nic";
        public const string ConfigureVirtualControl_LicenseServer = "ConfigureVirtualControl_LicenseServer";
        public const string ConfigureVirtualControl_Autostart = "ConfigureVirtualControl_Autostart";
        public const string ConfigureVirtualControl_IPC = "ConfigureVirtualControl_IPC";
        public const string ConfigureVirtualControl_Network = "ConfigureVirtualControl_Network";
        public const string ConfigureVirtualControl_Mounts = "ConfigureVirtualControl_Mounts";
        public const string ConfigureVirtualControl_Image = "ConfigureVirtualControl_Image";
        public const string ConfigureVirtualControl_Caps = "ConfigureVirtualControl_Caps";
        public const string ConfigureVirtualControl_GenericCommands = "ConfigureVirtualControl_GenericCommands";
        public const string ConfigureVirtualControl_Dependencies = "ConfigureVirtualControl_Dependencies";
        /// <summary>
        /// ConfigureTimeProvider_ keys cover the target IP, cycle time, port, priority, redundancy,
        /// syslog, debug-print, time-print and CPU settings.
        /// </summary>
        public const string ConfigureTimeProvider_TargetIP = "ConfigureTimeProvider_TargetIP";
        public const string ConfigureTimeProvider_Cycletime = "ConfigureTimeProvider_Cycletime";
        public const string ConfigureTimeProvider_Port = "ConfigureTimeProvider_Port";
        public const string ConfigureTimeProvider_Priority = "ConfigureTimeProvider_Priority";
        public const string ConfigureTimeProvider_Redundancy = "ConfigureTimeProvider_Redundancy";
        public const string ConfigureTimeProvider_SyslogDevLog = "ConfigureTimeProvider_SyslogDevLog";
        public const string ConfigureTimeProvider_EnableDebugPrints = "ConfigureTimeProvider_EnableDebugPrints";
        public const string ConfigureTimeProvider_PrintTime = "ConfigureTimeProvider_PrintTime";
        public const string ConfigureTimeProvider_CPU = "ConfigureTimeProvider_CPU";
	}
	// ReSharper restore InconsistentNaming
}
