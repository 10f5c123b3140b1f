/*
 * Edits and reads settings kept as an in-memory list of lines. Writing deletes the first matching
 * line and appends the new one at the end, so a rewritten setting moves to the last position.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    /// <summary>
    /// Settings are held as "name=value" lines and matched by the whole name before the first "=".
    /// </summary>
    public static class SettingUtil
    {

        public static void DeleteSettingValue(List<string> settingFileLines, string settingName)
        {
            // Only the first line with the name is removed; later duplicates stay.
            var lineIndex = settingFileLines.FindIndex(delegate (string line)
            {
                // The name is the trimmed text before the first "=". A line without "=" is
                // compared as a whole, so a bare "Debug" line matches the name "Debug".
                return line.Split('=')[0].Trim() == settingName;
            });

            if (lineIndex != -1)
            {
                settingFileLines.RemoveAt(lineIndex);
            }
        }

        public static void WriteSettingValue(List<string> settingFileLines, string settingName, string settingValue)
        {
            DeleteSettingValue(settingFileLines, settingName);
            settingFileLines.Add(settingName + "=" + settingValue);
        }

        public static string ExtractSettingValue(List<string> settingFileLines, string settingName)
        {
            var foundLine = settingFileLines.Find(delegate (string line)
            {
                return line.Split('=')[0].Trim() == settingName;
            });

            if (string.IsNullOrWhiteSpace(foundLine))
            {
                return "";
            }

            // Takes everything after the first "=", so for "Path=a=b" the value is "a=b". A
            // matched line lacking "=" returns empty.
            string pattern = "=(.*)$";
            Match controlInterfaceExposeMatch = Regex.Match(foundLine, pattern);
            if (!controlInterfaceExposeMatch.Success)
            {
                return "";
            }
            return controlInterfaceExposeMatch.Groups[1].Value;
        }
    }
}
