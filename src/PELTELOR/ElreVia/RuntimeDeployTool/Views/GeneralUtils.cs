/*
 * Small view helpers that join a string list for display and show a warning message box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    /// <summary>
    /// Utils class for general small methods.
    /// </summary>
    public static class GeneralUtils
    {
        public static string ConvertListToString(List<string> list)
        {
            if(list == null)
            {
                // A null list yields an empty string instead of throwing. An empty list also gives
                // "" through Join.
                return "";
            }
            return string.Join(", ", list.ToArray());
        }

         public static DialogResult ShowWarningMessage(string title, string message, MessageBoxButtons buttons = MessageBoxButtons.OK)
         {
             MessageBoxIcon icon = MessageBoxIcon.Warning;
             return System.Windows.Forms.MessageBox.Show(message, title, buttons, icon);
         }
    }
}
