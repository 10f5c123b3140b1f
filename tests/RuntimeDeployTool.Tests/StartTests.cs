using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using Xunit;

namespace RuntimeDeployTool.Tests
{
    public class StartTests
    {
        [Fact]
        public void DefaultCommandOpensTheMainEditorWithItsThreeTabs()
        {
            TestHost.Load();

            var command = Host.RunBatch("update", "Deploy Control SL");

            Assert.IsType<ShowMainEditorCommand>(command);
            var editor = Assert.IsType<MainEditor>(Host.Engine.MainFrame.ActiveView);
            var tabControl = TestHost.Find<TabControl>(editor).First();
            Assert.Collection(tabControl.TabPages.Cast<TabPage>(),
                page => Assert.IsType<MainEditorTab_Communication>(page.Controls[0]),
                page => Assert.IsType<MainEditorTab_Deploy>(page.Controls[0]),
                page => Assert.IsType<MainEditorTab_Operation>(page.Controls[0]));
        }
    }
}
