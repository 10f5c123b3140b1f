/*
 * Message category for this tool. UpdateMessage passes the shared Singleton instance to the
 * message storage when adding and clearing, so all of the tool's messages are grouped and cleared
 * together.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    //---------------------------------------------
    //  Deklaration der Meldungsgruppe
    //---------------------------------------------
    [TypeGuid("{F5186051-46F3-4BCE-9B09-92FB0FF088C7}")]
    public class UpdateMessageCategory : IMessageCategory
    {
        /// <summary>
        /// A single shared instance, so every add and clear call refers to the same category
        /// object.
        /// </summary>
        public static readonly UpdateMessageCategory Singleton = new UpdateMessageCategory();

        /// <summary>
        /// Name der Meldungsgruppe
        /// </summary>
        public string Text => Resources.MessageCategory_Name;

        /// <summary>
        /// Symbol der Meldungsgruppe
        /// </summary>
        public Icon Icon => null;
    }
}
