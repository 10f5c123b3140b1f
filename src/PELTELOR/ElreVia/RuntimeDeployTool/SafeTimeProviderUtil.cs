namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary> 
    /// Static helper function for setting up a SafeTimeProvider.
    /// </summary>
    public static class SafeTimeProviderUtil
    {
        // names of the settings for the configuration of the timeprovider
        public static readonly string SETTING_TARGET_IP = "TARGET_IP";
        public static readonly string SETTING_CYCLETIME = "CYCLETIME";
        public static readonly string SETTING_TARGET_PORT = "TARGET_PORT";
        public static readonly string SETTING_PIN_CPU = "PIN_CPU";
        public static readonly string SETTING_PRIORITY = "PRIORITY";
        public static readonly string SETTING_REDUNDANCY = "REDUNDANCY";

        public static readonly string SETTING_SYSLOG = "SYSLOG";
        public static readonly string SETTING_DEBUG = "DEBUG";
        public static readonly string SETTING_STAT_PRINT_TIME = "STAT_PRINT_TIME";

        /// <summary> 
        /// Update an InitVars setting. If no setting exists, create it.
        /// </summary>
        /// <typeparam name="T">Type of the settings value.</typeparam>
        /// <param name="settingLines">List of all current settings.</param>
        /// <param name="val">New value of the setting.</param>
        /// <param name="settingName">Name of the setting.</param>
        public static void UpdateInitVarsSetting<T>(List<string> settingLines, T val, string settingName)
        {
            // Matches the first line that begins with the setting name. Only that first line is
            // replaced, and any later lines with the same name are left as they are.
            if (
                !settingLines.Any(l => l.StartsWith(settingName))
                )
            {
                // A new setting goes at the end of the list, e.g. "CYCLETIME=1000".
                settingLines.Add(string.Format("{0}={1}", settingName, val));
                return;
            }

            var index = settingLines.FindIndex(str => str.StartsWith(settingName));
            settingLines[index] = string.Format("{0}={1}", settingName, val);
        }

        /// <summary> 
        /// Update a systemd setting. If no setting exists, create it.
        /// </summary>
        /// <typeparam name="T">Type of the settings value.</typeparam>
        /// <param name="settingLines">List of all current settings.</param>
        /// <param name="val">New value of the setting.</param>
        /// <param name="settingName">Name of the setting.</param>
        public static void UpdateSystemdVariable<T>(List<string> settingLines, T val, string settingName)
        {
            // The header must equal "[Service]" exactly, with no surrounding whitespace.
            var serviceIndex = settingLines.FindIndex(l => l == "[Service]");
            if (serviceIndex == -1)
            {
                // If there is no header, one is added at the top so the variable always sits
                // inside a Service section.
                settingLines.Insert(0, "[Service]");
                serviceIndex = 0;
            }

            // delete the entry if already exists
            if (
                settingLines.Any(l => l.StartsWith("Environment=" + settingName + "="))
                )
            {
                // Only the first matching Environment line is removed before the new one is
                // written.
                var settingIndex = settingLines.FindIndex(l => l.StartsWith("Environment=" + settingName + "="));
                settingLines.RemoveAt(settingIndex);
            }

            if (serviceIndex == settingLines.Count)
            {
                settingLines.Add(string.Format("Environment={0}={1}", settingName, val));
            } else
            {
                // The entry goes directly under the header, e.g. "Environment=PRIORITY=80", so the
                // most recently written variable comes first in the section.
                settingLines.Insert(serviceIndex + 1, string.Format("Environment={0}={1}", settingName, val));
            }
        }
    }
}
