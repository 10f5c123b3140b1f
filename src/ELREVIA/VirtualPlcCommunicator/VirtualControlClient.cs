using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ELREVIA.VirtualPlcCommunicator.Ssh;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Renci.SshNet;

namespace ELREVIA.VirtualPlcCommunicator
{
    [ExcludeFromCodeCoverage]
    public class ClientConfiguration
    {
        public string Host { get; set; } = "";
        public int Port { get; set; } = 22;

        /// <summary>
        ///     Path to the tool directory, e.g. /home/elreviavirtualcontrol
        /// </summary>
        public string ToolPath { get; set; } = "";

        /// <summary>
        ///     User you can login to via ssh
        /// </summary>
        public string Username { get; set; } = "";

        /// <summary>
        ///     Password of the user you can login with
        /// </summary>
        public string Password { get; set; } = "";

        /// <summary>
        ///     If user is not root, sudo is required
        /// </summary>
        public bool SudoRequired { get; set; } = true;
        
        /// <summary>
        /// Not read by VirtualControlClient; key files reach the client only through the
        /// constructor's keyFiles parameter.
        /// </summary>
        public PrivateKeyFile KeyFile { get; set; }
    }

    /// <summary>
    ///     A client to interact with the elreviavirtualcontrolapi on a remove device via ssh.
    /// </summary>
    /// <remarks>
    ///     To work properly, the device must be reachable via ssh with the provided username and password.
    ///     Furthermore, the elreviavirtuallcontrol tool should be sent and deployed via scp previously.
    ///     <see cref="ToolFsDefaults" /> describes methods to get the filesystem default path of the tool and the image.
    /// </remarks>
    public sealed class VirtualControlClient : System.IDisposable
    {
        private readonly string _toolCall;
        private readonly string _sudo;
        private readonly ISshClient _sshClient;
        private readonly IScpClient _scpClient;
        private readonly ClientConfiguration _config;
        /// <summary>
        /// True when the caller supplied the connection. Dispose then leaves it open and
        /// undisposed, because the caller still owns it.
        /// </summary>
        private bool _sshClientExternal;
        private bool _scpClientExternal;

        internal VirtualControlClientInfo ClientInfo
        {
            get =>
                new VirtualControlClientInfo(_sshClient.ConnectionInfo, _scpClient.ConnectionInfo, _sshClient.IsConnected,
                    _scpClient.IsConnected, _toolCall);
        }

        /// <summary>
        /// Seconds allowed per instance when starting; StartInstancesAsync scales the timeout by
        /// the number of names.
        /// </summary>
        private readonly int timeoutPerInstance = 20;

        /// <summary>
        ///     Creates a new VirtualControlClient instance with the passed configuration. Connects instantly.
        /// </summary>
        /// <param name="config">
        ///     The configuration to use, requires host, port, username and password to establish a connection
        /// </param>
        /// <param name="sshClient">Ssh client to use within the client</param>
        /// <param name="scpClient">Scp client to use within the client</param>
        /// <param name="connectInstantly">If true, both clients are connected when created</param>
        /// <param name="keyFiles">The private key for the connection. If null or empty, authentication via username and password</param>
        public VirtualControlClient(ClientConfiguration config, SshClient sshClient = null,
            ScpClient scpClient = null, bool connectInstantly = true, params PrivateKeyFile[] keyFiles)
        {
            // Authenticates with a key when key files are given and with the password otherwise.
            // The same rule is applied to the scp client below.
            if (sshClient == null)
            {
                if (keyFiles == null || keyFiles.Length == 0)
                    _sshClient = new SshClientWrapper(config.Host, config.Port, config.Username, config.Password);
                else
                    _sshClient = new SshClientWrapper(config.Host, config.Port, config.Username, keyFiles);
            }
            else
            {
                _sshClientExternal = true;
                _sshClient = new SshClientWrapper(sshClient);
            }

            if (scpClient == null)
            {
                if (keyFiles == null || keyFiles.Length == 0)
                    _scpClient = new ScpClientWrapper(config.Host, config.Port, config.Username, config.Password);
                else
                    _scpClient = new ScpClientWrapper(config.Host, config.Port, config.Username, keyFiles);
            }
            else
            {
                _scpClientExternal = true;
                _scpClient = new ScpClientWrapper(scpClient);
            }

            _config = config;

            // The first sudo call only caches credentials and discards its output, so the password
            // prompt never mixes with the tool's output. The second sudo then reads the password
            // again from stdin for the actual command. The password is quoted so that shell
            // metacharacters in it stay literal.
            _sudo = config.SudoRequired
                ? " echo " + Quote(config.Password) + " | sudo -S date >/dev/null 2>&1; echo " + Quote(config.Password) +
                  " | sudo -S "
                : "";

            // Path.Combine with a single argument returns it unchanged, so the path is simply
            // ToolPath + "/" + file name. An empty ToolPath gives "/VirtualControlAPI.py".
            _toolCall = _sudo + "python3 " + Path.Combine(config.ToolPath + "/" + ToolFsDefaults.ToolFileName);

            // Only the ssh client connects here. The scp client is connected lazily by the
            // methods that upload or download.
            if (connectInstantly)
            {
                if (!_sshClient.IsConnected)
                {
                    _sshClient.Connect();
                }
            }
        }
        
