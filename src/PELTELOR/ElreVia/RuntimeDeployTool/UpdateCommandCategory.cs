using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    //---------------------------------------------
    //  Deklaration der Bediengruppe
    //---------------------------------------------
    [TypeGuid("{AD8494F7-DC3A-448F-AAD7-46FC866A2047}")]
    public class UpdateCommandCategory : ICommandCategory
    {
        //eigene GUID
        internal static readonly Guid GUID_COMMAND_CATEGORY = new Guid("{AD8494F7-DC3A-448F-AAD7-46FC866A2047}");

        /// <summary>
        /// Anzeigetext der neuen Bediengruppe
        /// </summary>
        public string Text => Resources.Command_Category_Name;

        /// <summary>
        /// Beschreibung der neuen Bediengruppe
        /// </summary>
        public string Description => Resources.Command_Category_Descr;

    }
}
