/*
 * Supplies the deployment views. Each Create call builds a new TargetBaseView. That view wraps its
 * own MainEditor control and reports fixed caption, docking and description values. It offers no
 * panes or icons and handles no standard commands.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.TargetSettings;

    /// <summary>
    /// Single <see cref="IViewFactory"/> for all deployment views
    /// </summary>
    public abstract class AbstractTargetViewFactory : IViewFactory
    {
        public AbstractTargetViewFactory()
        {
        }

        /// <summary>
        /// Name is a constant and Description returns it, so both report the same text.
        /// </summary>
        public string Name { get { return "AbstractViewFactory"; } }
        public string Description { get { return Name; } }
        public Icon SmallIcon { get { return null; } }
        public Icon LargeIcon { get { return null; } }

        /// <summary>
        /// Nothing is cached here, so every view gets its own MainEditor instance.
        /// </summary>
        public IView Create()
        {
            return new TargetBaseView();
        }
    }

    /// <summary>
    /// Base view for all Target-/Device-Settings 
    /// </summary>
    [PELTELOR.ElreVia.Core.Components.TypeGuidAttribute("{20F7E12D-D6BE-45EF-BF19-BE426EE91735}")]
    public class TargetBaseView : IView
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so Control returns the same MainEditor
        /// for the life of this view.
        /// </summary>
        private Control currentControl;
        public TargetBaseView()
        {
            this.currentControl = new MainEditor();
        }

        public string Caption {get { return "This will probably be removed"; }}

        public Control Control { get { return currentControl; } }

        public DockingPosition DefaultDockingPosition { get { return DockingPosition.Left; } }

        public string Description { get { return "Runtime Deploy Tool"; } }

        public Control[] Panes { get { return null; } }

        /// <summary>
        /// Docks on the left by default but allows every docking position.
        /// </summary>
        public DockingPosition PossibleDockingPositions { get { return DockingPosition.All; } }

        Icon IView.SmallIcon { get { return null; } }
        Icon IView.LargeIcon { get { return null; } }

        /// <summary>
        /// Reports every command GUID as unavailable, matching ExecuteStandardCommand, which does
        /// nothing.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }
    }
}