        /// <summary>
        ///     Creates a new VirtualControlClient instance with the passed configuration.
        /// </summary>
        /// <param name="config">The configuration to use.</param>
        /// <param name="sshClient"></param>
        /// <param name="scpClient"></param>
        /// <param name="connectInstantly"></param>
        /// <param name="keyFiles"></param>
        public VirtualControlClient(ClientConfiguration config, ISshClient sshClient = null,
            IScpClient scpClient = null, bool connectInstantly = true, params PrivateKeyFile[] keyFiles)
        {
            // Injected clients are used directly, and the external flags stay false. Dispose
            // therefore disconnects and disposes them even though the caller created them.
            if (sshClient == null)
            {
                if (keyFiles == null || keyFiles.Length == 0)
                    _sshClient = new SshClientWrapper(config.Host, config.Port, config.Username, config.Password);
                else
                    _sshClient = new SshClientWrapper(config.Host, config.Port, config.Username, keyFiles);
            }
            else
            {
                _sshClient = sshClient;
            }

            if (scpClient == null)
            {
                if (keyFiles == null || keyFiles.Length == 0)
                    _scpClient = new ScpClientWrapper(config.Host, config.Port, config.Username, config.Password);
                else
                    _scpClient = new ScpClientWrapper(config.Host, config.Port, config.Username, keyFiles);
            }
            else
            {
                _scpClient = scpClient;
            }
            
            _config = config;

            _sudo = config.SudoRequired
                ? " echo " + Quote(config.Password) + " | sudo -S date >/dev/null 2>&1; echo " + Quote(config.Password) +
                  " | sudo -S "
                : "";

            _toolCall = _sudo + "python3 " + Path.Combine(config.ToolPath + "/" + ToolFsDefaults.ToolFileName);

            if (connectInstantly)
            {
                // Unlike the other constructor, this one does not check IsConnected first, so an
                // already connected client is connected again.
                _sshClient.Connect();
            }
        }

