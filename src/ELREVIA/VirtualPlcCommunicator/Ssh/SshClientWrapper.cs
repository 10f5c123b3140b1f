using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renci.SshNet;

namespace ELREVIA.VirtualPlcCommunicator.Ssh
{
    [ExcludeFromCodeCoverage]
    public class SshClientWrapper : ISshClient
    {
        /// <summary>
        /// Every command is created from this one client, so the client must be connected before
        /// any RunCommandAsync call.
        /// </summary>
        private readonly SshClient _sshClient;

        public SshClientWrapper(ConnectionInfo connectionInfo)
        {
            _sshClient = new SshClient(connectionInfo);
        }

        public SshClientWrapper(SshClient sshClient)
        {
            _sshClient = sshClient;
        }

        public SshClientWrapper(string host, int port, string username, string password)
        {
            _sshClient = new SshClient(host, port, username, password);
        }

        public SshClientWrapper(string host, string username, string password)
        {
            _sshClient = new SshClient(host, username, password);
        }

        public SshClientWrapper(string host, int port, string username, params PrivateKeyFile[] keyFiles)
        {
            _sshClient = new SshClient(host, port, username, keyFiles);
        }

        public SshClientWrapper(string host, string username, params PrivateKeyFile[] keyFiles)
        {
            _sshClient = new SshClient(host, username, keyFiles);
        }
        
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _sshClient.Dispose();
        }

        public virtual bool IsConnected => _sshClient.IsConnected;

        public ConnectionInfo ConnectionInfo => _sshClient.ConnectionInfo;

        public virtual void Connect()
        {
            _sshClient.Connect();
        }

        public virtual void Disconnect()
        {
            _sshClient.Disconnect();
        }

        /// <summary>
        ///     <seealso cref="RunCommandAsync(string, TimeSpan)" />
        /// </summary>
        /// <param name="commandText"></param>
        /// <returns>Output of the command (of tool).</returns>
        public virtual Task<string> RunCommandAsync(string commandText)
        {
            // TimeSpan.MaxValue marks "no timeout set" and leaves the library's default
            // CommandTimeout in place.
            return RunCommandAsync(commandText, TimeSpan.MaxValue);
        }

        /// <summary>
        ///     Executes a command via ssh
        /// </summary>
        /// <param name="commandText">Command that should be executed</param>
        /// <param name="timeoutInSeconds">Timeout after which call is interrupted</param>
        /// <returns>Output of the command (of tool).</returns>
        /// <exception cref="VirtualApiException">If <see cref="SshCommand.ExitStatus" /> indicates a failed execution.</exception>
        public virtual Task<string> RunCommandAsync(string commandText, TimeSpan timeoutInSeconds)
        {
            // The command object is created on the caller's thread, while Execute runs on a
            // thread-pool thread.
            var command = _sshClient.CreateCommand(commandText);
            if (timeoutInSeconds != TimeSpan.MaxValue)
                command.CommandTimeout = timeoutInSeconds;

            return Task.Run(() =>
            {
                var o = command.Execute();
                // A non-zero exit status throws before Dispose runs, so the command is only
                // disposed on success. A timeout surfaces as the library's own exception rather
                // than VirtualApiException.
                if (command.ExitStatus != 0)
                    throw new VirtualApiException(command.ExitStatus, command.Error, command.Result);
                command.Dispose();
                return o;
            });
        }

        /// <summary>
        ///     A special version of <seealso cref="RunCommandAsync(string, TimeSpan)" /> for commands that return json values.
        /// </summary>
        /// <param name="commandText">Command that should be executed</param>
        /// <typeparam name="T">Type to convert the command output (json) to.</typeparam>
        /// <exception cref="VirtualApiException">If <see cref="SshCommand.ExitStatus" /> indicates a failed execution.</exception>
        /// <returns>Deserialized output of the command (of tool).</returns>
        public async Task<T> RunCommandAsync<T>(string commandText)
        {
            // Every typed call asks the tool for JSON by appending --json after the other
            // arguments.
            var jsonString = await RunCommandAsync(commandText + " --json");
            var deserialized = JsonConvert.DeserializeObject<T>(jsonString);
            // Output of "null" or empty output yields null and is reported as a parse error.
            // Malformed JSON throws JsonException from the line above.
            if (deserialized == null)
                throw new Exception("Error parsing the api result");
            return deserialized;
        }
    }
}
