/*
 * Checks that the host's default batch words, "update" "Deploy Control SL", map to
 * ShowMainEditorCommand and open a main editor whose tabs are Communication, Deploy and Operation,
 * in that order.
 */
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
            // TestHost runs the default batch words "update" "Deploy Control SL" through the host.
            var editor = TestHost.OpenEditor();

            Assert.Contains(editor, Host.Engine.MainFrame.Views);
            // Single fails when no command, or more than one, answers exactly these words, so the
            // mapping must also be unique.
            Assert.IsType<ShowMainEditorCommand>(Host.Get<PELTELOR.ElreVia.Core.Commands.ICommand>()
                .Single(c => c.BatchCommand.SequenceEqual(new[] { "update", "Deploy Control SL" })));
            var tabControl = TestHost.Find<TabControl>(editor).First();
            Assert.Collection(tabControl.TabPages.Cast<TabPage>(),
                page => Assert.IsType<MainEditorTab_Communication>(page.Controls[0]),
                page => Assert.IsType<MainEditorTab_Deploy>(page.Controls[0]),
                page => Assert.IsType<MainEditorTab_Operation>(page.Controls[0]));
        }
    }
}