        /// <summary>
        ///     Quotes a value as a single shell argument.
        /// </summary>
        private static string Quote(string value)
        {
            // Wraps the value in single quotes and turns each embedded quote into '\'' (close,
            // escaped quote, reopen). Example: it's becomes 'it'\''s'. Null becomes ''.
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        /// <summary>
        ///     Get api version
        /// </summary>
        public async Task<string> GetApiVersion()
        {
            return await _sshClient.RunCommandAsync(Command("--version"));
        }

        /// <summary>
        ///     Constructs the command passed as argument to the elrevia virtualcontrolapi tool.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private string Command(string arg)
        {
            return _toolCall + " " + arg;
        }

        /// <summary>
        ///     Add an instance to the tool and creates necessary files which might take some time.
        /// </summary>
        /// <param name="name">Name the new instance is created with.</param>
        /// <param name="type">The type if the newly created instance</param>
        /// <returns></returns>
        public async Task AddInstanceAsync(string name, ProductType type = ProductType.Runtime)
        {
            var command = "-a " + Quote(name);
            // Runtime and any other product type add no flag, so they rely on the tool's default.
            if (type == ProductType.Gateway)
                command += " --gateway";
            else if (type == ProductType.SafetyRuntime)
                command += " --safety";
            else if (type == ProductType.SafetyTimeprovider)
                command += " --timeprovider";
            await _sshClient.RunCommandAsync(Command(command));
        }

        /// <summary>
        ///     Copy an instance on the same filesystem.
        /// </summary>
        /// <param name="name">The name of the source instance.</param>
        /// <param name="newinstancename">The name of the instance to create.</param>
        /// <returns>The name of the copied instance (possible adapted).</returns>
        public async Task<string> DuplicateInstanceAsync(string name, string newinstancename)
        {
            return await _sshClient.RunCommandAsync(Command("--copy-instance " + Quote(name) + " " + Quote(newinstancename)));
        }

        /// <summary>
        /// Import instance from ouside PLC
        /// </summary>
        /// <param name="name">instance to import</param>
        /// <param name="zipStream">zip file</param>
        /// <returns></returns>
        public async Task<string> ImportInstanceFromFileAsync(string name, Stream zipStream)
        {
            // The name is not quoted in this path. The path is quoted when passed to the tool and
            // to rm, but not in mkdir.
            var filepath = ToolFsDefaults.GetDefaultXportInstDir(_config.Username);
            var importPath = filepath + "/" + name + ".zip";
            var wasConnected = _scpClient.IsConnected;
            // Runs the rm in finally, so the staged zip is removed even when the upload or the
            // import fails. A failing rm then replaces the original exception.
            try
            {
                await _sshClient.RunCommandAsync(("mkdir -p " + filepath).Trim());
                // Connects the scp client if needed, like ImportImageFromFileAsync.
                if (!_scpClient.IsConnected)
                    _scpClient.Connect();
                _scpClient.Upload(zipStream, importPath);
                await _sshClient.RunCommandAsync(Command("--import-instance " + Quote(name) + " " + Quote(importPath)));
            }
            finally
            {
                // remove temporary uploaded zip
                await _sshClient.RunCommandAsync(("rm " + Quote(importPath)).Trim());
                if (!wasConnected)
                    _scpClient.Disconnect();
            }
            // Returns the remote staging path, which has already been deleted by the time the
            // caller receives it.
            return importPath;
        }

        /// <summary>
        /// Export instance from PLC
        /// </summary>
        /// <param name="name">instance name</param>
        /// <param name="zipStream">stream for download</param>
        /// <returns></returns>
        public async Task<string> ExportInstanceToFileAsync(string name, Stream zipStream)
        {
            var filepath = ToolFsDefaults.GetDefaultXportInstDir(_config.Username);
            var exportPath = filepath + "/" + name + ".zip";
            var wasConnected = _scpClient.IsConnected;
            try
            {
                await _sshClient.RunCommandAsync(("mkdir -p " + filepath).Trim());
                // The tool writes the zip before the download reads it, and the finally block
                // deletes it afterwards, so this order is required.
                await _sshClient.RunCommandAsync(Command("--export-instance " + Quote(name) + " " + Quote(exportPath)));
                if (!_scpClient.IsConnected)
                    _scpClient.Connect();
                _scpClient.Download(exportPath, zipStream);
            }
            finally
            {
                // remove temporary export zip
                await _sshClient.RunCommandAsync(("rm " + Quote(exportPath)).Trim());
                if (!wasConnected)
                    _scpClient.Disconnect();
            }
            return exportPath;
        }

        /// <summary>
        ///     Start instances.
        /// </summary>
        /// <param name="names">The names of the instances to start.</param>
        /// <returns>The names of the started instances.</returns>
        public async Task<string> StartInstancesAsync(params string[] names)
        {
            return await StartInstancesAsync(false, names);
        }

        /// <summary>
        /// Start instances with maintenance mode param
        /// </summary>
        /// <param name="maintenanceMode">Whether to start the service in maintenance mode.
        /// Solely applicable when the instance is set to auto-start.</param>
        /// <param name="names">The names of the instances to start.</param>
        /// <returns>The names of the started instances</returns>
        public async Task<string> StartInstancesAsync(bool maintenanceMode, params string[] names)
        {
            // With an empty names array this sends a bare "-r" and gets a zero timeout.
            var nameArgs = string.Join(" ", names.Select(Quote)).TrimEnd();
            var commandText = "-r " + nameArgs;
            if (maintenanceMode)
            {
                commandText += " --maintenance-mode";
            }

            // Example: three names give a 60-second command timeout.
            return await _sshClient.RunCommandAsync(Command(commandText),
                System.TimeSpan.FromSeconds(timeoutPerInstance * names.Length));
        }

        /// <summary>
        ///     Start all instances. Instances with autostart will be excluded.
        /// </summary>
        public async Task<string> StartAllInstancesAsync()
        {
            return await _sshClient.RunCommandAsync(Command("--run-all"));
        }

        /// <summary>
        ///     Stop instances.
        /// </summary>
        /// <param name="name">The names of the instances to stop.</param>
        /// <returns>The names of the stopped instances.</returns>
        public async Task<string> StopInstancesAsync(params string[] name)
        {
            // An empty array sends a bare "-s"; there is no guard like the one in
            // DeleteImagesAsync.
            return await _sshClient.RunCommandAsync(Command("-s " + string.Join(" ", name.Select(Quote)).TrimEnd()));
        }

        /// <summary>
        ///     Stop all instances.
        /// </summary>
        public async Task<string> StopAllInstancesAsync()
        {
            return await _sshClient.RunCommandAsync(Command("--stop-all"));
        }


        /// <summary>
        ///     Delete instances.
        /// </summary>
        /// <param name="name">Names of instances to delete.</param>
        /// <returns>The names of the deleted instances.</returns>
        public async Task<string> DeleteInstancesAsync(params string[] name)
        {
            return await _sshClient.RunCommandAsync(Command("-d " + string.Join(" ", name.Select(Quote)).TrimEnd()));
        }

        /// <summary>
        ///     Delete all instances.
        /// </summary>
        public async Task<string> DeleteAllInstancesAsync()
        {
            return await _sshClient.RunCommandAsync(Command("--delete-all"));
        }

        /// <summary>
        ///     Factory reset operation
        /// </summary>
        public async Task<string> FactoryResetAsync()
        {
            // -y is passed so the tool does not stop at a confirmation prompt, which an ssh
            // command without a terminal could not answer.
            return await _sshClient.RunCommandAsync(Command("--purge -y"));
        }

        /// <summary>
        ///     Get instances as the instance name and instance structure.
        /// </summary>
        /// <returns>An dictionary with the name as key and the instance as value.</returns>
        public async Task<Dictionary<string, Instance>> GetInstancesAsync()
        {
            return await _sshClient.RunCommandAsync<Dictionary<string, Instance>>(Command("--list"));
        }

        /// <summary>
        ///     Configures an instance.
        /// </summary>
        /// <param name="name">Name of the instance to configure</param>
        /// <param name="config">The configuration to apply with <see cref="InstanceConfig" /></param>
        /// <returns></returns>
        public async Task<string> ConfigureInstanceAsync(string name, InstanceConfig config)
        {
            // Null properties are left out, so the tool changes only the fields that are set.
            // Default values such as false are still sent, which means Autostart and
            // StartInMaintenanceMode are always written. Enums are serialized by name and bools as
            // strings.
            var serializerSettings = new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter>
                {
                    new BooleanConverter(),
                    new StringEnumConverter()
                }
            };

            var serializerOutput = JsonConvert.SerializeObject(config, serializerSettings);

            // The whole JSON document is passed as one single-quoted shell argument.
            return await _sshClient.RunCommandAsync(Command("--configure-json " + Quote(name) + " " + Quote(serializerOutput)));
        }

