/*
 * Registers a view factory under a fixed GUID whose Create builds a fresh MainEditor on every
 * call, with fixed name and description strings and no icon. ShowMainEditorCommand opens this view
 * by passing MAINEDITOR_FACTORY to the engine frame's OpenView.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    [TypeGuidAttribute("{8E65B7CE-4A6E-4D55-B835-ACD04E677440}")]
    public class MainEditorFactory : IViewFactory
    {
        #region Fields (1)

        /// <summary>
        /// Holds the same GUID as the TypeGuidAttribute on this class; the command refers to the
        /// factory through this field.
        /// </summary>
        internal static readonly System.Guid MAINEDITOR_FACTORY = new System.Guid("{8E65B7CE-4A6E-4D55-B835-ACD04E677440}");

        #endregion Fields

        #region Properties (5)

        public string Description
        {
            get { return "Deploy Control SL description"; }
        }

        public Icon LargeIcon
        {
            // Reuses SmallIcon, so both icons are null.
            get { return SmallIcon; }
        }

        public string Name
        {
            get { return "Deploy Control SL"; }
        }

        public Icon SmallIcon
        {
            get { return null; }
        }

        #endregion Properties  
          
        #region Methods (1)  
          
        // Public Methods (1) 
        public IView Create()
        {
            return new MainEditor();
        }
        #endregion Methods
    }
}
