/*
 * Init-process implementation for the None type: every status check, start and stop reports false
 * without contacting the device. Each command builder returns a fresh RemoteCommand with default
 * settings, that is an SSH command with an empty command line.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class InitProcessNone : IInitProcess
    {
        public InitProcessType InitProcessType => InitProcessType.None;

        public bool IsRunning(string package, bool requiresRoot)
        {
            return false;
        }

        public RemoteCommand IsRunningCommand(string package, bool requiresRoot)
        {
            return new RemoteCommand();
        }

        public RemoteCommand LogsCommand(string package, bool requiresRoot)
        {
            return new RemoteCommand();
        }

        public bool Start(string package, bool requiresRoot)
        {
            return false;
        }

        public RemoteCommand StartCommand(string package, bool requiresRoot)
        {
            return new RemoteCommand();
        }

        public bool Stop(string package, bool requiresRoot)
        {
            return false;
        }

        public RemoteCommand StopCommand(string package, bool requiresRoot)
        {
            return new RemoteCommand();
        }
    }
}