        /// <summary>
        ///     Query the configuration of an instance
        /// </summary>
        /// <param name="name">Instance name</param>
        /// <returns>The configuration with <see cref="InstanceConfig" /></returns>
        public async Task<InstanceConfig> GetConfigurationAsync(string name)
        {
            // The generic overload appends --json and throws if the output deserializes to null.
            return await _sshClient.RunCommandAsync<InstanceConfig>(Command("-g " + Quote(name)));
        }

        /// <summary>
        ///     Query the container images present on the device
        /// </summary>
        /// <returns>A dictionary containing tag as name and <see cref="ContainerImage" /> as value.</returns>
        public async Task<Dictionary<string, ContainerImage>> ListImagesAsync()
        {
            return await _sshClient.RunCommandAsync<Dictionary<string, ContainerImage>>(Command("--list-images"));
        }

        /// <summary>
        ///     Transmit a container image from a specified repository.
        /// </summary>
        /// <param name="repoUrl">Tag of the container image to add (e.g. 'v1.0.0'' or 'latest')</param>
        /// <returns></returns>
        public async Task<string> ImportImageFromRepoAsync(string repoUrl)
        {
            return await _sshClient.RunCommandAsync(Command("--import-image " + Quote(repoUrl)));
        }

        /// <summary>
        ///     Transmit a container image from a file verison
        /// </summary>
        /// <param name="tarGzStream">
        ///     Stream of a *.tar.gz file being opened via File.OpenRead(...)
        ///     <seealso cref="ImportImageFromRepoAsync" />
        /// </param>
        /// <returns></returns>
        public async Task<string> ImportImageFromFileAsync(Stream tarGzStream)
        {
            var filepath = ToolFsDefaults.GetDefaultImageDir(_config.Username);
            // A random file name keeps parallel uploads from colliding. The path is not quoted in
            // the commands below.
            var tmpPath = filepath + "/" + Path.GetRandomFileName() + ".tar.gz";
            // The connection state is remembered so that only a connection opened here is closed
            // again in finally.
            var wasConnected = _scpClient.IsConnected;
            try
            {
                await _sshClient.RunCommandAsync(("mkdir -p " + filepath).Trim());
                if (!_scpClient.IsConnected)
                    _scpClient.Connect();
                _scpClient.Upload(tarGzStream, tmpPath);
                await _sshClient.RunCommandAsync(Command("--import-image " + tmpPath));
            }
            finally
            {
                // remove temporary uploaded archive
                await _sshClient.RunCommandAsync(("rm " + tmpPath).Trim());
                if (!wasConnected)
                    _scpClient.Disconnect();
            }

            return tmpPath;
        }

