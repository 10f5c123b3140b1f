/*
 * Controls services on SysV devices by running /etc/init.d/<name> with status, start or stop over
 * SSH, prefixed with DeviceManager.Login_Sudo when root is required. Each *Command method only
 * builds a RemoteCommand. IsRunning, Start and Stop execute it through
 * DeviceManager.ExecuteCommands, and Start and Stop then run a status query. A service counts as
 * running or stopped when that query exits with 0 and its output contains the active or inactive
 * identifier given to the constructor.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class SysVInit : IInitProcess
    {
        /// <summary>
        /// Text the status output must contain for the service to count as running;
        /// inactiveIdentifier plays the same role for stopped.
        /// </summary>
        private readonly string activeIdentifier;
        private readonly string inactiveIdentifier;

        public SysVInit(string activeIdentifier, string inactiveIdentifier)
        {
            this.inactiveIdentifier = inactiveIdentifier;
            this.activeIdentifier = activeIdentifier;
        }

        /// <summary>
        /// Identifies this init system as SysV.
        /// </summary>
        public InitProcessType InitProcessType {get;} = InitProcessType.SysV;
        public static string DisplayName => "SysV";

        public RemoteCommand LogsCommand(string package, bool requiresRoot)
        {
            // A request for logs on a SysV device throws NotImplementedException, so log retrieval
            // has to check the init type first.
            throw new NotImplementedException("SysV has no universal way to get logs");
        }

        public RemoteCommand IsRunningCommand(string package, bool requiresRoot)
        {
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot ? $"{DeviceManager.Login_Sudo} /etc/init.d/{package} status" : $"/etc/init.d/{package} status",
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_GetStatus, package),
                bCancelOnErrorOutput = true,
                bSuppressStdOutput = true
            };
        }

        public RemoteCommand StopCommand(string package, bool requiresRoot)
        {
            // The file test guards against a missing script, and the trailing || true makes the
            // shell exit with 0 when the script is absent or the stop fails; under sudo, 2>&1
            // folds the script's error text into standard output.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot
                    ? $"[ -f /etc/init.d/{package} ] && ({DeviceManager.Login_Sudo} /etc/init.d/{package} stop 2>&1) || true"
                    : $"[ -f /etc/init.d/{package} ] && (/etc/init.d/{package} stop) || true",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_RuntimeStop,
                bCancelOnErrorOutput = true
            };
        }

        public RemoteCommand StartCommand(string package, bool requiresRoot)
        {
            // Unlike stop there is no || true: with no script the file test fails, the command
            // exits non-zero, and the status check that follows decides the result.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot
                    ? $"[ -f /etc/init.d/{package} ] && ({DeviceManager.Login_Sudo} /etc/init.d/{package} start 2>&1)"
                    : $"[ -f /etc/init.d/{package} ] && (/etc/init.d/{package} start)",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_RuntimeStart,
                bSuppressStdOutput = true
            };
        }

        public bool IsRunning(string package, bool requiresRoot)
        {
            RemoteCommand command = IsRunningCommand(package, requiresRoot);
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // Running means the status query exits with 0 and its output contains the active
            // identifier.
            return (command.Exitcode == 0 && command.stdOutputClean.Contains(activeIdentifier));
        }

        public bool Start(string package, bool requiresRoot)
        {
            // start runtime
            RemoteCommand command = StartCommand(package, requiresRoot);
            // The start command's own exit code is not inspected; only the status query that
            // follows decides the result.
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // check if runtime is running in case it crashed
            command = IsRunningCommand(package, requiresRoot);
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });
            return (command.Exitcode == 0 && command.stdOutputClean.Contains(activeIdentifier));
        }

        public bool Stop(string package, bool requiresRoot)
        {
            // stop runtime
            RemoteCommand command = StopCommand(package, requiresRoot);
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // check if runtime is running
            command = IsRunningCommand(package, requiresRoot);
            DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });
            // Stopped means the status query exits with 0 and its output contains the inactive
            // identifier, so a status script that exits non-zero for a stopped service yields
            // false.
            return (command.Exitcode == 0 && command.stdOutputClean.Contains(inactiveIdentifier));
        }
    }
}
