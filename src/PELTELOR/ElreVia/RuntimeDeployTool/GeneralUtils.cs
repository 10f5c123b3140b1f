namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Static utility class.
    /// </summary>
    public static class GeneralUtils
    {
        /// <summary>
        /// Returns the display name for the given init process.
        /// </summary>
        /// <param name="initProcessType"> The initProcess type.</param>
        /// <returns>The display name.</returns>
        public static string GetInitProcessDisplayName(InitProcessType initProcessType)
        {
           // Unknown init types give an empty display name.
           switch (initProcessType)
            {
                case InitProcessType.SysV:
                    return SysVInit.DisplayName;
                case InitProcessType.Systemd:
                    return SystemdInit.DisplayName;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Concatenate a list of strings to a single string.
        /// </summary>
        /// <param name="list">The list of strings</param>
        /// <returns>The concatenated string.</returns>
        public static string ConvertListToString(List<string> list)
        {
            // A null list gives "".
            if (list == null)
            {
                return "";
            }

            // ["a", "b"] becomes "a, b".
            return string.Join(", ", list.ToArray());
        }

        /// <summary>
        /// Extract the version without the architecture string "(arm32)".
        /// </summary>
        /// <param name="versionAndArch">The version and architecture string</param>
        /// <returns>The version without the architecture.</returns>
        public static string VersionWithoutArch(string versionAndArch)
        {
            // The version ends at the first space: "1.2.3 (arm32)" gives "1.2.3". Without a space,
            // the whole string is returned.
            var endOfVersion = versionAndArch.IndexOf(' ');

            string versionString;
            if (endOfVersion == -1)
            {
                versionString = versionAndArch;
            }
            else
            {
                versionString = versionAndArch.Substring(0, endOfVersion);
            }

            return versionString;
        }

        /// <summary>
        /// Extract the architecture from the version string.
        /// </summary>
        /// <param name="versionAndArch">The version and architecture string</param>
        /// <returns>The extracted architecture as string.</returns>
        public static string GetArchFromVersion(string versionAndArch)
        {
            var endOfVersion = versionAndArch.IndexOf(' ');

            string archName;
            if (endOfVersion == -1)
            {
                archName = "";
            }
            else
            {
                // "1.2.3 (arm32)" gives "arm32". All parentheses in the rest of the string are
                // removed.
                archName = versionAndArch.Substring(endOfVersion + 1).Replace("(", "").Replace(")", "");
            }

            return archName;
        }

        /// <summary>
        /// Show a warning message box.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="buttons">Buttons to display (default is OK only).</param>
        /// <param name="icon">The icon type (default is warning).</param>
        /// <returns> The dialog result.</returns>
        public static DialogResult ShowWarningMessage(string title, string message, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Warning)
        {
            // MessageBox.Show takes the message before the caption, which is the reverse of this
            // method's parameter order.
            return MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// Converts a null string to an empty string.
        /// </summary>
        /// <param name="str"> The string to check.</param>
        /// <returns>The new string.</returns>
        public static string EmptyIfNull(this string str)
        {
            return str == null ? "" : str;
        }
    }
}