        /// <summary>
        ///     Delete container images with tags
        /// </summary>
        /// <param name="image">Tags of the images to delete</param>
        /// <returns></returns>
        public async Task<string> DeleteImagesAsync(params string[] image)
        {
            // Returns early without calling the tool, so it never receives a bare --remove-image.
            if (image.Any() == false)
            {
                return "No images to delete have been specified.";
            }
            return await _sshClient.RunCommandAsync(
                Command("--remove-image " + string.Join(" ", image.Select(Quote)).TrimEnd())
            );
        }

        /// <summary>
        ///     Delete all container images on the device that are unused.
        /// </summary>
        /// <returns></returns>
        public async Task<string> DeleteAllImagesAsync()
        {
            return await _sshClient.RunCommandAsync(Command("--remove-all-images"));
        }

        /// <summary>
        ///     List all available network adapters
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, NetworkAdapter>> ListNetworkAdaptersAsync()
        {
            return await _sshClient.RunCommandAsync<Dictionary<string, NetworkAdapter>>(
                Command("--show-networkadapters")
            );
        }

        public async Task DeployTool(string directoryPath)
        {
            // SSH: Ensure path is existing
            await _sshClient.RunCommandAsync("mkdir -p " + directoryPath);
        }

        /// <summary>
        ///     Close resources
        /// </summary>
        public void Dispose()
        {
            // Leaves alone a connection supplied through the SshClient overload, because its
            // caller still owns it.
            if (!_sshClientExternal)
            {
                if (_sshClient.IsConnected)
                {
                    _sshClient.Disconnect();
                }
                _sshClient.Dispose();
            }

            if (!_scpClientExternal)
            {
                if (_scpClient.IsConnected)
                {
                    _scpClient.Disconnect();
                }
                _scpClient.Dispose();
            }
        }
    }
}
