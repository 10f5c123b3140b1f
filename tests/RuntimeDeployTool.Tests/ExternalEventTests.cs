/*
 * Checks two host entry points that the plug-in registers. The first is the addeventtask command:
 * its visibility follows a target setting and the project selection, and its form adds and deletes
 * external events in the task configuration. The second is the matching rule of the device
 * identification activator. Both tests call TestHost.Load first, so the host and its registered
 * objects exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using PELTELOR.ElreVia.TaskConfig;
using Xunit;

namespace RuntimeDeployTool.Tests
{
    /// <summary>The host's other entry points: the external event task command and device identification matching.</summary>
    public class ExternalEventTests
    {
        [Fact]
        public void AddEventTaskIsOfferedForTheSelectedTaskConfigurationAndItsFormStoresEvents()
        {
            TestHost.Load();
            var project = Host.Engine.ProjectManager.Project;
            var command = Host.Get<ICommand>().Single(c => c.BatchCommand.SequenceEqual(new[] { "addeventtask" }));
            // The runtimesl section of this target's settings holds the enable_externaleventtask
            // flag that the command's visibility depends on.
            var section = (Dictionary<string, object>)Host.TargetSettings.ById["4102/0000 0010"].Values["runtimesl"];
            Assert.True(command.IsVisible(true));
            section["enable_externaleventtask"] = false;
            Assert.False(command.IsVisible(true));
            section["enable_externaleventtask"] = true;
            // With the setting on, the command stays hidden until the task configuration node is
            // selected.
            project.Selection.Clear();
            Assert.False(command.IsVisible(true));
            project.Selection.Add(new SVNode(project.Handle, project.TaskConfigGuid));

            Host.RunBatch("addeventtask");
            // RunBatch does not return the form, so it is found among the open forms; Last takes
            // the newest one if several are open.
            var form = Application.OpenForms.OfType<ExternalEventForm>().Last();
            try
            {
                var name = TestHost.Get<TextBox>(form, "tb_TaskName");
                // A name with a space leaves the add button disabled, while the underscore variant
                // is accepted.
                name.Text = "Ev 1";
                Assert.False(TestHost.Get<Button>(form, "bt_AddExtTask").Enabled);
                name.Text = "Ev_1";
                TestHost.Get<Button>(form, "bt_AddExtTask").PerformClick();
                Assert.Equal(new[] { "Ev_1" }, StoredEvents(project));

                TestHost.Get<ListBox>(form, "lb_ExternalEvents").SelectedIndex = 0;
                TestHost.Get<Button>(form, "bt_DeleteTask").PerformClick();
                Assert.Empty(StoredEvents(project));
            }
            finally
            {
                form.Close();
            }
        }

        private static string[] StoredEvents(Project project)
        {
            // The events are read back from the stored task configuration object, so the
            // assertions see what was saved rather than what the form shows.
            return ((ITaskConfigObject5)Host.Objects.GetObjectToRead(project.Handle, project.TaskConfigGuid).Object).ExternalEvents;
        }

        /// <summary>
        /// Equal identifications match; ids 0010 and 0012 match only when settingActivePath is
        /// false, while 0013 and a different type never match.
        /// </summary>
        [Theory]
        [InlineData(4102, "0000 0010", 4102, "0000 0010", true, true)]
        [InlineData(4102, "0000 0010", 4102, "0000 0012", false, true)]
        [InlineData(4102, "0000 0010", 4102, "0000 0012", true, false)]
        [InlineData(4102, "0000 0010", 4102, "0000 0013", false, false)]
        [InlineData(4102, "0000 0010", 4101, "0000 0011", false, false)]
        public void DeviceIdentificationsMatchWhenEqualOrBothSpecial(int typeToMatch, string idToMatch, int typeToCheck, string idToCheck, bool settingActivePath, bool match)
        {
            TestHost.Load();
            var activator = Host.Get<ICustomDeviceIdentificationActivator>().Single();
            string error;

            Assert.Equal(match, activator.IsMatch(new DeviceIdentification(typeToMatch, idToMatch), new DeviceIdentification(typeToCheck, idToCheck), settingActivePath, out error));
        }
    }
}
