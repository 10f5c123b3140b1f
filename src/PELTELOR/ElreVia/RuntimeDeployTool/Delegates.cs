using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// An awaitable asynchronous result.
    /// </summary>
    internal interface IAwaitableAsyncResult : ITaskWrappingAsyncResult
    {
        /// <summary>
        /// Allows the awaited task to configure how it will continue when the await is complete.
        /// </summary>
        /// <returns>The object to use for awaiting</returns>
        System.Runtime.CompilerServices.TaskAwaiter GetAwaiter();
    }

    /// <summary>
    /// An awaitable asynchronous result for a method with a non-void return type.
    /// </summary>
    internal interface IAwaitableAsyncResult<TResult> : ITaskWrappingAsyncResult
    {
        /// <summary>
        /// Allows the awaited task to configure how it will continue when the await is complete.
        /// </summary>
        /// <returns>The object to use for awaiting</returns>
        System.Runtime.CompilerServices.TaskAwaiter<TResult> GetAwaiter();
    }

    /// <summary>
    /// The connection type determines the protocols of the connection between the host and
    /// the platform.
    /// </summary>
    [Flags]
    public enum ConnectionType
    {
        /// <summary>
        /// Bit value of a flag; values stay distinct powers of two so SSH and SCP can be combined
        /// with bitwise or.
        /// </summary>
        SSH = 1,

        /// <summary>
        /// Combined with SSH gives 3, meaning both protocols are used on one connection.
        /// </summary>
        SCP = 2
    }

    /// <summary>
    /// Internal interface for objects selected in the studio that provide editable properties
    /// </summary>
    interface IEditableProperties
    {
        /// <summary>
        /// Save changes
        /// </summary>
        /// <returns>false in case of error</returns>
        bool Save();

        /// <summary>
        /// Check whether the data is invalid/ not saved
        /// </summary>
        /// <returns>true if the data is not saved</returns>
        bool IsDirty();

        /// <summary>
        /// Gets an error message, when saving
        /// </summary>
        /// <returns>Error message or null/empty if no error occurred</returns>
        string GetErrorProviderText();
    }

    /// <summary>
    /// Package management of a device.
    /// </summary>
    public interface IPackageMgmt
    {
        /// <summary>
        /// Refresh the package information.
        /// </summary>
        void RefreshPackageList();

        /// <summary>
        /// Get a list of the currently installed packages.
        /// </summary>
        List<Package> AllPackages { get; }

        /// <summary>
        /// Find a package by its name.
        /// </summary>
        Package FindPackageByName(string Name);

        /// <summary>
        /// Overload that also matches on architecture, for devices whose package managers list the
        /// same name for several architectures.
        /// </summary>
        Package FindPackageByName(string Name,Device.Architecture Arch);

        /// <summary>
        /// The timeout defaults to 30000 and is a double; the path names a package file already
        /// copied onto the device, not a local file.
        /// </summary>
        bool DoInstallPackage(string packagePathOnDevice, double timeout = 30000);

        /// <summary>
        /// Remove a package.
        /// </summary>
        bool DoRemovePackage(string packageName);

        /// <summary>
        /// Remove one or more packages. It will be removed in one step.
        /// </summary>
        /// <param name="packages">A list of packages that will be part of one remove command.</param>
        /// <returns>True if everything was OK.</returns>
        bool DoRemovePackages(List<Package> packages);

        /// <summary>
        /// Return the type of the package management.
        /// </summary>
        PackageType PackageType { get; }

        /// <summary>
        /// Return the display name of the package management.
        /// </summary>
        string DisplayName { get; }

        // Returns true if the package with given name is installed and sets it version.
        bool IsPackageInstalled(string packageName, out string version, out Device.Architecture arch);

        // Returns true if a packge with given prefix is installed
        bool HasInstalledPackageWithPrefix(string prefix, out string version);

        /// <summary>
        /// Filter string offered when the user picks a package file to install for this package
        /// manager.
        /// </summary>
        string PackageFileFilter { get; }

        /// <summary>
        /// When false, the package management dialog is not offered for this package manager.
        /// </summary>
        bool SupportPackageManagementDialog { get; }

        /// <summary>
        /// Installs a package by name, letting the package manager resolve its dependencies,
        /// instead of installing a file from the device.
        /// </summary>
        bool ResolveAndInstallPackage(string packageName);
    }

    /// <summary>
    /// Implemented by devices that can remove boot apps; the signature matches an event handler so
    /// it can be wired to a menu or button.
    /// </summary>
    public interface IRemoveBootApp
    {
        /// <summary>
        /// Function to remove boot apps
        /// </summary>
        void RemoveBootApp(object sender, EventArgs e);
    }

    /// <summary>
    /// Result of checking whether a package or runtime is present on the device.
    /// </summary>
    public enum InstallationStatus
    {
        Installed,
        NotInstalled,
    }

    internal interface IGetEditableProperties
    {
        /// <summary>
        /// The callback lets the returned object enable or disable the save action as its data
        /// changes.
        /// </summary>
        object GetEditableProperties(Action<bool> setSaveEnabled);
    }

    /// <summary>
    /// Needed where the caller runs on the UI thread and must block until a task finishes without
    /// freezing the window.
    /// </summary>
    public interface IMessageLoopAwaiter
    {
        /// <summary>
        /// Awaits a task within a modal message loop. This is necessary e.g. to open device dialogs
        /// within the studio.
        /// </summary>
        /// <param name="task">Task to await</param>
        void AwaitMessageLoop(Task task, PELTELOR.ElreVia.Core.IProgressCallback progress = null, System.Threading.CancellationTokenSource tokenSource = null, bool bThrowException = true);

        /// <summary>
        /// Awaits a task within a modal message loop. This is necessary e.g. to open device dialogs
        /// within the studio.
        /// </summary>
        TResult AwaitMessageLoop<TResult>(Task<TResult> task, PELTELOR.ElreVia.Core.IProgressCallback progress = null, System.Threading.CancellationTokenSource tokenSource = null);
    }

    /// <summary>
    /// A wrapper for a <see cref="Task"/> within an <see cref="IAsyncResult"/>.
    /// </summary>
    internal interface ITaskWrappingAsyncResult : IAsyncResult, IDisposable
    {
        /// <summary>
        /// Gets the task.
        /// </summary>
        Task OriginalTask { get; }
    }

    /// <summary>
    /// A variety's of init used by linux distributions.
    /// </summary>
    public enum InitProcessType
    {
        /// <summary>
        /// The OsInitProcess is sysv.
        /// </summary>
        SysV,
        /// <summary>
        /// The OsInitProcess is systemd.
        /// <para>Systemd runs at system startup and activates the rest of the system.</para>
        /// </summary>
        Systemd,
        /// <summary>
        /// The OsInitProcess is unknown.
        /// </summary>
        None
    }

    /// <summary>
    /// Additional features that the target may provide.
    /// </summary>
    public interface ICustomReboot
    {
        /// <summary>
        /// Lets a target replace the default reboot with its own remote command.
        /// </summary>
        RemoteCommand GetRebootCommand();
    }

    /// <summary>
    /// Builds and runs service commands for one init system; requiresRoot selects whether the
    /// command needs elevated rights.
    /// </summary>
    public interface IInitProcess
    {
        InitProcessType InitProcessType { get; }

        /// <summary>
        /// The Command methods only build the remote command, while IsRunning, Start and Stop below
        /// execute it and report the result.
        /// </summary>
        RemoteCommand StopCommand(string package, bool requiresRoot);
        RemoteCommand StartCommand(string package, bool requiresRoot);
        RemoteCommand IsRunningCommand(string package, bool requiresRoot);
        RemoteCommand LogsCommand(string package, bool requiresRoot);

        bool IsRunning(string package, bool requiresRoot);
        bool Start(string package, bool requiresRoot);
        bool Stop(string package, bool requiresRoot);
    }

    public interface IOpenWbm
    {
        void OpenWbm(object sender, EventArgs e);
    }
    /// <summary>
    /// The ids of the PackageManagers.
    /// </summary>
    public enum PackageType
    {
        DPKG,
        IPKG,
        RPM,
        SNAP,
        /// <summary>
        /// The package manager wasn't found.
        /// </summary>
        None
    }
}
