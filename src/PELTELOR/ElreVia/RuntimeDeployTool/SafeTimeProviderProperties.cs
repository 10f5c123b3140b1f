/*
 * Holds the editable run settings of the safe time provider on a device and writes them back.
 * Depending on the target's init type, the constructor reads either the systemd unit file or the
 * SysV init-vars file into settingLines. It then parses each known setting into nullable backing
 * fields, whose getters fall back to defaults. The IP and numeric setters mark the object dirty
 * once construction is done, re-run their own check and report overall validity through the
 * setSaveEnabled callback. Save applies the current values to settingLines, uploads them to a
 * temporary file and moves or copies that file into place with sudo over SSH, reloading systemd
 * when it is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool {

    public class SafeTimeProviderProperties : IEditableProperties {

        /// <summary>
        /// Receives the result of every validation so the caller can enable or disable saving; it
        /// is already called during construction whenever a validated setter runs.
        /// </summary>
        private readonly Action<bool> setSaveEnabled;
        private readonly LinuxSafeTimeproviderSL target;
        /// <summary>
        /// Stays false while the constructor reads the device file, so the setters used during
        /// reading do not mark the object dirty.
        /// </summary>
        private bool initFinished;
        /// <summary>
        /// Set by any property setter after construction, and cleared by Save whatever Save
        /// returns.
        /// </summary>
        private bool isDirty;

        private const string DEFAULT_TARGET_IP = "127.0.0.1";
        /// <summary>
        /// Null until it is read or set, in which case the getter reports DEFAULT_TARGET_IP. The
        /// nullable fields below follow the same pattern with their own defaults, and the three
        /// bool ones fall back to false.
        /// </summary>
        private string _targetIP = null;

        private const int DEFAULT_CYCLETIME = 3;
        private int? _cycletime = null;

        private const int DEFAULT_PORT = 60000;
        private int? _port = null;

        private const int DEFAULT_PRIO = 55;
        private int? _prio = null;

        private const int DEFAULT_CPU = 0;
        private int? _cpu = null;

        private bool? _enableRedundancy = null;

        private  bool? _enableSyslogDevLog = null;

        private bool? _enableDebugPrints = null;

        private const int DEFAULT_PRINT_TIME = 60;
        private int? _printTime = null;

        /// <summary>
        /// Read and written through a temporary file in /tmp, with a sudo move each way.
        /// </summary>
        private readonly string INITD_VARS_FILE = "/opt/elreviasafetimeprovider/scripts/init-vars";

        /// <summary>
        /// Overwritten with sudo cp on save, followed by a systemd daemon-reload.
        /// </summary>
        private readonly string SYSTEMD_FILE = "/usr/lib/systemd/system/elreviasafetimeprovider.service";

        /// <summary>
        /// Lines of the settings file as last read from the device. Save hands this same list to
        /// the update helpers and uploads it, so writing starts from the content that was read.
        /// </summary>
        private List<string> settingLines = new List<string>();

        /// <summary>
        /// Error text of the first failing check, in the order IP, cycle time, port, priority, CPU,
        /// print time.
        /// </summary>
        private string errorProvider = "";
        /// <summary>
        /// All flags start true, so a check that has never run counts as valid.
        /// </summary>
        private bool isValidIP = true;
        private bool isValidCycletime = true;
        private bool isValidPort = true;
        private bool isValidPrio = true;
        private bool isValidCpu = true;
        private bool isValidPrintTime = true;

        public SafeTimeProviderProperties(LinuxSafeTimeproviderSL target, Action<bool> setSaveEnabled) {
            this.setSaveEnabled = setSaveEnabled;
            this.target = target;
            // An init type other than SysV or Systemd reads nothing, and every property then
            // reports its default.
            if(target.InitProcessType == InitProcessType.SysV) {
                ReadSysV();
            }
            else if(target.InitProcessType == InitProcessType.Systemd) {
                ReadSystemD();
            }

            // Makes sure an IP is stored and checked even when the file had no IP line. Because
            // initFinished is still false, this does not set isDirty, but it does call
            // setSaveEnabled.
            if (_targetIP == null) {
                TargetIP = DEFAULT_TARGET_IP;
            }

            // Only from here on do the setters mark the object dirty.
            initFinished = true;
        }

        private void ReadSystemD() {

            // The result is kept in settingLines so that Save can later write into the same lines.
            settingLines = DeviceManager.GetFileContent(SYSTEMD_FILE);

            // With no lines there is nothing to parse, so the defaults are stored explicitly. CPU
            // and the bool settings stay unset and report 0 and false.
            if (settingLines.Count == 0) {

                // set default values
                Cycletime = DEFAULT_CYCLETIME;
                TargetIP = DEFAULT_TARGET_IP;
                Port = DEFAULT_PORT;
                Priority = DEFAULT_PRIO;
                PrintTime = DEFAULT_PRINT_TIME;

                return;
            }

            // Every line is tested against every setting. A line naming a setting overwrites its
            // value; otherwise the current value is passed back in as the default, so the last
            // matching line wins.
            foreach (var line in settingLines) {
                // target IP
                if (line.Contains(SafeTimeProviderUtil.SETTING_TARGET_IP)) {
                    // Systemd lines are expected as Environment=NAME=value, so the value is field
                    // 2. A '#' before the first '=' marks a commented line, and then the default
                    // is used. A line with fewer than three '='-separated fields also gets the
                    // default.
                    if (!line.Split('=')[0].Contains('#') && line.Split('=').Length > 2 && line.Split('=')[2].Length > 0) {
                        TargetIP = line.Split('=')[2];
                    }
                    else {
                        TargetIP = DEFAULT_TARGET_IP;
                    }
                }

                // cycle time
                Cycletime = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_CYCLETIME, defaultVal: Cycletime);

                // target port
                Port = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_TARGET_PORT, defaultVal: Port);

                // priority
                Priority = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_PRIORITY, defaultVal: Priority);

                // statistic print time
                PrintTime = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_STAT_PRINT_TIME, defaultVal: PrintTime);

                // pinned CPU
                CPU = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_PIN_CPU, defaultVal: CPU);

                // enable redundancy
                Redundancy = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_REDUNDANCY, defaultVal: Redundancy);

                // enable syslog device log
                SyslogDevLog = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_SYSLOG, defaultVal: SyslogDevLog);

                // enable debug prints
                EnableDebugPrints = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_DEBUG, defaultVal: EnableDebugPrints);
            }
        }

        /// <summary>
        /// Reads init-vars by moving the file to /tmp with sudo, reading it there and moving it
        /// back. While the lines are parsed, the file is absent from INITD_VARS_FILE.
        /// </summary>
        private void ReadSysV() {

            // move file to temp directory because of permission issue
            var mvCmd = new RemoteCommand() {
                CmdType = ConnectionType.SSH,
                Description = Resources.RemoteCommand_MoveTempFile,
                bSuppressStdOutput = true,
                SSHCommand = DeviceManager.Login_Sudo  + " mv " + INITD_VARS_FILE + " /tmp/safetimeprovider.tmp "
            };
            var cmds = new List<RemoteCommand>() { mvCmd };
            DeviceManager.ExecuteCommands(cmds);

            settingLines = DeviceManager.GetFileContent(filepath: "/tmp/safetimeprovider.tmp");

            // Unlike ReadSystemD this branch does not return, but the loop below then has nothing
            // to iterate and the move back still runs.
            if (settingLines.Count == 0) {

                // set default values
                Cycletime = DEFAULT_CYCLETIME;
                TargetIP = DEFAULT_TARGET_IP;
                Port = DEFAULT_PORT;
                Priority = DEFAULT_PRIO;
                PrintTime = DEFAULT_PRINT_TIME;
            }

            foreach (var line in settingLines) {
                // target IP
                if (line.Contains(SafeTimeProviderUtil.SETTING_TARGET_IP)) {
                    if (line.Split('=').Length > 1 && line.Split('=')[1].Length > 0) {
                        TargetIP = line.Split('=')[1];
                    }
                    else {
                        TargetIP = DEFAULT_TARGET_IP;
                    }
                }

                // cycle time
                Cycletime = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_CYCLETIME, defaultVal: Cycletime);

                // target port
                Port = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_TARGET_PORT, defaultVal: Port);

                // priority
                Priority = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_PRIORITY, defaultVal: Priority);

                // statistic print time
                PrintTime = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_STAT_PRINT_TIME, defaultVal: PrintTime);

                // pinned CPU
                CPU = MatchIntSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_PIN_CPU, defaultVal: CPU);

                // enable redundancy
                Redundancy = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_REDUNDANCY, defaultVal: Redundancy);

                // enable syslog device log
                SyslogDevLog = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_SYSLOG, defaultVal: SyslogDevLog);

                // enable debug prints
                EnableDebugPrints = MatchBoolSetting(line: line, settingName: SafeTimeProviderUtil.SETTING_DEBUG, defaultVal: EnableDebugPrints);
            }

            // move file back to init-vars
            var moveBackCmd = new RemoteCommand() {
                CmdType = ConnectionType.SSH,
                Description = Resources.RemoteCommand_MoveTempFile,
                bSuppressStdOutput = true,
                SSHCommand = DeviceManager.Login_Sudo + " mv /tmp/safetimeprovider.tmp " + INITD_VARS_FILE
            };
            // The move back runs whether or not any lines were read, which puts the file back at
            // INITD_VARS_FILE.
            var c = new List<RemoteCommand>() { moveBackCmd };
            DeviceManager.ExecuteCommands(c);
        }

        /// <summary>
        /// For a line that names the setting, returns true when the regex finds a match and false
        /// otherwise. For example, N=true yields true and N=false yields false. A line without the
        /// name returns defaultVal unchanged, which lets the caller carry the current value through
        /// every line. A new Regex is built on each call.
        /// </summary>
        private bool MatchBoolSetting(string line, string settingName, bool defaultVal) {
            if (line.Contains(settingName)) {
                var pattern = settingName + "=\\btrue\\b|\\bTRUE\\b|\\bTrue\\b";
                var regex = new Regex(pattern);
                var match = regex.Match(line);
                if (match.Success) {
                    return true;
                }

                return false;
            }

            return defaultVal;
        }

        /// <summary>
        /// Takes the first run of digits right after settingName=. For a setting named N, the line
        /// N=5 gives 5. N= or N=-3 do not match and keep defaultVal. N=99999999999 matches, but
        /// int.TryParse fails on the overflow, so defaultVal is kept there too.
        /// </summary>
        private int MatchIntSetting(string line, string settingName, int defaultVal) {
            if (line.Contains(settingName)) {
                var pattern = settingName + "=(\\d+)";
                var regex = new Regex(pattern);
                var match = regex.Match(line);
                if (match.Success) {
                    if (int.TryParse(match.Groups[1].Value, out int val)) {
                        return val;
                    }
                }
            }
            return defaultVal;
        }

        /// <summary>
        /// Runs after each validated setter and passes the combined result to the callback, which
        /// enables or disables saving.
        /// </summary>
        private void ValidateConfig() {
            setSaveEnabled(IsValidConfig());
        }

        /// <summary>
        /// All six flags must hold. Otherwise errorProvider takes the message of the first failing
        /// flag in a fixed order, so with both IP and port invalid, only the IP message is shown.
        /// </summary>
        private bool IsValidConfig() {
            bool valid = isValidIP && isValidCycletime && isValidPort && isValidPrio && isValidCpu && isValidPrintTime;
            if (valid) {
                return valid;
            } else if (!isValidIP) {
                errorProvider = Resources.ConfigureTimeprovider_ErrorIP;
            } else if (!isValidCycletime) {
                errorProvider = Resources.ConfigureTimepmrovider_ErrorCycletime;
            } else if (!isValidPort) {
                errorProvider = Resources.ConfigureTimepmrovider_ErrorPort;
            } else if (!isValidPrio) {
                errorProvider = Resources.ConfigureTimeProvider_ErrorPriority;
            } else if (!isValidCpu) {
                errorProvider = Resources.ConfigureTimeProvider_ErrorCpu;
            } else if (!isValidPrintTime) {
                errorProvider = Resources.ConfigureTimeProvider_ErrorPrintTime;
            }
            return valid;
        }

        /// <summary>
        /// Returns the text last set by IsValidConfig; it is an empty string until a check has
        /// failed.
        /// </summary>
        public string GetErrorProviderText() {
            return errorProvider;
        }

        public bool IsDirty() {
            return isDirty;
        }

        /// <summary>
        /// Writes back in the same format the constructor read, chosen again from
        /// target.InitProcessType. With neither SysV nor Systemd, nothing is written and true is
        /// returned.
        /// </summary>
        public bool Save() {

            bool successes = true;
            if(target.InitProcessType == InitProcessType.SysV) {
                successes = SaveSysV();
            }
            else if(target.InitProcessType == InitProcessType.Systemd) {
                successes = SaveSystemD();
            }

            // Dirty is cleared even when saving failed.
            isDirty = false;
            return successes;
        }

        /// <summary>
        /// Writes every property, including the bool ones, into settingLines through
        /// UpdateSystemdVariable. It then uploads the lines to /tmp/safetimeprovider.tmp, copies
        /// that file over SYSTEMD_FILE with sudo and reloads systemd. A failing step shows an error
        /// message and returns false, so the later steps do not run.
        /// </summary>
        private bool SaveSystemD() {
            // target IP
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: TargetIP,
                settingName: SafeTimeProviderUtil.SETTING_TARGET_IP
            );

            // cycle time
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: Cycletime,
                settingName: SafeTimeProviderUtil.SETTING_CYCLETIME
            );

            // target port
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: Port,
                settingName: SafeTimeProviderUtil.SETTING_TARGET_PORT
            );

            // pinned CPU
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: CPU,
                settingName: SafeTimeProviderUtil.SETTING_PIN_CPU
            );

            // priority
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: Priority,
                settingName: SafeTimeProviderUtil.SETTING_PRIORITY
            );

            // enable redundancy
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: Redundancy,
                settingName: SafeTimeProviderUtil.SETTING_REDUNDANCY
            );

            // enable syslog device log
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: SyslogDevLog,
                settingName: SafeTimeProviderUtil.SETTING_SYSLOG
            );

            // enable debug prints
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: EnableDebugPrints,
                settingName: SafeTimeProviderUtil.SETTING_DEBUG
            );

            // statistic print time
            SafeTimeProviderUtil.UpdateSystemdVariable(
                settingLines: settingLines,
                val: PrintTime,
                settingName: SafeTimeProviderUtil.SETTING_STAT_PRINT_TIME
            );

            // upload settings file to target
            var uploaded = DeviceManager.SetFileContent(
                lines: settingLines,
                filepath: "/tmp/safetimeprovider.tmp"
            );

            // A failed upload returns before anything on the device has been changed.
            if (!uploaded) {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_TransferProduct, Resources.TemporarySaveFile), PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            // copy file to destination
            var RCCopyFile = new RemoteCommand() {
                CmdType = ConnectionType.SSH,
                Description = Resources.RemoteCommand_MoveTempFile,
                bSuppressStdOutput = true,
                SSHCommand = DeviceManager.Login_Sudo + " cp /tmp/safetimeprovider.tmp " + SYSTEMD_FILE
            };
            // The command is run as sudo cp, so the temporary file stays in /tmp afterwards.
            var c = new List<RemoteCommand>() { RCCopyFile };
            DeviceManager.ExecuteCommands(c);

            // Exitcode is read from the command object after ExecuteCommands has run it.
            if (RCCopyFile.Exitcode != 0) {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_MovingFile, SYSTEMD_FILE), PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            // reload service
            var RCReloadService = new RemoteCommand() {
                CmdType = ConnectionType.SSH,
                Description = Resources.RemoteCommand_ReloadService,
                bSuppressStdOutput = true,
                SSHCommand = DeviceManager.Login_Sudo + " systemctl daemon-reload"
            };
            // daemon-reload makes systemd reread the changed unit file, so it has to come after
            // the copy.
            var cmds = new List<RemoteCommand>() { RCReloadService };
            DeviceManager.ExecuteCommands(cmds);

            // A failed reload still leaves the new unit file in place while Save reports failure.
            if (RCReloadService.Exitcode != 0) {
                UpdateMessage.ShowMessage(Resources.Error_ReloadingService, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same steps as SaveSystemD, using init-vars lines through UpdateInitVarsSetting and a
        /// temporary file of its own. That file is moved rather than copied into INITD_VARS_FILE,
        /// and no service is reloaded.
        /// </summary>
        private bool SaveSysV() {
            // target IP
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: TargetIP,
                settingName: SafeTimeProviderUtil.SETTING_TARGET_IP
            );

            // cycle time
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: Cycletime,
                settingName: SafeTimeProviderUtil.SETTING_CYCLETIME
            );

            // target port
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: Port,
                settingName: SafeTimeProviderUtil.SETTING_TARGET_PORT
            );

            // pinned CPU
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: CPU,
                settingName: SafeTimeProviderUtil.SETTING_PIN_CPU
            );

            // priority
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: Priority,
                settingName: SafeTimeProviderUtil.SETTING_PRIORITY
            );

            // enable redundancy
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: Redundancy,
                settingName: SafeTimeProviderUtil.SETTING_REDUNDANCY
            );

            // enable syslog device log
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: SyslogDevLog,
                settingName: SafeTimeProviderUtil.SETTING_SYSLOG
            );

            // enable debug prints
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: EnableDebugPrints,
                settingName: SafeTimeProviderUtil.SETTING_DEBUG
            );

            // statistic print time
            SafeTimeProviderUtil.UpdateInitVarsSetting(
                settingLines: settingLines,
                val: PrintTime,
                settingName: SafeTimeProviderUtil.SETTING_STAT_PRINT_TIME
            );

            // upload settings file to target
            var uploaded = DeviceManager.SetFileContent(
                lines: settingLines,
                filepath: "/tmp/safetimeprovider_init-vars"
            );

            // A failed upload returns before INITD_VARS_FILE is touched.
            if (!uploaded) {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_TransferProduct, Resources.TemporarySaveFile), PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            // move file to destination
            var RCCopyFile = new RemoteCommand() {
                CmdType = ConnectionType.SSH,
                Description = Resources.RemoteCommand_MoveTempFile,
                bSuppressStdOutput = true,
                SSHCommand = DeviceManager.Login_Sudo + " mv /tmp/safetimeprovider_init-vars " + INITD_VARS_FILE
            };
            // The mv replaces INITD_VARS_FILE with the uploaded lines and removes the temporary
            // file.
            var c = new List<RemoteCommand>() { RCCopyFile };
            DeviceManager.ExecuteCommands(c);

            // A non-zero exit code of the move is reported as a failure to move to
            // INITD_VARS_FILE.
            if (RCCopyFile.Exitcode != 0) {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_MovingFile, INITD_VARS_FILE), PELTELOR.ElreVia.Core.Messages.Severity.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The attributes give resource keys for the display name, category and description. The
        /// setter stores a value even when it is invalid; an invalid value only disables saving
        /// through ValidateConfig.
        /// </summary>
        [LocalizedDisplayName("ConfigureTimeProvider_TargetIP")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_TargetIP", typeof(Resources))]
        public string TargetIP {
            get {
                if (_targetIP == null) {
                    return DEFAULT_TARGET_IP;
                }

                return _targetIP;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                // Stored before the check, because checkTargetIP reads the value back through the
                // getter.
                _targetIP = value;

                checkTargetIP();
                ValidateConfig();
            }
        }

        private void checkTargetIP() {
            isValidIP = false;
            string pattern = @"^[a-zA-Z0-9-_.]+\z";
            isValidIP = Regex.IsMatch(TargetIP, pattern);
        }

        [LocalizedDisplayName("ConfigureTimeProvider_Cycletime")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_Cycletime", typeof(Resources))]
        public int Cycletime {
            get {
                if (!_cycletime.HasValue) {
                    return DEFAULT_CYCLETIME;
                }

                return _cycletime.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _cycletime = value;

                checkCycletime();
                ValidateConfig();
            }
        }

        /// <summary>
        /// Any cycle time of 1 or more passes; 0 or a negative value disables saving.
        /// </summary>
        private void checkCycletime() {
            isValidCycletime = Cycletime > 0;
        }

        [LocalizedDisplayName("ConfigureTimeProvider_Port")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_Port", typeof(Resources))]
        public int Port {
            get {
                if (!_port.HasValue) {
                    return DEFAULT_PORT;
                }

                return _port.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _port = value;

                checkPort();
                ValidateConfig();
            }
        }

        /// <summary>
        /// Any port of 1 or more passes, e.g. DEFAULT_PORT 60000; 0 fails.
        /// </summary>
        private void checkPort() {
            isValidPort = Port > 0;
        }


        [LocalizedDisplayName("ConfigureTimeProvider_Priority")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_Priority", typeof(Resources))]
        public int Priority {
            get {
                if (!_prio.HasValue) {
                    return DEFAULT_PRIO;
                }

                return _prio.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _prio = value;

                checkPrio();
                ValidateConfig();
            }
        }

        /// <summary>
        /// Accepts 1 to 99: DEFAULT_PRIO 55 passes, while 0 and 100 fail.
        /// </summary>
        private void checkPrio() {
            isValidPrio = Priority > 0 && Priority < 100;
        }

        [LocalizedDisplayName("ConfigureTimeProvider_CPU")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_CPU", typeof(Resources))]
        public int CPU {
            get {
                if (!_cpu.HasValue) {
                    return DEFAULT_CPU;
                }

                return _cpu.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _cpu = value;

                checkCpu();
                ValidateConfig();
            }
        }

        /// <summary>
        /// 0 is valid here, matching DEFAULT_CPU; only negative values fail.
        /// </summary>
        private void checkCpu() {
            isValidCpu = CPU >= 0;
        }

        /// <summary>
        /// Reported as false until a value is read or set.
        /// </summary>
        [LocalizedDisplayName("ConfigureTimeProvider_Redundancy")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_Redundancy", typeof(Resources))]
        public bool Redundancy {
            get {
                if (!_enableRedundancy.HasValue) {
                    return false;
                }

                return _enableRedundancy.Value;
            }
            // The bool settings have no check, so their setters only mark the object dirty and
            // never call the save callback.
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _enableRedundancy = value;
            }
        }

        [LocalizedDisplayName("ConfigureTimeProvider_SyslogDevLog")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_SyslogDevLog", typeof(Resources))]
        public bool SyslogDevLog {
            get {
                if (!_enableSyslogDevLog.HasValue) {
                    return false;
                }

                return _enableSyslogDevLog.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _enableSyslogDevLog = value;
            }
        }

        [LocalizedDisplayName("ConfigureTimeProvider_EnableDebugPrints")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_EnableDebugPrints", typeof(Resources))]
        public bool EnableDebugPrints {
            get {
                if (!_enableDebugPrints.HasValue) {
                    return false;
                }

                return _enableDebugPrints.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _enableDebugPrints = value;
            }
        }

        /// <summary>
        /// Stored and validated like the other numeric settings; it falls back to
        /// DEFAULT_PRINT_TIME 60 while unset.
        /// </summary>
        [LocalizedDisplayName("ConfigureTimeProvider_PrintTime")]
        [CategoryLocalizer("ConfigureTimeProvider_PropertyGrid_Category_Timeprovider", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTimeProvider_PropertyGrid_Description_PrintTime", typeof(Resources))]
        public int PrintTime {
            get {
                if (!_printTime.HasValue) {
                    return DEFAULT_PRINT_TIME;
                }

                return _printTime.Value;
            }
            set {
                if (initFinished) {
                    isDirty = true;
                }
                _printTime = value;

                checkPrintTime();
                ValidateConfig();
            }
        }

        /// <summary>
        /// Any print time of 1 or more passes; 0 or a negative value disables saving.
        /// </summary>
        private void checkPrintTime() {
            isValidPrintTime = PrintTime > 0;
        }
    }
}
