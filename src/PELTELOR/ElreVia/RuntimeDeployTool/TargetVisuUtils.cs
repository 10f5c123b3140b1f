namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Reads and writes the display client's key=value setting lines, and builds SSH commands whose
    /// output and exit status are ignored.
    /// </summary>
    public static class TargetVisuUtils
    {
        #region Public Properties

        public static string PlcNameSetting
        {
            get
            {
                return "Communication.PlcNameDest";
            }
        }

        public static string UserNameSetting
        {
            get
            {
                return "Credentials.UserName";
            }
        }

        public static string ObfuscatedPasswordSetting
        {
            get
            {
                return "Credentials.Obfuscated";
            }
        }

        public static string PasswordSetting
        {
            get
            {
                return "Credentials.Password";
            }
        }

        public static string ApplicationNameSetting
        {
            get
            {
                return "VisuClient.VisuAppName";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Update the visu settings in the setting file
        /// </summary>
        /// <param name="currentLines"> The current setting file</param>
        /// <param name="applicationName"> Application name setting </param>
        /// <param name="password"> Password setting</param>
        /// <param name="user"> User setting</param>
        /// <param name="host"> Host setting</param>
        /// <param name="requestOnStart">Request on start setting</param>
        /// <param name="hasModifiedPassword">Indicates if the password has been modified</param>
        /// <param name="hasObfuscatedPassword">Indicates if the password is obfuscated</param>
        public static void UpdateSettingLines(List<string> currentLines, string applicationName, string password, string user, string host, bool requestOnStart, bool hasModifiedPassword, bool hasObfuscatedPassword)
        {
            // When settings are requested on start, all stored connection data is removed,
            // including both password keys.
            if (requestOnStart)
            {
                SettingUtil.DeleteSettingValue(currentLines, PlcNameSetting);
                SettingUtil.DeleteSettingValue(currentLines, UserNameSetting);
                SettingUtil.DeleteSettingValue(currentLines, ObfuscatedPasswordSetting);
                SettingUtil.DeleteSettingValue(currentLines, PasswordSetting);
                SettingUtil.DeleteSettingValue(currentLines, ApplicationNameSetting);
            }
            else
            {
                // Each host character is followed by the literal text "\00", e.g. "ab" becomes
                // "a\00b\00". ExtractVisuSettings strips this again.
                string hostString = string.Join("", host.SelectMany(c => $"{c}\\00"));
                SettingUtil.WriteSettingValue(currentLines, PlcNameSetting, hostString);
                SettingUtil.WriteSettingValue(currentLines, UserNameSetting, user);

                SettingUtil.WriteSettingValue(currentLines, ApplicationNameSetting, applicationName);

                // Both password keys are cleared first, so exactly one of them is written below.
                SettingUtil.DeleteSettingValue(currentLines, ObfuscatedPasswordSetting);
                SettingUtil.DeleteSettingValue(currentLines, PasswordSetting);
                if (hasObfuscatedPassword && !hasModifiedPassword)
                {
                    SettingUtil.WriteSettingValue(currentLines, ObfuscatedPasswordSetting, password);
                } 
                else
                {
                    SettingUtil.WriteSettingValue(currentLines, PasswordSetting, password);
                }
            }
        }

        /// <summary>
        /// Extract settings from the setting file lines
        /// </summary>
        /// <param name="settingFileLines"> The current setting file</param>
        /// <param name="isObfuscatedPassword"> Is the password in the setting file obfuscated</param>
        /// <param name="host"> The host setting</param>
        /// <param name="user">The user setting</param>
        /// <param name="applicationName">The application name setting</param>
        /// <param name="password">The password setting</param>
        public static void ExtractVisuSettings(List<string> settingFileLines, out bool isObfuscatedPassword, out string host, out string user, out string applicationName, out string password)
        {
            // Undoes the "\00" padding added in UpdateSettingLines. A missing key gives "".
            host = SettingUtil.ExtractSettingValue(settingFileLines, PlcNameSetting).Replace("\\00", "");
            user = SettingUtil.ExtractSettingValue(settingFileLines, UserNameSetting);
            applicationName = SettingUtil.ExtractSettingValue(settingFileLines, ApplicationNameSetting);
            password = SettingUtil.ExtractSettingValue(settingFileLines, PasswordSetting);
            var obfuscatedPassword = SettingUtil.ExtractSettingValue(settingFileLines, ObfuscatedPasswordSetting);
            password = obfuscatedPassword.Length > 0 ? obfuscatedPassword : password;
            isObfuscatedPassword = obfuscatedPassword.Length > 0;
        }

        /// <summary>
        /// Builds a RemoteCommand that can be called from anywhere in the project to interact with the normal runtime.
        /// This Command gets executed on the host of the remote server
        /// </summary>
        public static RemoteCommand BuildTargetVisuConfigCommand(string command, string description)
        {
            
            // Error output, exit value and all output are ignored, so this command never cancels a
            // command batch.
            return new RemoteCommand() 
            {
                bCancelOnErrorOutput = false,
                bCancelOnExitValue = false,
                bSuppressErrOutput = true,
                bSuppressStdOutput = true,
                bNoExpectedExitValue = true,
                CmdType = ConnectionType.SSH,
                Description = description,
                SSHCommand = command
            };
        }
        #endregion
    }
}
