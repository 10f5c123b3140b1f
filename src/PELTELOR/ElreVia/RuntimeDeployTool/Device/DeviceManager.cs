/*
 * Keeps a single SSH connection and a matching SCP connection to a remote Linux device, stores the
 * user, host and port in the user option storage, and probes the device into a DeviceInfo record.
 * Connect builds both clients from one ConnectionInfo. _connect then opens SSH and either hands
 * its session to the SCP client through reflection or connects SCP on its own, and emits the
 * connected state. That event starts or stops a background heartbeat through OnConnectedChanged.
 * Every probe, reboot and file read or write builds RemoteCommand objects and passes them to
 * ExecuteCommands, which runs them one at a time on the calling thread while pumping Windows Forms
 * messages, and writes exit codes and output back into each command. The shared static fields
 * (clients, progress callback, async result and timeout flag) assume one connection and one batch
 * at a time, and Disconnect resets the clients.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Licensing;
using PELTELOR.ElreVia.Core.Make;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common = Renci.SshNet.Common;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Device {
    /// <summary>
    /// All state is static, so the process holds at most one device connection, and every caller
    /// shares the same clients, progress callback and DeviceInfo.
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Null until Connect runs. The heartbeat and ExecuteRemoteCommand test it for null before
        /// use, and Disconnect disposes it and clears it.
        /// </summary>
        private static SshClient sshClient;
        /// <summary>
        /// Built from the same ConnectionInfo as sshClient. After TransferSession succeeds, it uses
        /// the SSH client's session instead of opening its own.
        /// </summary>
        private static ScpClient scpClient;

        /// <summary>
        /// Must run before the first Connect. Otherwise connection events do not reach
        /// OnConnectedChanged, and neither the heartbeat nor the clearing of DeviceInfo happens.
        /// </summary>
        public static void Init()
        {
            MessageService.OnConnectedChanged(OnConnectedChanged);
        }

        /// <summary>
        /// Fixed identifier that names the option subkey holding this class's settings under the
        /// user root.
        /// </summary>
        private static string OptionHelperSubkey
        {
            get
            {
                return "{70176752-CC3B-445B-A875-4AC217B3D0CA}";
            }
        }

        /// <summary>
        /// Evaluated again on every access, so each Username, Host and Port read or write calls
        /// CreateSubKey on the user option root.
        /// </summary>
        private static IOptionKey OptionKey
        {
            get
            {
                return Data.APEnvironment.OptionStorage.GetRootKey(Core.Options.OptionRoot.User).CreateSubKey(OptionHelperSubkey);
            }
        }

        /// <summary>
        /// Held only in memory. Unlike Username, Host and Port, it is never written to option
        /// storage. Connect sets it, and Login_Sudo reads it to feed sudo.
        /// </summary>
        public static string Password { get; private set; }

        /// <summary>
        /// The stored value is used only if it exists as a string. Otherwise the getter returns
        /// DEFAULT_USERNAME, so a fresh profile yields root, which makes Login_Sudo return an empty
        /// prefix.
        /// </summary>
        public static string Username
        {
            get
            {
                if (OptionKey.HasValue(OPT_USERNAME, typeof(string))) {
                    return (string)OptionKey[OPT_USERNAME];
                } else {
                    return DEFAULT_USERNAME;
                }
            }
            set
            {
                OptionKey[OPT_USERNAME] = value;
            }
        }

        /// <summary>
        /// Same pattern as Username: a stored string wins, otherwise DEFAULT_IPADDRESS is returned.
        /// Connect overwrites it on every attempt.
        /// </summary>
        public static string Host
        {
            get
            {
                if (OptionKey.HasValue(OPT_IPADDRESS, typeof(string))) {
                    return (string)OptionKey[OPT_IPADDRESS];
                } else {
                    return DEFAULT_IPADDRESS;
                }
            }
            set
            {
                OptionKey[OPT_IPADDRESS] = value;
            }
        }

        /// <summary>
        /// The stored value must have been saved as an int to be used. Otherwise the getter returns
        /// 22.
        /// </summary>
        public static int Port
        {
            get
            {
                if (OptionKey.HasValue(OPT_PORT, typeof(int))) {
                    return (int)OptionKey[OPT_PORT];
                } else {
                    return DEFAULT_PORT;
                }
            }
            set
            {
                OptionKey[OPT_PORT] = value;
            }
        }

        /// <summary>
        /// Reboots over SSH and reports the result. The first product in the list that implements
        /// ICustomReboot supplies the command, otherwise DefaultRebootCommand is used. The method
        /// disconnects only after a zero exit code. On failure it shows an error and leaves the
        /// connection open.
        /// </summary>
        public static void RebootDevice(List<ProductBase> matchingProducts)
        {
            var rebootCommand = DefaultRebootCommand;
            // Pause after sending the command, in milliseconds. Only a TelsarelUOs custom-reboot
            // product raises it to 10000.
            int timeout = 500; //ms
            if (matchingProducts.Any(product => product is ICustomReboot)) {
                // Only the first matching product is used. Any further ICustomReboot products in
                // the list are ignored.
                ICustomReboot customRebootProduct = matchingProducts.Where(product => product is ICustomReboot).First() as ICustomReboot;
                if (customRebootProduct is TelsarelUOs) {
                    timeout = 10000; //ms
                }
                rebootCommand = customRebootProduct.GetRebootCommand();
            }

            // We first send the command to reboot. If something goes wrong (exitcode not zero), we remind
            // of manually rebooting
            ExecuteCommands(new List<RemoteCommand>() { rebootCommand });
            // Blocks the calling thread for the whole timeout, then lets queued Windows Forms
            // messages run before the exit code is inspected.
            Thread.Sleep(timeout);
            System.Windows.Forms.Application.DoEvents();

            // ExecuteCommands sets Exitcode. When not connected it is -1, so a reboot attempted
            // without a connection reports Error_Reboot.
            if (rebootCommand.Exitcode != 0) {
                UpdateMessage.ShowMessage(Resources.Error_Reboot, Severity.Error);
                return;
            } else {
                UpdateMessage.ShowMessage(Resources.Success_Reboot, Severity.Information);
            }

            // Also emits the disconnected event, which clears DeviceInfo and cancels the
            // heartbeat.
            Disconnect();
        }

        /// <summary>
        /// Returns a new instance on each read, so Exitcode and the output buffers of one reboot
        /// never carry into the next. Login_Sudo is empty for root usernames, so root gets a plain
        /// "shutdown -r now". Timeout 0 means ExecuteRemoteCommand starts no timer.
        /// </summary>
        private static RemoteCommand DefaultRebootCommand {
            get {
                return new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"{Login_Sudo} shutdown -r now",
                    ExpectedExitValue = 0,
                    Timeout = 0,
                    Description = Resources.RemoteCommand_TargetReboot
                };
            }
        }

        #region Heartbeat
        /// <summary>
        /// Replaced on each StartHeartbeat. CancelHeartbeat cancels whichever source was created
        /// last.
        /// </summary>
        private static CancellationTokenSource heartbeatCancellationToken;
        /// <summary>
        /// Interval between two probes. The first probe runs one full minute after connecting.
        /// </summary>
        private static readonly TimeSpan heartbeatTimeout = TimeSpan.FromMinutes(1);

        // Indicates whether to disconnect and clean-up in case the connection is dead
        private static bool disconnectAfterHeartbeat = false;

        /// <summary>
        /// Subscribed in Init. A false value resets DeviceInfo, whose setter emits an update, so
        /// listeners see the device data cleared on disconnect.
        /// </summary>
        private static void OnConnectedChanged(Boolean isConnected)
        {
            if (isConnected) {
                StartHeartbeat();
            } else {
                DeviceInfo = default;
                CancelHeartbeat();
            }
        }

        /* Execute the Heartbeat when we are connected to a device to maintain the connection */
        private async static void StartHeartbeat()
        {
            // A new source per connection, so a cancelled token from an earlier session cannot
            // stop the new loop.
            heartbeatCancellationToken = new CancellationTokenSource();
            // Remark: Under net.framework 4.6.1 this will be executed on the UI Thread!
            // so use Task.Run 
            await Task.Run(() => Heartbeat(heartbeatCancellationToken.Token));
            // Clean-up/disconnect in case the connection is dead
            if (disconnectAfterHeartbeat) {
                // The flag is reset before Disconnect, so a later heartbeat that ends through a
                // normal cancel does not disconnect again.
                disconnectAfterHeartbeat = false;
                Disconnect();
            }
        }

        /// <summary>
        /// Safe to call before any heartbeat was started, because of the null-conditional.
        /// </summary>
        private static void CancelHeartbeat()
        {
            heartbeatCancellationToken?.Cancel();
        }

        /* Execute periodically and request any output (true) to check whether the session and the connection are still alive */
        private static async Task Heartbeat(CancellationToken cancellationToken)
        {
            // Loops until cancelled or until sshClient becomes null.
            while (!cancellationToken.IsCancellationRequested) {
                try {
                    // The token is passed to Delay, so a cancel ends the wait at once through
                    // TaskCanceledException instead of after the full minute.
                    await Task.Delay(heartbeatTimeout, cancellationToken);
                }
                catch (TaskCanceledException) {
                    break;
                }

                // client is disconnected, stop
                if (sshClient == null) {
                    return;
                }

                try {
                    // A blocking round trip on the thread-pool thread. Only exceptions matter
                    // here; the output and exit status are ignored.
                    sshClient.RunCommand(" echo heartbeat");
                } catch (Common.SshConnectionException e) {
                    // A broken connection and any other failure are handled the same way. Both set
                    // the flag and cancel their own token, so the loop exits and StartHeartbeat
                    // calls Disconnect after the await.
                    UpdateMessage.ShowMessage(String.Format(Resources.ErrorConnection_Heartbeat, e.Message), Severity.Error);
                    disconnectAfterHeartbeat = true;
                    CancelHeartbeat();
                } catch (Exception e) {
                    UpdateMessage.ShowMessage(String.Format(Resources.Error_Heartbeat, e.Message), Severity.Error);
                    disconnectAfterHeartbeat = true;
                    CancelHeartbeat();
                }
            }
        }
        #endregion

        /// <summary>
        /// Backing field. GetInitProcessForProduct and GetPackageMgmtForPackageType read it
        /// directly, so its lists must have been filled by ReadDeviceInfo first.
        /// </summary>
        private static DeviceInfo deviceInfo;
        /// <summary>
        /// The setter is private and emits EmitDeviceInfoUpdated on every assignment, including the
        /// reset to default on disconnect.
        /// </summary>
        public static DeviceInfo DeviceInfo
        {
            get
            {
                return deviceInfo;
            }
            private set
            {
                deviceInfo = value;
                MessageService.EmitDeviceInfoUpdated(deviceInfo);
            }
        }

        /// <summary>
        /// Builds a prefix that runs the command after it through sudo, feeding the password on
        /// stdin. The password is escaped for a bash $'...' string: backslashes are doubled first
        /// and quotes escaped second, so the escapes added for quotes are not doubled again. For
        /// example, a'b becomes a\'b. The first sudo runs date with all output discarded. The
        /// second sudo -S is left open for the command the caller appends. The empty -p prompt
        /// keeps the password prompt out of stderr.
        /// </summary>
        public static string Login_Sudo
        {
            get
            {
                string escapedPassword = (Password ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                string cmd = $" echo $'{escapedPassword}' | sudo -p '' -S date >/dev/null 2>&1; echo $'{escapedPassword}' | sudo -p '' -S";
                // Any username beginning with "root" gets an empty prefix, so callers' commands
                // run directly. Those command strings start with a space, so they still form a
                // valid command line.
                if (Username.StartsWith("root")) {
                    cmd = "";
                }
                return cmd;
            }
        }

        /// <summary>
        /// Returns a handler for the product's init system only if ReadDeviceInfo found that type
        /// on the device. A SysV product gets its active and inactive identifiers passed in. None,
        /// an unhandled enum value and an unsupported type all return null. InitProcesses must be
        /// non-null, so call this only after a successful device read.
        /// </summary>
        public static IInitProcess GetInitProcessForProduct(ProductBase product)
        {
            if (!deviceInfo.InitProcesses.Exists(type => type == product.InitProcessType)) {
                return null;
            }
            // Find matches by equality, so the switch value is always product.InitProcessType
            // itself, and the earlier Exists call guarantees it is present.
            switch (deviceInfo.InitProcesses.Find(type => type == product.InitProcessType)) {
                case InitProcessType.SysV:
                    return new SysVInit(product.SysVActiveIdentifier, product.SysVInactiveIdentifier);
                case InitProcessType.Systemd:
                    return new SystemdInit();
                case InitProcessType.None:
                    return null;
                default:
                    // should never reach here as long as we cover all cases in the enum
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns the first detected manager whose PackageType matches, in the order
        /// ReadPackageManagers added them (DPKG, IPKG, RPM), or null if none matches.
        /// </summary>
        public static IPackageMgmt GetPackageMgmtForPackageType(PackageType packageType)
        {
            return deviceInfo.PackageManagers.Find(tool => tool.PackageType == packageType);
        }

        #region Connect

        /// <summary>
        /// Both clients must exist and report connected. A dropped SCP session therefore counts as
        /// disconnected even while SSH is still up.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return sshClient != null && sshClient.IsConnected && scpClient != null && scpClient.IsConnected;
            }
        }


        /// <summary>
        /// Called from many failure paths as well as by users. It clears the VirtualControl key
        /// files and disposes each client that is still connected. It ends any lengthy operation
        /// shown by MainEditor and emits false, which stops the heartbeat and resets DeviceInfo
        /// through OnConnectedChanged.
        /// </summary>
        public static void Disconnect()
        {
            VirtualControl.KeyFiles = null;
            if (sshClient != null && sshClient.IsConnected) {
                sshClient.Disconnect();
                sshClient.Dispose();
                sshClient = null;
            }
            if (scpClient != null && scpClient.IsConnected) {
                scpClient.Disconnect();
                scpClient.Dispose();
                scpClient = null;
            }
            MainEditor.FinishLengthyOperation();
            MessageService.EmitConnectedChanged(false);
            System.Windows.Forms.Application.DoEvents();
        }

        // keyboard interactivity for 2 factor-authentication
        public static bool Connect(string host, int port, string username, string password, PrivateKeyFile keyFile)
        {
            Username = username;
            Password = password;
            Port = port;
            Host = host;

            var authenticationMethods = new List<AuthenticationMethod>();
            if (keyFile != null) {
                authenticationMethods.Add(new PrivateKeyAuthenticationMethod(username, keyFile));
            }
            var keyboardInteractiveAuth = new KeyboardInteractiveAuthenticationMethod(username);
            // Opens one dialog for each server prompt. strConnectionType tells the dialog whether
            // the ssh or the scp connection is asking. If the dialog is not confirmed with OK, the
            // prompt's Response stays unset.
            keyboardInteractiveAuth.AuthenticationPrompt += (object sender, Common.AuthenticationPromptEventArgs args) => {
                foreach (var prompt in args.Prompts) {
                    KBInteractiveAuthForm form = new KBInteractiveAuthForm(strConnectionType, prompt.Request, host, username);
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        prompt.Response = form.ValidationCode;
                    }
                }
            };
            authenticationMethods.Add(keyboardInteractiveAuth);
            authenticationMethods.Add(new PasswordAuthenticationMethod(username, password));
            // One ConnectionInfo is shared by both clients, so SCP authenticates with the same
            // methods and the same prompt handler when it has to log in separately.
            var connectionInfo = new ConnectionInfo(host, port, username, authenticationMethods.ToArray());
            sshClient = new SshClient(connectionInfo);

            // Scp use the same connection info as SSH
            scpClient = new ScpClient(connectionInfo);
            // Returns false, and leaves both clients disposed and null, when either connection
            // could not be established.
            return _connect();
        }

        /// <summary>
        /// Reads the non-public Session property of the SSH.NET base client from the SSH client and
        /// assigns it to the SCP client, so SCP reuses the already authenticated session instead of
        /// logging in again. Any failure, for example a library build without that property, so
        /// that sessionProperty is null and GetValue throws, is swallowed and reported as false.
        /// </summary>
        private static Boolean TransferSession()
        {
            try {
                var sessionProperty = typeof(BaseClient).GetProperty("Session", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var session = sessionProperty.GetValue(sshClient);
                sessionProperty.SetValue(scpClient, session);
                return true;
            } catch (Exception) {
            }

            return false;
        }

        /// <summary>
        /// Label that the keyboard-interactive dialog shows. It reads "ssh" or "scp" while that
        /// client connects, and "n.a." afterwards.
        /// </summary>
        private static String strConnectionType = "";
        private static bool _connect()
        {
            try {
                strConnectionType = "ssh";
                sshClient.Connect();
                // Only when the session cannot be shared does SCP open its own connection. That
                // may show the two-factor prompt a second time.
                if (!TransferSession()) {
                    strConnectionType = "scp";
                    scpClient.Connect();
                }
                strConnectionType = "n.a.";
                // The state is emitted before success is decided. A true value starts the
                // heartbeat, and a false one makes OnConnectedChanged clear DeviceInfo.
                MessageService.EmitConnectedChanged(sshClient.IsConnected && scpClient.IsConnected);
                if (sshClient.IsConnected && scpClient.IsConnected) {
                    UpdateMessage.ShowMessage("Connected successfully!", Severity.Information);
                    return true;
                }
                UpdateMessage.ShowMessage("Connect failed!", Severity.Error);
                // A half-open state, with one client connected and the other not, is torn down, so
                // IsConnected never stays partly true.
                Disconnect();
            } catch(Exception e) {
                // Disconnect comes before the message, so the error appears after the UI has
                // already switched to disconnected.
                Disconnect();
                UpdateMessage.ShowMessage(e.Message, Severity.Error);
            }
            return false;
        }

        #endregion

        #region Device Info

        /// <summary>
        /// Fills a fresh DeviceInfo and publishes it only when every step succeeds. Any failing
        /// step returns false and leaves the earlier DeviceInfo untouched. The order matters: the
        /// container engine is read before the architectures, because ReadContainerArch depends on
        /// it and may reset it to None. Python and the engine must both be known before
        /// ReadTheVersion. Expects Connect to have created sshClient.
        /// </summary>
        public static bool ReadDeviceInfo()
        {
            if (!sshClient.IsConnected) {
                return false;
            }
            var newDeviceInfo = new DeviceInfo();

            if (!ReadContainerEngine(ref newDeviceInfo)) {
                return false;
            }
            if (!ReadArchitectures(ref newDeviceInfo)) {
                return false;
            }
            if (!ReadDistribution(ref newDeviceInfo)) {
                return false;
            }
            if (!ReadDistVersion(ref newDeviceInfo)) {
                return false;
            }
            // The list must exist before ReadInitProcceses, which only adds to it.
            newDeviceInfo.InitProcesses = new List<InitProcessType>();
            if (!ReadInitProcceses(ref newDeviceInfo)) {
                return false;
            }
            // The same applies here: ReadPackageManagers only appends to this list.
            newDeviceInfo.PackageManagers = new List<IPackageMgmt>();
            if (!ReadPackageManagers(ref newDeviceInfo)) {
                return false;
            }
            if (!ReadHasPython(ref newDeviceInfo)) {
                return false;
            }
            // Publishes the probe results, with the event, before VPLCPool.GetApiVersion runs.
            // Code reading DeviceManager.DeviceInfo during that call sees the new values;
            // TheVersion is filled in by the second assignment.
            DeviceInfo = newDeviceInfo;

            if (!ReadTheVersion(ref newDeviceInfo)) {
                return false;
            }
            DeviceInfo = newDeviceInfo;
            return true;
        }

        /// <summary>
        /// Fills TheVersion from VPLCPool only when the device has a suitable python3 and a
        /// container engine, otherwise an empty string. It returns true in every path; an exception
        /// from GetApiVersion is not caught here.
        /// </summary>
        private static bool ReadTheVersion(ref DeviceInfo deviceInfo)
        {
            if (!deviceInfo.HasPython) {
                deviceInfo.TheVersion = "";
                return true;
            }
            if (deviceInfo.ContainerEngine == ContainerEngine.None) {
                deviceInfo.TheVersion = "";
                return true;
            }

            deviceInfo.TheVersion = VPLCPool.GetApiVersion();
            return true;
        }

        /// <summary>
        /// Fixed remote folder for package files. The trailing slash lets callers append a file
        /// name directly.
        /// </summary>
        public static string Package_Directory_Device
        {
            get
            {
                return "/tmp/";
            }
        }

        /// <summary>
        /// Runs python3 -V and sets HasPython only when the version is at least MinPythonVersion.
        /// For example, "Python 3.11.2" becomes "3.11.2", and Version 3.11.2 &gt;= 3.9, so the
        /// result is true. "Python 3.8.10" stays false and shows Info_CheckPythonVersion. A
        /// non-zero exit or empty output leaves HasPython false with no message. Only an exception
        /// returns false and stops ReadDeviceInfo.
        /// </summary>
        private static bool ReadHasPython(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }
            try {
                var cmdPythonCheck = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"python3 -V",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdPythonCheck });

                deviceInfo.HasPython = false;
                if (cmdPythonCheck.Exitcode == 0 && cmdPythonCheck.stdOutputClean.Length > 0) {
                    if (Version.TryParse(cmdPythonCheck.stdOutputClean.Replace("Python", "").Trim(), out Version v)) {
                        // new Version throws if MinPythonVersion is not a dotted number. The catch
                        // below turns that into Error_CheckPython and a false result.
                        if (v >= new Version(MinPythonVersion)) {
                            deviceInfo.HasPython = true;
                        }
                        else {
                            UpdateMessage.ShowMessage(string.Format(Resources.Info_CheckPythonVersion, v.ToString()), Severity.Information);
                        }
                    }
                    else {
                        UpdateMessage.ShowMessage(Resources.Info_CheckPython, Severity.Information);
                    }
                }

                return true;
            }
            catch (Exception) {
                UpdateMessage.ShowMessage(Resources.Error_CheckPython, Severity.Error);
                return false;
            }
        }

        #region Initialisation Process
        /// <summary>
        /// Probes systemd and SysV independently, so both can be listed. Each command ends with
        /// echo $?, so the command's own exit code is echo's, and the probe's status is the text
        /// printed. Output "0" means systemctl, or ls on /etc/init.d, succeeded.
        /// </summary>
        private static bool ReadInitProcceses(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }

            try {
                // client is connected, we can start our queries
                // check for systemd
                var cmdInitializer = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "systemctl > /dev/null 2>&1 ; echo $?",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdInitializer });
                // Exitcode must be 0 (echo itself ran) and the printed status must contain 0 (the
                // probe succeeded).
                if (cmdInitializer.Exitcode == 0 && cmdInitializer.stdOutputClean.Contains("0")) {
                    deviceInfo.InitProcesses.Add(InitProcessType.Systemd);
                }

                // check for sysv init.d
                cmdInitializer = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "ls /etc/init.d > /dev/null 2>&1 ; echo $?",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdInitializer });
                if (cmdInitializer.Exitcode == 0 && cmdInitializer.stdOutputClean.Contains("0")) {
                    deviceInfo.InitProcesses.Add(InitProcessType.SysV);
                }
            }
            catch (Exception) {
                UpdateMessage.ShowMessage(Resources.Error_DetectInitProcess, Severity.Error);
                return false;
            }

            return true;
        }
        #endregion

        #region Package Management
        /// <summary>
        /// Adds a manager object for each tool family whose static IsAvailable check passes, so the
        /// list can hold several. Finding none is only a warning and still returns true. Only an
        /// exception fails the device read.
        /// </summary>
        private static bool ReadPackageManagers(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }
            try {
                // check for debian based(.deb) package tools (dpkg, opkg, ...)
                if (DPKGPackageMgmt.IsAvailable()) {
                    var newPackageManager = new DPKGPackageMgmt();
                    deviceInfo.PackageManagers.Add(newPackageManager);
                }
                if (IPKGPackageMgmt.IsAvailable()) {
                    var newPackageManager = new IPKGPackageMgmt();
                    deviceInfo.PackageManagers.Add(newPackageManager);
                }
                // check for RPM based (.rpm) package tools (yum, dnf, ...)
                if (RPMPackageMgmt.IsAvailable()) {
                    var newPackageManager = new RPMPackageMgmt();
                    deviceInfo.PackageManagers.Add(newPackageManager);
                }

                // print info if none detected
                if (deviceInfo.PackageManagers.Count == 0) {
                    UpdateMessage.ShowMessage(Resources.PackageManager_UnableToDetect, Severity.Warning);
                }
                return true;
            }
            catch (Exception) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingPackageManager, Severity.Error);
                return false;
            }
        }
        #endregion

        #region System Information
        /// <summary>
        /// Reads the distribution version with three fallbacks, and the first one with non-empty
        /// output wins. In a pipeline the exit code is awk's, so an absent file still exits 0 and
        /// only the length check decides. Examples: VERSION_ID="12" split on quotes prints 12.
        /// lsb_release prints "\t22.04", which stdOutputClean strips to "22.04". issue.net gives
        /// its last word. If all three fail the version is set to empty and the method still
        /// returns true.
        /// </summary>
        private static bool ReadDistVersion(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }

            try {
                // read dist
                var getDistVersion = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "cat /etc/os-release | awk -F'\"' '/^VERSION_ID/{print $2}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistVersion });
                if (getDistVersion.Exitcode == 0 && getDistVersion.stdOutputClean.Length > 0) {
                    deviceInfo.DistVersion = getDistVersion.stdOutputClean;
                    return true;
                }

                // alternative command
                getDistVersion = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "lsb_release -a | awk -F: '/^Release/{print $2}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistVersion });
                if (getDistVersion.Exitcode == 0 && getDistVersion.stdOutputClean.Length > 0) {
                    deviceInfo.DistVersion = getDistVersion.stdOutputClean;
                    return true;
                }

                // alternative command
                getDistVersion = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "cat /etc/issue.net | awk -F' ' '{print $NF}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistVersion });
                if (getDistVersion.Exitcode == 0 && getDistVersion.stdOutputClean.Length > 0) {
                    deviceInfo.DistVersion = getDistVersion.stdOutputClean;
                    return true;
                }

                UpdateMessage.ShowMessage(Resources.Version_UnableToDetect, Severity.Warning);
                deviceInfo.DistVersion = "";

                return true;
            }
            catch (Exception) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingVersion, Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// Same three-step fallback as ReadDistVersion, but for the distribution name. ID=debian
        /// split on '=' prints debian. The lsb_release "Distributor ID" line is trimmed by
        /// stdOutputClean. Otherwise the first word of /etc/issue.net is used. If nothing is found
        /// the name is set to empty, a warning is shown, and the method returns true.
        /// </summary>
        private static bool ReadDistribution(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }

            try {
                // read dist
                var getDistribution = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "cat /etc/os-release | awk -F= '/^ID=/{print $2}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistribution });
                if (getDistribution.Exitcode == 0 && getDistribution.stdOutputClean.Length > 0) {
                    deviceInfo.Distribution = getDistribution.stdOutputClean;
                    return true;
                }

                // alternative command
                getDistribution = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "lsb_release -a | awk -F: '/^Distributor ID/{print $2}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistribution });
                if (getDistribution.Exitcode == 0 && getDistribution.stdOutputClean.Length > 0) {
                    deviceInfo.Distribution = getDistribution.stdOutputClean;
                    return true;
                }

                // alternative command
                getDistribution = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "cat /etc/issue.net | awk -F' ' '{print $1}'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { getDistribution });
                if (getDistribution.Exitcode == 0 && getDistribution.stdOutputClean.Length > 0) {
                    deviceInfo.Distribution = getDistribution.stdOutputClean;
                    return true;
                }

                UpdateMessage.ShowMessage(Resources.Distribution_UnableToDetect, Severity.Warning);
                deviceInfo.Distribution = "";

                return true;
            }
            catch (Exception) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingDistribution, Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// Device, userland and container architectures are read in that order, and the first
        /// failure stops the rest. ReadContainerArch returns false only when SSH is down, so in
        /// practice the device architecture check is what fails here.
        /// </summary>
        private static bool ReadArchitectures(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }

            if (!ReadDeviceArch(ref deviceInfo)) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingDeviceArch, Severity.Error);
                return false;
            }
            if (!ReadUserlandArch(ref deviceInfo)) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingUserlandArch, Severity.Error);
                return false;
            }
            if (!ReadContainerArch(ref deviceInfo)) {
                UpdateMessage.ShowMessage(Resources.Error_DetectingContainerArch, Severity.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the detected engine for its architecture. Docker is tried first, then podman when
        /// the engine is Podman, or DockerPodman and docker gave no answer. Every path except a
        /// lost connection returns true. When no architecture line is found, or an exception
        /// occurs, the engine is also reset to None, which later makes ReadTheVersion leave
        /// TheVersion empty. An unrecognised value keeps the engine and only sets the architecture
        /// to None.
        /// </summary>
        private static bool ReadContainerArch(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }

            if (deviceInfo.ContainerEngine == ContainerEngine.None) {
                deviceInfo.ContainerArch = Architecture.None;
                return true;
            }

            try {
                // run docker cmd to test for architecture
                if (deviceInfo.ContainerEngine == ContainerEngine.Docker || deviceInfo.ContainerEngine == ContainerEngine.DockerPodman) {
                    var cmdCheckDocker = new RemoteCommand() {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = $"{Login_Sudo} docker info",
                        bSuppressStdOutput = true,
                        bCancelOnErrorOutput = true,
                        bNoExpectedExitValue = true,
                        bSuppressErrOutput = true
                    };
                    ExecuteCommands(new List<RemoteCommand>() { cmdCheckDocker });
                    if (cmdCheckDocker.Exitcode == 0) {
                        // Splits stdOutputRaw, because stdOutputClean has its newline characters
                        // removed as control characters and could not be split into lines.
                        var output = cmdCheckDocker.stdOutputRaw.Split('\n');
                        foreach (var line in output) {
                            // docker info prints a line such as "Architecture: x86_64". Only the
                            // first line containing the label is judged, and the method returns
                            // from inside that branch.
                            if (line.Contains("Architecture:")) {
                                if (line.Contains("x86_64")) {
                                    deviceInfo.ContainerArch = Architecture.AMD64;
                                    return true;
                                }

                                if (line.Contains("aarch64")) {
                                    deviceInfo.ContainerArch = Architecture.ARM64;
                                    return true;
                                }

                                if (line.Contains("armv7l")) {
                                    deviceInfo.ContainerArch = Architecture.ARM32;
                                    return true;
                                }

                                if (line.Contains("armv6l")) {
                                    deviceInfo.ContainerArch = Architecture.ARM32;
                                    return true;
                                }

                                UpdateMessage.ShowMessage(Resources.ContainerArch_Unknown, Severity.Warning);
                                deviceInfo.ContainerArch = Architecture.None;
                                return true;
                            }
                        }
                    }
                }
                // run podman cmd to test for architecture
                if (deviceInfo.ContainerEngine == ContainerEngine.Podman || deviceInfo.ContainerEngine == ContainerEngine.DockerPodman) {
                    var cmdCheckPodman = new RemoteCommand() {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = $" podman info", // add sudo when using buildah
                        bSuppressStdOutput = true,
                        bCancelOnErrorOutput = true,
                        bSuppressErrOutput = true,
                        bNoExpectedExitValue = true,
                    };
                    ExecuteCommands(new List<RemoteCommand>() { cmdCheckPodman });
                    if (cmdCheckPodman.Exitcode == 0) {
                        var output = cmdCheckPodman.stdOutputRaw.Split('\n');
                        foreach (var line in output) {
                            // podman info reports the architecture as "arch: amd64", which is why
                            // the labels and the x86 spelling differ from docker's.
                            if (line.Contains("arch:")) {
                                if (line.Contains("amd64")) {
                                    deviceInfo.ContainerArch = Architecture.AMD64;
                                    return true;
                                }

                                if (line.Contains("aarch64")) {
                                    deviceInfo.ContainerArch = Architecture.ARM64;
                                    return true;
                                }

                                if (line.Contains("armv7l")) {
                                    deviceInfo.ContainerArch = Architecture.ARM32;
                                    return true;
                                }

                                if (line.Contains("armv6l")) {
                                    deviceInfo.ContainerArch = Architecture.ARM32;
                                    return true;
                                }

                                UpdateMessage.ShowMessage(Resources.ContainerArch_Unknown, Severity.Warning);
                                deviceInfo.ContainerArch = Architecture.None;
                                return true;
                            }
                        }
                    }
                }

            } catch {
                UpdateMessage.ShowMessage(Resources.Error_DetectingContainerArch, Severity.Warning);
                deviceInfo.ContainerArch = Architecture.None;
                deviceInfo.ContainerEngine = ContainerEngine.None;
                return true;
            }
            // Reached when the commands failed or their output had no architecture line.
            UpdateMessage.ShowMessage(Resources.Error_DetectingContainerArch, Severity.Warning);
            deviceInfo.ContainerEngine = ContainerEngine.None;
            deviceInfo.ContainerArch = Architecture.None;
            return true;
        }

        /// <summary>
        /// Lists the dynamic loaders under /lib* and infers which userland ABIs are installed,
        /// first with the sudo prefix and then without it. A double failure records None and still
        /// returns true. Output with no recognised loader leaves an empty list and only shows an
        /// information message.
        /// </summary>
        private static bool ReadUserlandArch(ref DeviceInfo deviceInfo)
        {
            deviceInfo.UserlandArchs = new List<Architecture>();

            try {
                var cmdUserlandArch = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"{Login_Sudo} ls -la /lib*/ld-linux*",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdUserlandArch });
                if (cmdUserlandArch.Exitcode != 0) {
                    cmdUserlandArch.SSHCommand = " ls -la /lib*/ld-linux*";
                    ExecuteCommands(new List<RemoteCommand>() { cmdUserlandArch });
                }
                if (cmdUserlandArch.Exitcode != 0) {
                    UpdateMessage.ShowMessage(Resources.UserlandArch_Unknown, Severity.Warning);
                    deviceInfo.UserlandArchs.Add(Architecture.None);
                    return true;
                }

                // Checks each line once, and the first matching branch wins. For example,
                // "/lib64/ld-linux-x86-64.so.2" adds AMD64, "ld-linux-armhf.so.3" adds ARM32,
                // "ld-linux-aarch64.so.1" adds ARM64, and a plain "/lib/ld-linux.so.2" adds AMD86.
                // The Contains guards stop repeated loaders of one type from adding it twice.
                using (StringReader reader = new StringReader(cmdUserlandArch.stdOutputRaw)) {
                    string line = string.Empty;
                    do {
                        line = reader.ReadLine();
                        if (line != null) {
                            if (line.Contains("x86-64") && !deviceInfo.UserlandArchs.Contains(Architecture.AMD64)) {
                                deviceInfo.UserlandArchs.Add(Architecture.AMD64);
                            } else if (line.Contains("i386") && !deviceInfo.UserlandArchs.Contains(Architecture.AMD86)) {
                                deviceInfo.UserlandArchs.Add(Architecture.AMD86);
                            } else if (line.Contains("x32") && !deviceInfo.UserlandArchs.Contains(Architecture.AMD86)) {
                                deviceInfo.UserlandArchs.Add(Architecture.AMD86);
                            } else if (line.Contains("armhf") && !deviceInfo.UserlandArchs.Contains(Architecture.ARM32)) {
                                deviceInfo.UserlandArchs.Add(Architecture.ARM32);
                            } else if (line.Contains("aarch64") && !deviceInfo.UserlandArchs.Contains(Architecture.ARM64)) {
                                deviceInfo.UserlandArchs.Add(Architecture.ARM64);
                            } else if (line.Contains("lib/ld-linux.so")) {
                                deviceInfo.UserlandArchs.Add(Architecture.AMD86);
                            }
                        }
                    } while (line != null);
                }

                if (deviceInfo.UserlandArchs.Count == 0) {
                    UpdateMessage.ShowMessage(Resources.UserlandArch_Unknown, Severity.Information);
                }

                return true;
            } catch {
                UpdateMessage.ShowMessage(Resources.Error_DetectingUserlandArch, Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// Tries lscpu first. When its grep matches (exit 0), the result is final, even if the
        /// value is unknown. Only a failed lscpu falls back to the "model name" lines of
        /// /proc/cpuinfo, with and without sudo. This is the only architecture probe that can
        /// return false, when both cpuinfo reads fail, and that aborts ReadDeviceInfo. Output is
        /// lowercased first, so a model name such as "ARMv7 Processor" matches "armv7".
        /// </summary>
        private static bool ReadDeviceArch(ref DeviceInfo deviceInfo)
        {
            try {
                // LSCPU: run 'lscpu | grep ^Architecture:' to get DeviceArchitecture
                var cmdDeviceArchLscpu = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"{Login_Sudo} lscpu | grep ^Architecture:",
                    bSuppressStdOutput = true,
                    bSuppressErrOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,                    
                };
                ExecuteCommands(new List<RemoteCommand>() { cmdDeviceArchLscpu });
                string output = "";
                // grep returns non-zero when no "Architecture:" line exists, for example when
                // lscpu is missing, and that selects the cpuinfo fallback below.
                if (cmdDeviceArchLscpu.Exitcode == 0) {
                    output = cmdDeviceArchLscpu.stdOutputClean.ToLower();
                    if (output.Contains("x86_64")) {
                        deviceInfo.DeviceArch = Architecture.AMD64;
                        return true;
                    }

                    if (output.Contains("i686")) {
                        deviceInfo.DeviceArch = Architecture.AMD86;
                        return true;
                    }

                    if (output.Contains("aarch64")) {
                        deviceInfo.DeviceArch = Architecture.ARM64;
                        return true;
                    }

                    if (output.Contains("armv7l")) {
                        deviceInfo.DeviceArch = Architecture.ARM32;
                        return true;
                    }

                    if (output.Contains("armv6l")) {
                        deviceInfo.DeviceArch = Architecture.ARM32;
                        return true;
                    }
                    UpdateMessage.ShowMessage(Resources.LscpuArch_Unknown, Severity.Warning);
                    deviceInfo.DeviceArch = Architecture.None;
                    return true;
                }

                // CPUInfo check: run 'sudo cat /proc/cpuinfo | grep '^model name'' to get DeviceArchitecture
                var cmdDeviceArchCpuinfo = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = $"{Login_Sudo} cat /proc/cpuinfo | grep '^model name'",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,
                    bSuppressErrOutput = true,
                    Description = Resources.Info_ReadProcCpuinfo
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdDeviceArchCpuinfo });
                // A failure with sudo, such as a wrong password, is retried once without the
                // prefix, reusing the same command object.
                if (cmdDeviceArchCpuinfo.Exitcode != 0) {
                    cmdDeviceArchCpuinfo.SSHCommand = " cat /proc/cpuinfo | grep '^model name'";
                    ExecuteCommands(new List<RemoteCommand>() { cmdDeviceArchCpuinfo });
                }
                if (cmdDeviceArchCpuinfo.Exitcode != 0) {
                    deviceInfo.DeviceArch = Architecture.None;
                    UpdateMessage.ShowMessage(Resources.ProcCpuinfo_Unknown, Severity.Error);
                    return false;
                }

                output = cmdDeviceArchCpuinfo.stdOutputClean.ToLower();
                if (output.Contains("x86_64")) {
                    deviceInfo.DeviceArch = Architecture.AMD64;
                    return true;
                }

                if (output.Contains("aarch64")) {
                    deviceInfo.DeviceArch = Architecture.ARM64;
                    return true;
                }

                if (output.Contains("armv7")) {
                    deviceInfo.DeviceArch = Architecture.ARM32;
                    return true;
                }
                if (output.Contains("armv6")) {
                    deviceInfo.DeviceArch = Architecture.ARM32;
                    return true;
                }
                UpdateMessage.ShowMessage(Resources.ProcCpuinfo_Unknown, Severity.Information);
                deviceInfo.DeviceArch = Architecture.None;
                return true;
            }
            catch {
                UpdateMessage.ShowMessage(Resources.Error_DetectingDeviceArch, Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// Runs "which docker" and "which podman" as one batch and maps the two exit codes to None,
        /// Docker, Podman or DockerPodman. Errors are suppressed, so bCancelOnErrorOutput never
        /// aborts the batch, and the podman check always runs. An SSH-level exception disconnects,
        /// while other exceptions only report and fail.
        /// </summary>
        private static bool ReadContainerEngine(ref DeviceInfo deviceInfo)
        {
            if (!sshClient.IsConnected) {
                return false;
            }
            try {
                var cmdWhichDocker = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "which docker",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,
                    bSuppressErrOutput = true
                };

                var cmdWhichPodman = new RemoteCommand() {
                    CmdType = ConnectionType.SSH,
                    SSHCommand = "which podman",
                    bSuppressStdOutput = true,
                    bCancelOnErrorOutput = true,
                    bNoExpectedExitValue = true,
                    bSuppressErrOutput = true
                };

                ExecuteCommands(new List<RemoteCommand>() { cmdWhichDocker, cmdWhichPodman });

                // Both checks failing is not an error: the device simply has no engine, and the
                // later container steps are skipped.
                if (cmdWhichDocker.Exitcode != 0 && cmdWhichPodman.Exitcode != 0) {
                    deviceInfo.ContainerEngine = ContainerEngine.None;
                    return true;
                }

                if (cmdWhichDocker.Exitcode == 0 && cmdWhichPodman.Exitcode == 0) {
                    deviceInfo.ContainerEngine = ContainerEngine.DockerPodman;
                } else if (cmdWhichDocker.Exitcode == 0) {
                    deviceInfo.ContainerEngine = ContainerEngine.Docker;
                } else if (cmdWhichPodman.Exitcode == 0) {
                    deviceInfo.ContainerEngine = ContainerEngine.Podman;
                }

            }
            catch (Common.SshException ssh) {
                UpdateMessage.ShowMessage(ssh.Message, Severity.Error);
                Disconnect();
                return false;
            }
            catch (Exception e) {
                UpdateMessage.ShowMessage(e.Message, Severity.Error);
                return false;
            }


            return true;
        }

        #endregion

        #endregion

        #region Base Methods

        //Execute Command
        //--------------------------------------------------------------

        private static IAsyncResult asyncRes = null;

        /// <summary>
        /// Runs the commands in order on the calling thread and writes each one's Exitcode,
        /// stdOutputRaw and stdOutputClean back into the caller's objects. When not connected,
        /// every command gets -1 and Disconnect runs. ToList forces the Select so the side effect
        /// actually happens; the reassigned list holds the same objects. A lost connection partway
        /// through marks the current command -1, returns, and leaves the rest unchanged.
        /// </summary>
        public static void ExecuteCommands(List<RemoteCommand> liCommands)
        {
            if (!IsConnected) {
                liCommands = liCommands.Select(cmd => { cmd.Exitcode = -1; return cmd; }).ToList();
                Disconnect();
                return;
            }
            if (liCommands.Count == 0) {
                return;
            }

            // One progress step per command plus one more, shown as user@host.
            BeginCommand(liCommands.Count + 1);
            bool bAbort = false;

            foreach (RemoteCommand Command in liCommands) {
                if (bAbort) {
                    break;
                }
                // Checked again for every command, because an earlier command or the heartbeat may
                // have disconnected in the meantime.
                if (!IsTypeConnected(Command.CmdType)) {
                    Command.Exitcode = -1;
                    Disconnect();
                    return;
                }
                if (callback != null) {
                    callback.TaskProgress(Command.Description);
                }
                if (Command.CmdType == ConnectionType.SSH) {
                    Command.Exitcode = ExecuteRemoteCommand(Command);
                } else {
                    // SCP commands go two ways. Download and Upload use file paths through
                    // TransferFile, whose messages go to sbStdOutput. The stream types use
                    // TransferFileStream, which reads from SCPSourceFilePath for DownloadStream
                    // and writes to SCPDestinationFilePath otherwise, with messages going to
                    // sbErrOutput.
                    if (Command.SCPTransfer == RemoteCommand.SCPType.Download || Command.SCPTransfer == RemoteCommand.SCPType.Upload) {
                        Command.Exitcode = TransferFile(Command.SCPSourceFilePath, Command.SCPDestinationFilePath, Command.SCPTransfer == RemoteCommand.SCPType.Upload, ref Command.sbStdOutput);
                    } else {
                        Command.Exitcode = TransferFileStream(Command.SCPStream, Command.SCPTransfer == RemoteCommand.SCPType.DownloadStream ? Command.SCPSourceFilePath : Command.SCPDestinationFilePath, Command.SCPTransfer == RemoteCommand.SCPType.UploadStream, ref Command.sbErrOutput);
                    }
                }
                // bNoExpectedExitValue turns this check off. A mismatch always shows an error, but
                // only stops the rest of the batch when bCancelOnExitValue is set.
                if (Command.ExpectedExitValue != Command.Exitcode && !Command.bNoExpectedExitValue) {
                    UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ExitValueMismatch, Command.ExpectedExitValue, Command.Exitcode), Severity.Error);
                    if (Command.bCancelOnExitValue) {
                        UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ExitValueMismatchCanceled), Severity.Error);
                        bAbort = true;
                    }
                }

                string message = Command.sbErrOutput.ToString();
                // Each error line is shown unless a pattern in ErrorRegexSuppressList matches it.
                // bCancelOnErrorOutput is checked only inside this branch, so suppressed error
                // output never stops the batch.
                if (!string.IsNullOrWhiteSpace(message) && !Command.bSuppressErrOutput) {
                    string[] lines = message.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < lines.Length; i++) {
                        string line = lines[i];
                        if (!Command.ErrorRegexSuppressList.Any((regex) => { return Regex.IsMatch(line, regex); })) {
                            UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ErrorOutput, line), Severity.Error);
                        }
                    }

                    if (Command.bCancelOnErrorOutput == true) {
                        // The abort takes effect at the top of the next iteration. The current
                        // command still gets its output fields filled.
                        bAbort = true;
                    }
                }

                Command.stdOutputRaw = Command.sbStdOutput.ToString();
                // stdOutputClean drops every control character, including \r, \n and \t, then
                // trims, so "a\nb\n" becomes "ab". Callers that need separate lines read
                // stdOutputRaw instead.
                Command.stdOutputClean = new string(Command.stdOutputRaw.Where(c => !Char.IsControl(c)).ToArray()).Trim();
                if (!string.IsNullOrWhiteSpace(Command.stdOutputRaw) && !Command.bSuppressStdOutput) {
                    string[] lines = Command.stdOutputRaw.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    foreach (var l in lines) {
                        UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_StdOutput, l), Severity.Information);
                    }
                }
            }
            // Skipped on the early return above, but Disconnect ends the lengthy operation in that
            // case.
            EndCommand();
        }

        /// <summary>
        /// Non-null only while a batch runs. BeginCommand creates it, and EndCommand finishes it
        /// and sets it back to null.
        /// </summary>
        private static IProgressCallback callback = null;

        /// <summary>
        /// Starts a non-abortable lengthy operation with NrOfTasks steps. If a callback already
        /// exists, it only reports user@host as progress instead of starting a second operation.
        /// </summary>
        private static void BeginCommand(int NrOfTasks)
        {
            if (callback == null) {
                callback = Data.APEnvironment.Engine.StartLengthyOperation();
                callback.Abortable = false; // we just cancel on first error output
                callback.NextTask(string.Format("{0}@{1} ", Username, Host), NrOfTasks, "");
            } else {
                callback.TaskProgress(string.Format("{0}@{1} ", Username, Host));
            }
        }

        /// <summary>
        /// Returns true only when the client for the command's type exists and is connected. Any
        /// other type counts as not connected.
        /// </summary>
        private static bool IsTypeConnected(ConnectionType type)
        {
            if (type == ConnectionType.SSH && sshClient != null && sshClient.IsConnected) {
                return sshClient.IsConnected;
            } else if (type == ConnectionType.SCP && scpClient != null && scpClient.IsConnected && scpClient.IsConnected) {
                return scpClient.IsConnected;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Runs one SSH command and returns its exit status, or -1 when there is no client, the
        /// client is disconnected, the command text is blank, or the call fails. A non-zero
        /// Timeout, in milliseconds, arms a timer that sets bCancelRemoteCommand. The wait loop
        /// then polls every 100 ms while pumping UI messages, and stops early on that flag.
        /// Non-blank stderr and stdout lines are appended to the command's buffers only when the
        /// command has completed.
        /// </summary>
        private static int ExecuteRemoteCommand(RemoteCommand remoteCommand)
        {
            if (sshClient == null || !sshClient.IsConnected || string.IsNullOrWhiteSpace(remoteCommand.SSHCommand)) {
                return -1;
            }

            int exitcode;
            try {
                // Reset before each command, so a timeout flag left from an earlier command cannot
                // cancel this one.
                bCancelRemoteCommand = false;
                var cmd = sshClient.CreateCommand(remoteCommand.SSHCommand);
                asyncRes = cmd.BeginExecute();

                System.Timers.Timer tim = new System.Timers.Timer();

                if (remoteCommand.Timeout != 0) {
                    tim.Interval = remoteCommand.Timeout;
                    tim.Elapsed += tim_Elapsed;
                    tim.Enabled = true;
                    tim.Start();
                }
                // The loop runs only while a timeout is set. With Timeout 0 the method goes
                // straight on to the checks below.
                while (!asyncRes.IsCompleted && (!bCancelRemoteCommand && remoteCommand.Timeout != 0)) {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }
                if (bCancelRemoteCommand) {
                    UpdateMessage.ShowMessage(string.Format(Resources.RemoteCommand_ErrorOutput, "Timeout"), Severity.Error);
                    // Cancels the remote command after the timeout message has been shown.
                    cmd.CancelAsync();

                }
                if (asyncRes.IsCompleted) {
                    if (!string.IsNullOrEmpty(cmd.Error)) {
                        string[] lines = cmd.Error.Split('\n');
                        for (int i = 0; i < lines.Length; i++) {
                            string line = lines[i];
                            if (remoteCommand.sbErrOutput != null && !string.IsNullOrWhiteSpace(line.Trim())) {
                                remoteCommand.sbErrOutput.AppendLine(line); // add std error output
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(cmd.Result)) {
                        string[] lines = cmd.Result.Split('\n');
                        for (int i = 0; i < lines.Length; i++) {
                            string line = lines[i];
                            if (remoteCommand.stdOutputClean != null && !string.IsNullOrWhiteSpace(line.Trim())) {
                                remoteCommand.sbStdOutput.AppendLine(line);
                            }
                        }
                    }
                }

                // Detaches the handler, so an event still pending from this timer cannot change
                // the flag during the next command.
                if (remoteCommand.Timeout != 0) {
                    tim.Stop();
                    tim.Enabled = false;
                    tim.Elapsed -= tim_Elapsed;
                }

                Thread.Sleep(50);
                System.Windows.Forms.Application.DoEvents();

                exitcode = cmd.ExitStatus;
            }
            catch (Common.SshException ex) {
                // An SSH-level failure is recorded in stdout, together with the server version
                // taken from the SCP client's connection info, and the link is dropped.
                remoteCommand.sbStdOutput.AppendLine("Exception: " + ex.Message);
                remoteCommand.sbStdOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
                Disconnect();
                exitcode = -1;
            } catch {
                exitcode = -1;
            }

            return exitcode;
        }

        /// <summary>
        /// Uploads open the local file read-only and copy it to DestinationFilePath. A missing
        /// local file, or no SCP connection, returns -1 before anything is sent. An SSH exception
        /// disconnects, while other exceptions only append the message and keep the connection.
        /// Every failure path returns -1.
        /// </summary>
        private static int TransferFile(string SourceFilePath, string DestinationFilePath, bool bUpload, ref StringBuilder StdOutput)
        {
            if (scpClient == null || !scpClient.IsConnected || bUpload && !File.Exists(SourceFilePath)) {
                return -1;
            }
            try {
                if (bUpload) {
                    FileStream fs = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read);
                    scpClient.Upload(fs, DestinationFilePath);
                    fs.Close();
                }
                return 0;
            }
            catch (Common.SshException ex) {
                StdOutput.AppendLine("Exception: " + ex.Message);
                StdOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
                Disconnect();
            }
            catch (Exception e) {
                StdOutput.AppendLine("Exception: " + e.Message);
                StdOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
            }
            return -1;
        }

        /// <summary>
        /// Copies between an in-memory or open stream and a remote path in the direction bUpload
        /// gives. The caller owns the stream and its position. A remote "no such file or directory"
        /// returns -1 and keeps the connection, so a missing file can be probed without losing the
        /// link. Other SCP and SSH errors disconnect, and any other exception only appends its
        /// message.
        /// </summary>
        private static int TransferFileStream(Stream stream, string filename, bool bUpload, ref StringBuilder StdErrOutput)
        {
            if (scpClient == null || !scpClient.IsConnected) {
                return -1;
            }
            try {
                if (bUpload) {
                    scpClient.Upload(stream, filename);
                } else {
                    scpClient.Download(filename, stream);
                }
                return 0;
            }
            catch (Common.ScpException ex) {
                StdErrOutput.AppendLine("Exception: " + ex.Message);
                StdErrOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
                if (ex.Message.ToLower().Contains("no such file or directory")) {
                    return -1;
                } else {
                    Disconnect();
                }
            }
            catch (Common.SshException ex) {
                StdErrOutput.AppendLine("Exception: " + ex.Message);
                StdErrOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
                Disconnect();
            }
            catch (Exception e) {
                StdErrOutput.AppendLine("Exception: " + e.Message);
                StdErrOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
            }
            return -1;
        }

        /// <summary>
        /// Downloads the remote file into memory, rewinds it, and returns the lines that are not
        /// blank, with control characters removed. For example, "a=1\r\n\r\nb=2\n" gives ["a=1",
        /// "b=2"]. If the download fails the stream stays empty and the result is an empty list,
        /// because ExecuteCommands reports errors instead of throwing.
        /// </summary>
        public static List<string> GetFileContent(string filepath)
        {
            var stream = new MemoryStream();
            var cmd = new RemoteCommand() {
                CmdType = ConnectionType.SCP,
                SCPTransfer = RemoteCommand.SCPType.DownloadStream,
                SCPStream = stream,
                SCPSourceFilePath = filepath,
                Description = Resources.TV_ReadSettingsFile,
                bSuppressStdOutput = true
            };
            ExecuteCommands(new List<RemoteCommand>() { cmd });
            List<string> lines = new List<string>();

            try {
                // The download leaves the position at the end of the written data, so the stream
                // must be rewound before it is read.
                cmd.SCPStream.Seek(0, SeekOrigin.Begin);
                string settingsContent = new StreamReader(cmd.SCPStream).ReadToEnd();
                var cleanLines = settingsContent.Split('\n').Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
                foreach (var l in cleanLines) {
                    lines.Add(new string(l.Where(c => !Char.IsControl(c)).ToArray()));
                }
                return lines;
            }
            catch (Common.SshException ex) {
                cmd.sbStdOutput.AppendLine("Exception: " + ex.Message);
                cmd.sbStdOutput.AppendLine("SSHServer: " + scpClient.ConnectionInfo.ServerVersion);
                Disconnect();
            }
            catch {
                UpdateMessage.ShowMessage(Resources.Error_TV_ReadSettings, Severity.Error);
            }

            return lines;
        }

        /// <summary>
        /// Joins the lines with \n and writes no trailing newline. UTF8.GetBytes adds no BOM. For
        /// example, ["a", "b"] becomes the three bytes "a\nb". Returns true only when the SCP
        /// upload reported exit code 0. Blank lines written here are dropped again when read back
        /// through GetFileContent.
        /// </summary>
        public static bool SetFileContent(List<string> lines, string filepath)
        {
            var cmd = new RemoteCommand();
            cmd.CmdType = ConnectionType.SCP;
            cmd.SCPTransfer = RemoteCommand.SCPType.UploadStream;
            var newContent = string.Join("\n", lines);
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(newContent));
            cmd.SCPStream = stream;
            cmd.SCPDestinationFilePath = filepath;
            cmd.Description = string.Format(Resources.WriteFile, filepath);
            cmd.bSuppressErrOutput = true;
            cmd.bSuppressStdOutput = true;
            ExecuteCommands(new List<RemoteCommand>() { cmd });
            return cmd.Exitcode == 0;
        }

        /// <summary>
        /// Finishes the progress operation and clears the callback, so the next batch starts a
        /// fresh one.
        /// </summary>
        private static void EndCommand()
        {
            if (callback != null) {
                callback.Finish();
                callback = null;
            }
        }

        /// <summary>
        /// Set by tim_Elapsed and read by the wait loop in ExecuteRemoteCommand.
        /// </summary>
        private static bool bCancelRemoteCommand = false;
        /// <summary>
        /// System.Timers raises this on a thread-pool thread. The handler stops the timer so it
        /// fires only once, and sets the flag only if the command has not completed yet.
        /// </summary>
        private static void tim_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer t = sender as System.Timers.Timer;
            t.Stop();
            t.Enabled = false;
            if (!asyncRes.IsCompleted) {
                bCancelRemoteCommand = true;
            }
        }

        #endregion

        #region Information Dialog
        /// <summary>
        /// Command for the system information dialog. head caps the output at 1000 lines, and the
        /// output is kept out of the message log.
        /// </summary>
        public static RemoteCommand SystemInformationCommand_CpuInfo
        {
            get
            {
                return new RemoteCommand() {
                    Description = Resources.SystemInfoDialog_Cmd_CpuInfo,
                    bSuppressStdOutput = true,
                    SSHCommand = $"cat /proc/cpuinfo | head -n 1000"
                };
            }
        }

        /// <summary>
        /// Uses ip when it exists and falls back to /sbin/ifconfig otherwise, then appends a blank
        /// line and the routing table. Each part is limited by head.
        /// </summary>
        public static RemoteCommand SystemInformationCommand_NetworkInfo
        {
            get
            {
                return new RemoteCommand() {
                    Description = Resources.SystemInfoDialog_Cmd_NetworkInfo,
                    bSuppressStdOutput = true,
                    SSHCommand = $"(which ip >/dev/null && ip addr show | head -n 1500) || (/sbin/ifconfig -a | head -n 1500); (echo; /sbin/route -n | head -n 100);"
                };
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Gives out the client that is currently live, or null after Disconnect, so callers must
        /// check before each use.
        /// </summary>
        public static SshClient SshClient
        {
            get
            {
                return sshClient;
            }
        }

        public static ScpClient ScpClient
        {
            get
            {
                return scpClient;
            }
        }
        #endregion
        #region private
        /// <summary>
        /// Value names under OptionKey for the three saved connection settings.
        /// </summary>
        private static readonly string OPT_USERNAME = "username";
        private static readonly string OPT_IPADDRESS = "ipaddress";
        private static readonly string OPT_PORT = "port";

        /// <summary>
        /// Used whenever no value is stored. A root default also means Login_Sudo adds no sudo
        /// prefix.
        /// </summary>
        private const string DEFAULT_USERNAME = "root";
        private const string DEFAULT_IPADDRESS = "192.168.xxx.yyy";
        private const int DEFAULT_PORT = 22;

        /// <summary>
        /// Public and writable. ReadHasPython parses it with new Version on each device read, so it
        /// must stay a dotted version string such as "3.9".
        /// </summary>
        public static string MinPythonVersion = "3.9";
        #endregion
    }
}
