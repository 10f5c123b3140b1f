/*
 * Quotes a value for a POSIX shell: plain values pass unchanged, and others are single-quoted with
 * each ' written as '\''.
 */
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    internal static class ShellArgument
    {
        public static string Quote(string value)
        {
            if (string.IsNullOrEmpty(value) || Regex.IsMatch(value, @"^[A-Za-z0-9_./:+~=@%-]+$"))
                return value;

            return "'" + value.Replace("'", "'\\''") + "'";
        }
    }
}
