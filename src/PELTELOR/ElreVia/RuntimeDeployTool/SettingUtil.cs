using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Works on raw key=value lines. Keys are matched by the whole name before the first "=".
    /// </summary>
    public static class SettingUtil
    {
        /// <summary>
        /// Deletes a specific setting.
        /// </summary>
        /// <param name="settingFileLines"> Reference to the lines of the settings file</param>
        /// <param name="settingName">Name of the setting which should be deleted </param>
        public static void DeleteSettingValue(List<string> settingFileLines, string settingName)
        {
            // Only the first line with the name is removed.
            int index = settingFileLines.FindIndex(line => line.Split('=')[0].Trim() == settingName);
            if (index != -1)
            {
                settingFileLines.RemoveAt(index);
            }
        }

        /// <summary>
        /// Writes a setting value.
        /// </summary>
        /// <param name="settingFileLines"> Reference to the lines of the settings file</param>
        /// <param name="settingName">Name of the setting which should be written</param>
        /// <param name="settingValue"> Value which be written to the setting</param>
        public static void WriteSettingValue(List<string> settingFileLines, string settingName, string settingValue)
        {
            DeleteSettingValue(settingFileLines, settingName);
            // A rewritten setting moves to the end of the lines.
            settingFileLines.Add(settingName + "=" + settingValue);
        }

        /// <summary>
        /// Extracts the setting values from a setting file.
        /// </summary>
        /// <param name="settingFileLines"> Reference to the lines of the settings file </param>
        /// <param name="settingName">Name of the setting which should be extracted</param>
        public static string ExtractSettingValue(List<string> settingFileLines, string settingName)
        {
            var settingLine = settingFileLines.Find(line => line.Split('=')[0].Trim() == settingName);
            // A missing line gives "".
            if (string.IsNullOrWhiteSpace(settingLine))
            {
                return "";
            }

            // The match starts at the first '=', so a value that contains '=' is kept whole:
            // "a=b=c" yields "b=c".
            var settingExtractor = "=(.*)$"; // get everything behind the "=" character
            var match = Regex.Match(settingLine, settingExtractor);

            if (!match.Success)
            {
                return "";
            }

            return match.Groups[1].Value;
        }
    }
}
