/*
 * Controls services on systemd devices through systemctl and journalctl over SSH, either
 * system-wide with DeviceManager.Login_Sudo prefixed or for the user with --user. The command
 * builders return a RemoteCommand. IsRunning, Start and Stop execute it through
 * DeviceManager.ExecuteCommands, and Start and Stop follow their action with a status query. The
 * state is read from the ActiveState property that systemctl show prints, and names are
 * lower-cased before they reach the unit commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class SystemdInit : IInitProcess
    {
        public static string DisplayName => "Systemd";
        public InitProcessType InitProcessType { get; } = InitProcessType.Systemd;


        public RemoteCommand LogsCommand(string package, bool requiresRoot)
        {
            // journalctl reads the unit's journal, system-wide under sudo or the user journal
            // otherwise, and tail keeps the last 1500 lines; no exit value is checked, and CmdType
            // keeps its SSH default.
            return new RemoteCommand()
            {
                Description = Resources.SystemInfoDialog_Cmd_RuntimeInfo,
                bNoExpectedExitValue = true,
                bSuppressStdOutput = true,
                SSHCommand = requiresRoot
                        ? $"{Device.DeviceManager.Login_Sudo} journalctl -u {package.ToLower()} | tail -n 1500;"
                        : $"journalctl --user -u {package.ToLower()} | tail -n 1500;"
            };
        }

        public RemoteCommand IsRunningCommand(string package, bool requiresRoot)
        {
            // systemctl show prints properties as Name=value lines, and grep keeps the ActiveState
            // line, for example ActiveState=active; the pipeline's exit code is grep's, which is
            // non-zero when no such line appears.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot
                        ? $"{Device.DeviceManager.Login_Sudo} systemctl show {package.ToLower()} | grep ^ActiveState"
                        : $"systemctl --user show {package.ToLower()} | grep ^ActiveState", // will display system level unit if no suitable user level unit was found
                ExpectedExitValue = 0,
                Description = string.Format(Resources.RemoteCommand_GetStatus, package),
                bSuppressStdOutput = true,
            };
        }

        public bool IsRunning(string package, bool requiresRoot)
        {
            RemoteCommand command = IsRunningCommand(package, requiresRoot);
            Device.DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // Matches "=active"; "ActiveState=inactive" does not contain that text, because "in"
            // follows the equals sign, so running and stopped are told apart.
            return (command.Exitcode == 0 && command.stdOutputClean.Contains("=active"));
        }

        public bool Start(string package, bool requiresRoot)
        {
            // start runtime
            RemoteCommand command =  StartCommand(package, requiresRoot);
            // The start command's exit code is not read; the result depends only on the status
            // query after it.
            Device.DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // check if runtime is running in case it crashed
            command = IsRunningCommand(package, requiresRoot);
            Device.DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });
            return (command.Exitcode == 0 && command.stdOutputClean.Contains("=active"));
        }

        /// <summary>
        /// The name is lower-cased here because StopCommand inserts it unchanged, unlike the other
        /// builders.
        /// </summary>
        public bool Stop(string package, bool requiresRoot)
        {
            // stop runtime
            RemoteCommand command = StopCommand(package.ToLower(), requiresRoot);
            Device.DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });

            // check if runtime is running
            command = IsRunningCommand(package.ToLower(), requiresRoot);
            Device.DeviceManager.ExecuteCommands(new List<RemoteCommand> { command });
            // Stopped means the ActiveState line reads inactive; other states such as failed give
            // false.
            return (command.Exitcode == 0 && command.stdOutputClean.Contains("=inactive"));
        }

        public RemoteCommand StartCommand(string package, bool requiresRoot)
        {
            // The name is lower-cased, so CodemeterHelper's RPM name CodeMeter becomes the unit
            // codemeter.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot
                        ? $"{Device.DeviceManager.Login_Sudo} systemctl start {package.ToLower()}"
                        : $"systemctl --user start {package.ToLower()}",
                ExpectedExitValue = 0,
                Description = Resources.RemoteCommand_RuntimeStart,
                bSuppressStdOutput = true
            };
        }

        public RemoteCommand StopCommand(string package, bool requiresRoot)
        {
            // || true forces exit code 0 and no exit value is checked, so a missing or already
            // stopped unit does not fail; the listed patterns cover systemctl's not-loaded and
            // changed-on-disk messages.
            return new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = requiresRoot
                        ? $"{Device.DeviceManager.Login_Sudo} systemctl stop {package} || true"
                        : $"systemctl --user stop {package} || true",//will fail if package doesnt exist at user level
                bNoExpectedExitValue = true,
                Description = Resources.RemoteCommand_RuntimeStop,
                ErrorRegexSuppressList = new List<string>
                {
                    @".+\.service not loaded.*",
                    @".+\.service changed on disk.*"
                }
            };
        }
    }
}
