/*
 * Defines an always-enabled command in the update command category that opens the main editor view
 * through the engine frame, using MainEditorFactory's GUID. It shows only outside context menus,
 * and its batch form creates no arguments and ignores any it gets. Its name comes from a resource
 * string, while its description and tooltip share one literal.
 */
using System.Drawing;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    [TypeGuidAttribute("{EB57A90A-DC4D-42E3-B07A-0CA1B498F478}")]
    public class ShowMainEditorCommand : IStandardCommand
    {
        #region Constants (1) 

        /// <summary>
        /// The second entry matches MainEditorFactory's Name string.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "update", "Deploy Control SL" };

        #endregion Constants 

        #region Fields (1)

        internal static readonly System.Guid GUID_VIEWCOMMANDGUID = new System.Guid("{EB57A90A-DC4D-42E3-B07A-0CA1B498F478}");

        #endregion Fields

        #region Properties (8)

        public string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        public System.Guid Category
        {
            get { return UpdateCommandCategory.GUID_COMMAND_CATEGORY; }
        }

        public string Description
        {
            get { return "Deploy Control SL command descr"; }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public Icon LargeIcon
        {
            // Reuses SmallIcon, so both icons are null.
            get { return this.SmallIcon; }
        }

        public string Name
        {
            get { return Resources.ToolName_DropdownMenu; }
        }

        public Icon SmallIcon
        {
            get { return null; }
        }

        public string ToolTipText
        {
            get { return this.Description; }
        }

        #endregion Properties           

        #region Methods (5)

        public void AddedToUI()
        {
        }

        public string[] CreateBatchArguments()
        {
            // An empty array, so a batch run passes ExecuteBatch no arguments.
            return new string[0];
        }

        public void ExecuteBatch(string[] arguments)
        {
            // When no frame exists, nothing opens and no error is raised.
            if (APEnvironment.Engine.Frame != null)
                APEnvironment.Engine.Frame.OpenView(MainEditorFactory.MAINEDITOR_FACTORY,null);
        }

        public bool IsVisible(bool bContextMenu)
        {
            // For a context menu (true) this returns false, so the command appears only in
            // ordinary menus.
            return (!bContextMenu);
        }

        public void RemovedFromUI()
        {
        }
        #endregion Methods

    }
}
