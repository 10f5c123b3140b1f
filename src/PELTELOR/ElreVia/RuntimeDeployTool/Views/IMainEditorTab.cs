/*
 * Declares the two notifications an editor tab receives: connection changes and data changes.
 */
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public interface IMainEditorTab
    {
        void OnConnectionChangedEvent();
        void OnDataChangedEvent();
    }
}
