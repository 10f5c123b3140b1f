/*
 * Exercises virtual control images and instances through the main editor's Deploy and Operation
 * tabs and through VPLCPool, against an SSH test device that runs VirtualControlAPI.py. Each
 * device test goes through OnDevice, which opens and connects a fresh editor, runs the job, then
 * writes the host messages to the test output, purges the device and disconnects, even after a
 * failure. Results are read back from the device's state.json through Images, Instances and
 * Statuses, which sort by name so assertions don't depend on the JSON order. The name,
 * dependency-order and image-name tests call static helpers directly, with no connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using PELTELOR.ElreVia.RuntimeDeployTool;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using ELREVIA.VirtualPlcCommunicator;
using Xunit;
using Xunit.Abstractions;

namespace RuntimeDeployTool.Tests
{
    /// <summary>Virtual control images and instances on the device stand-in (VirtualControlAPI.py).</summary>
    public class VirtualControlTests
    {
        /// <summary>
        /// Product names as the Deploy tab's product combo and installed-images grid show them; the
        /// tests select rows and items by these texts.
        /// </summary>
        private const string Runtime = "ELREVIA Virtual Control for Linux SL";
        private const string Edge = "ELREVIA Virtual Edge Gateway for Linux";
        private readonly ITestOutputHelper output;
        public VirtualControlTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void InstallsImagesAndDeletesTheSelectedAndTheUnusedOnes()
        {
            OnDevice(editor =>
            {
                // Index 1 shows the Deploy tab, the second of the three pages.
                TestHost.Find<TabControl>(editor).First().SelectedIndex = 1;
                var deploy = TestHost.Find<MainEditorTab_Deploy>(editor).First();
                Install(deploy, Runtime);
                Install(deploy, Edge);
                // Image keys of state.json have the form product_package:version, the same form
                // instance configs use.
                Assert.Equal(new[] { "elreviacontrol_virtuallinux:4.10.0.0", "elreviaedge_edge:4.10.0.0" }, Images());

                // OnDeleteSelectedImage acts on the selected row; Single also fails if the product
                // is listed twice.
                TestHost.Get<DataGridView>(deploy, "dgv_installed_images").Rows.Cast<DataGridViewRow>()
                    .Single(row => (string)row.Cells[0].Value == Edge).Selected = true;
                // One Yes answers the confirmation, whose text names the product and version.
                var asked = TestHost.Answering(() => TestHost.Call(deploy, "OnDeleteSelectedImage"), DialogResult.Yes);
                Assert.Contains(Edge + " 4.10.0.0", Assert.Single(asked));
                Assert.Equal(new[] { "elreviacontrol_virtuallinux:4.10.0.0" }, Images());

                // No instance uses the remaining runtime image, so deleting the unused images
                // removes it too.
                TestHost.Answering(() => TestHost.Call(deploy, "OnDeleteUnusedImages"), DialogResult.Yes);
                Assert.Empty(Images());
            });
        }

        [Fact]
        public void AddsAnInstanceInTheFormAndListsIt()
        {
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                // The add form is worked inside the timer's BeginInvoke: it gets the instance name
                // and its OK handler is called, as a user's click would.
                TestHost.Answering(() => TestHost.Call(operation, "bt_add_Click", null, EventArgs.Empty), (Action<Form>)(form =>
                {
                    TestHost.Get<TextBox>(form, "tb_instancename").Text = "vt-plc";
                    TestHost.Call(form, "bt_ok_Click", null, EventArgs.Empty);
                }));

                var instance = State()["Instances"]["vt-plc"];
                Assert.Equal("elreviacontrol_virtuallinux:4.10.0.0", (string)instance["Config"]["Image"]);
                // Cells are name, state, type and dependencies; a new instance is stopped and
                // lists no dependency.
                Assert.Equal(new[] { "vt-plc", Resources.ProductState_Stopped, Resources.ProductType_Runtime, "" },
                    TestHost.Get<DataGridView>(operation, "dgv_vplc").Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // Each device network interface except loopback must appear among the pool's
                // adapters, and no other.
                var interfaces = TestHost.OnDevice("ls /sys/class/net").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(interfaces.Where(name => name != "lo").OrderBy(name => name), VPLCPool.Adapters.Keys.OrderBy(name => name));
            });
        }

        [Fact]
        public void ConfiguresAnInstanceAndItsNetworkAdapterInThePropertyGrid()
        {
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                // vt-base is added first so the Dependencies value names an existing instance.
                Added(editor, "vt-base");
                Added(editor, "vt-plc");
                Select(operation, "vt-plc");
                // The grid's selected object is edited through TypeDescriptor, the same property
                // path the grid itself uses.
                var settings = TestHost.Get<PropertyGrid>(operation, "pg_settings").SelectedObject;
                var properties = TypeDescriptor.GetProperties(settings);
                properties["Dependencies"].SetValue(settings, "vt-base");
                string adapter = VPLCPool.Adapters.Keys.First();
                object nic = null;
                // The Nic editor opens a modal form: the answer picks the adapter by its index in
                // the pool's adapter order, activates it and sets address and prefix length.
                // EditValue returns the new value, which is then set on the property.
                TestHost.Answering(() => nic = ((UITypeEditor)properties["Nic"].GetEditor(typeof(UITypeEditor))).EditValue(null, null, ""), (Action<Form>)(form =>
                {
                    TestHost.Get<ListBox>(form, "lb_elements").SelectedIndex = VPLCPool.Adapters.Keys.ToList().IndexOf(adapter);
                    TestHost.Get<CheckBox>(form, "cb_active").Checked = true;
                    TestHost.Get<TextBox>(form, "tb_ip").Text = "10.0.0.5";
                    TestHost.Get<TextBox>(form, "tb_mask").Text = "24";
                    TestHost.Call(form, "bt_ok_Click", null, EventArgs.Empty);
                }));
                properties["Nic"].SetValue(settings, nic);
                // Editing the properties enables the save button; saving writes the config to the
                // device.
                Assert.True(TestHost.Get<Button>(operation, "bt_save_config").Enabled);
                TestHost.Call(operation, "bt_save_config_Click", null, EventArgs.Empty);

                var config = State()["Instances"]["vt-plc"]["Config"];
                Assert.Equal(adapter + "/10.0.0.5/24", (string)config["Nic"]);
                Assert.Equal(new[] { "vt-base" }, config["Dependencies"].ToObject<string[]>());
                Assert.Equal("vt-plc", VPLCPool.Adapters[adapter].Bind);
                Assert.Equal("vt-base", TestHost.Get<DataGridView>(operation, "dgv_vplc").Rows[1].Cells[3].Value);

                // The adapter that carries the device's own address cannot be given to an instance.
                string error;
                // One adapter whose IP is the pool's Host address.
                var adapters = new List<NetworkAdapter> { new NetworkAdapter { Ifname = "lo", Ip = VPLCPool.Host } };
                // "lo" is refused because its adapter carries that address, and an incomplete
                // address is refused; a comma-separated list passes when each entry is valid, even
                // one without an address.
                Assert.False(VirtualControlUtil.ValidateNic("lo", adapters, out error));
                Assert.False(VirtualControlUtil.ValidateNic("eth0/10.0.0", adapters, out error));
                Assert.True(VirtualControlUtil.ValidateNic("eth0/10.0.0.5/24,eth1", adapters, out error));
            });
        }

        [Fact]
        public void StartsAndStopsInstancesInDependencyOrder()
        {
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                Added(editor, "vt-base");
                // vt-plc depends on vt-base, so starting vt-plc asks once whether to start its
                // dependency as well.
                Added(editor, "vt-plc", "vt-base");
                Select(operation, "vt-plc");
                var asked = TestHost.Answering(() => TestHost.Call(operation, "ts_vplc_start_selected_Click", null, EventArgs.Empty), DialogResult.Yes);
                Assert.Contains(Resources.Warning_StartDependenciesTitle, Assert.Single(asked));
                // Dependencies start first: vt-base, then vt-plc.
                Assert.Contains(Messages(), m => m.EndsWith("in the following order: vt-base, vt-plc"));
                // Statuses are in name order, vt-base then vt-plc; both hold 2 after the start,
                // matching the Running state shown in the grid, and 1 after a stop.
                Assert.Equal(new[] { 2, 2 }, Statuses());
                Assert.Equal(Resources.ProductState_Running, TestHost.Get<DataGridView>(operation, "dgv_vplc").Rows[1].Cells[1].Value);

                // Stopping an instance stops the ones that depend on it.
                Select(operation, "vt-base");
                TestHost.Call(operation, "ts_vplc_stop_selected_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { 1, 1 }, Statuses());

                TestHost.Call(operation, "bt_start_all_vplc_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { 2, 2 }, Statuses());
                TestHost.Call(operation, "bt_stop_all_vplc_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { 1, 1 }, Statuses());

                // The device refuses to start an instance without an image.
                var config = VPLCPool.GetInstanceConfigByName("vt-base");
                // The empty image is saved straight through VPLCPool, not through the property
                // grid.
                config.Image = "";
                Assert.True(VPLCPool.SaveInstanceConfig("vt-base", config));
                Select(operation, "vt-base");
                TestHost.Call(operation, "ts_vplc_start_selected_Click", null, EventArgs.Empty);
                // The device's refusal comes back as a message, and neither status changes.
                Assert.Contains(Messages(), m => m.StartsWith("error starting instance: 'vt-base'"));
                Assert.Equal(new[] { 1, 1 }, Statuses());
            });
        }

        [Fact]
        public void DeletesInstancesOneAndAllAndPurgesTheDevice()
        {
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                Added(editor, "vt-base");
                Added(editor, "vt-plc", "vt-base");
                Added(editor, "vt-other");

                Select(operation, "vt-base");
                // An instance others depend on is not deleted: only a warning appears, closed with
                // OK.
                var warned = TestHost.Answering(() => TestHost.Call(operation, "bt_delete_Click", null, EventArgs.Empty), DialogResult.OK);
                Assert.Contains(Resources.Warning_IsDependencyMessage, Assert.Single(warned));
                Select(operation, "vt-other");
                var asked = TestHost.Answering(() => TestHost.Call(operation, "bt_delete_Click", null, EventArgs.Empty), DialogResult.Yes);
                Assert.Contains("vt-other", Assert.Single(asked));
                // Only vt-other is gone; vt-base and vt-plc remain.
                Assert.Equal(new[] { "vt-base", "vt-plc" }, Instances());

                TestHost.Answering(() => TestHost.Call(operation, "bt_deleteallinstances_Click", null, EventArgs.Empty), DialogResult.Yes);
                Assert.Empty(Instances());
                // The grid is refreshed as well as the device state.
                Assert.Equal(0, TestHost.Get<DataGridView>(operation, "dgv_vplc").Rows.Count);

                Added(editor, "vt-plc");
                // Purge removes the device's state folder itself, so the listing prints nothing.
                TestHost.Answering(() => TestHost.Call(operation, "bt_purge_Click", null, EventArgs.Empty), DialogResult.Yes);
                Assert.Equal("", TestHost.OnDevice("sudo ls /var/opt/elreviavcontrol 2>/dev/null"));
            });
        }

        [Fact]
        public void DuplicatesAnInstanceUnderAFreeName()
        {
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                Added(editor, "vt-plc");
                Select(operation, "vt-plc");
                // The duplicate takes the next free name, vt-plc2; the one dialog that follows is
                // answered with OK.
                TestHost.Answering(() => TestHost.Call(operation, "bt_duplicate_Click", null, EventArgs.Empty), DialogResult.OK);

                Assert.Equal(new[] { "vt-plc", "vt-plc2" }, Instances());
                Assert.Equal(State()["Instances"]["vt-plc"]["Config"]["Image"], State()["Instances"]["vt-plc2"]["Config"]["Image"]);
            });
        }

        [Fact]
        public void ExportsAnInstanceToAZipAndImportsItUnderAFreeName()
        {
            // The archive lives in the temp folder and is deleted right after the import.
            string archive = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vt-plc.zip");
            OnDevice(editor =>
            {
                var operation = InstalledImage(editor);
                Added(editor, "vt-plc");
                Select(operation, "vt-plc");
                // Export answers the save dialog with the path; import answers the open dialog
                // with it and then confirms with OK.
                TestHost.Answering(() => TestHost.Call(operation, "bt_export_Click", null, EventArgs.Empty), TestHost.ChooseFile(archive));
                TestHost.Answering(() => TestHost.Call(operation, "bt_import_Click", null, EventArgs.Empty), TestHost.ChooseFile(archive), DialogResult.OK);
                System.IO.File.Delete(archive);

                Assert.Equal(new[] { "vt-plc", "vt-plc2" }, Instances());
                // Configs are compared as JSON text, so every field must match, not only the
                // image.
                Assert.Equal(State()["Instances"]["vt-plc"]["Config"].ToString(), State()["Instances"]["vt-plc2"]["Config"].ToString());
                // No instance files may remain in the tool's instances folder after export and
                // import.
                Assert.Equal("", TestHost.OnDevice("ls ~/cds/VirtualControlApi/instances"));
            });
        }

        [Fact]
        public void AToolErrorGivesItsExitCodeAndTextAndKeepsTheConnection()
        {
            OnDevice(editor =>
            {
                // A second client uses the manager's own SSH and SCP connections, with the tool
                // under ~.
                var config = new ClientConfiguration { Host = DeviceManager.Host, Port = DeviceManager.Port, Username = DeviceManager.Username, Password = DeviceManager.Password, ToolPath = "~" };
                var client = new VirtualControlClient(config, DeviceManager.SshClient, DeviceManager.ScpClient, true);
                // AwaitMessageLoop waits for the async call; the tool's failure arrives as a
                // VirtualApiException carrying its exit code and output.
                var error = Assert.Throws<VirtualApiException>(() => AsyncHelper.AwaitMessageLoop(client.GetConfigurationAsync("vt-none")));
                Assert.Equal((int)Error.ERR_INSTANCENAME_INVALID, error.ErrorCode);
                Assert.Contains("ERROR: no instance named 'vt-none'", error.Error);

                // Through VPLCPool the same failure returns false and logs the text after "... ",
                // and the connection stays up.
                Assert.False(VPLCPool.DeleteInstances(new[] { "vt-none" }));
                Assert.Contains("... ERROR: no instance named 'vt-none'", Messages());
                Assert.True(DeviceManager.IsConnected);
            });
        }

        [Fact]
        public void InstanceNamesAreCheckedAndAFreeOneIsProposed()
        {
            // Names taken so far; plc8 follows plc7 so the proposal must skip it.
            var names = new List<string> { "plc", "plc7", "plc8" };
            string error;
            // Empty is missing, "p" and "_plc" are invalid, "plc7" exists; the existence check is
            // case-sensitive, so "Plc7" passes with a null error.
            Assert.Equal(AddNewInstanceFormUtil.ValidateInstanceNameResult.Error_Missing, AddNewInstanceFormUtil.validate_instancename("", names, out error));
            Assert.Equal(AddNewInstanceFormUtil.ValidateInstanceNameResult.Error_Invalid, AddNewInstanceFormUtil.validate_instancename("p", names, out error));
            Assert.Equal(AddNewInstanceFormUtil.ValidateInstanceNameResult.Error_Invalid, AddNewInstanceFormUtil.validate_instancename("_plc", names, out error));
            Assert.Equal(AddNewInstanceFormUtil.ValidateInstanceNameResult.Error_Exists, AddNewInstanceFormUtil.validate_instancename("plc7", names, out error));
            Assert.Equal(Resources.Error_InvalidInstancename3, error);
            Assert.Equal(AddNewInstanceFormUtil.ValidateInstanceNameResult.Success, AddNewInstanceFormUtil.validate_instancename("Plc7", names, out error));
            Assert.Null(error);

            // A taken name gets a numbered name not in the list: plc7 gives plc9 because plc8 is
            // taken, plc gives plc2; a free name, even the invalid _plc, is returned unchanged.
            Assert.Equal("plc9", AddNewInstanceFormUtil.propose_instancename("plc7", names));
            Assert.Equal("plc2", AddNewInstanceFormUtil.propose_instancename("plc", names));
            Assert.Equal("free", AddNewInstanceFormUtil.propose_instancename("free", names));
            Assert.Equal("_plc", AddNewInstanceFormUtil.propose_instancename("_plc", names));
        }

        [Fact]
        public void InstancesStartAfterTheirDependenciesAndCirclesAreRefused()
        {
            TestHost.Load();
            // a needs b and an empty name, b needs c, d needs the unknown x, and e, f and g form a
            // circle.
            var configs = new Dictionary<string, InstanceConfig>
            {
                ["a"] = Depending("b", ""), ["b"] = Depending("c"), ["c"] = Depending(), ["d"] = Depending("x"),
                ["e"] = Depending("f"), ["f"] = Depending("g"), ["g"] = Depending("e"),
            };
            Func<string, InstanceConfig> lookup = name => configs.ContainsKey(name) ? configs[name] : null;
            bool solved;
            string unresolved;

            // Starting a and c yields c, b, a: dependencies come first, each instance once, and
            // the empty name is skipped.
            Assert.Equal(new[] { "c", "b", "a" }, StartInstanceUtils.GetInstancesStartOrder(new List<string> { "a", "c" }, lookup, out solved, out unresolved));
            Assert.True(solved);
            // The unknown x cannot be resolved, so solved is false and unresolved names it.
            StartInstanceUtils.GetInstancesStartOrder(new List<string> { "d" }, lookup, out solved, out unresolved);
            Assert.False(solved);
            Assert.Equal("x", unresolved);

            // A missing dependency is not a circle.
            Assert.False(StartInstanceUtils.CheckForCircularDependencies(new List<string> { "a", "d" }, lookup));
            bool circular = false;
            // A circle shows one warning that spells its path, e->f->g->e, and returns true.
            var warnings = TestHost.Answering(() => circular = StartInstanceUtils.CheckForCircularDependencies(new List<string> { "a", "e" }, lookup), DialogResult.OK);
            Assert.True(circular);
            Assert.Contains("e->f->g->e", Assert.Single(warnings));
        }

        [Fact]
        public void ImageFileNamesGiveProductPackageVersionAndArchitecture()
        {
            TestHost.Load();
            ParsedImageName parsed;
            // The name splits into product, package, version and architecture; folder, Docker_
            // prefix and .tar.gz are dropped, and a suffix such as -beta stays in the version.
            Assert.True(Image.ParseImageFile("/root/docker/Docker_elreviaedge_edge_4.10.1.2-beta_arm64.tar.gz", out parsed));
            var image = new Image(parsed, "file", "");
            Assert.Equal(new[] { "elreviaedge", "edge", "4.10.1.2-beta" }, new[] { image.ProductName, image.PackageName, image.Version });
            Assert.Equal(Architecture.ARM64, image.Architecture);
            Assert.Equal("elreviaedge_edge:4.10.1.2-beta", image.ImageNameInConfig);
            // A bare name without prefix or extension parses the same way.
            Assert.True(Image.ParseImageFile("elreviacontrol_virtuallinux_4.10.0.0_amd64", out parsed));
            Assert.Equal("elreviacontrol_virtuallinux:4.10.0.0", new Image(parsed, "", "").ImageNameInConfig);

            // A three-part version and "latest" are refused.
            Assert.False(Image.ParseImageFile("Docker_elreviacontrol_virtuallinux_4.10.0_amd64.tar.gz", out parsed));
            Assert.False(Image.ParseImageFile("Docker_elreviacontrol_virtuallinux_latest_amd64.tar.gz", out parsed));
        }

        private static InstanceConfig Depending(params string[] dependencies)
        {
            return new InstanceConfig { Dependencies = dependencies.ToList() };
        }

        private static void Added(MainEditor editor, string name, params string[] dependencies)
        {
            // The instance gets the first installed image; the pool is refreshed before its config
            // is read.
            Assert.True(VPLCPool.AddInstance(name, VPLCPool.InstalledImages[0], ProductType.Runtime));
            VPLCPool.Update();
            var config = VPLCPool.GetInstanceConfigByName(name);
            // Dependencies are saved in a second step, then the editor refreshes so the grid shows
            // the instance.
            config.Dependencies = dependencies.ToList();
            Assert.True(VPLCPool.SaveInstanceConfig(name, config));
            editor.RefreshInstallationStatusAndVersion();
        }

        /// <summary>
        /// Clicks the instance's row in the Operation tab's instance list; as under Mono, the click
        /// comes before the row is selected.
        /// </summary>
        private static void Select(MainEditorTab_Operation operation, string name)
        {
            var grid = TestHost.Get<DataGridView>(operation, "dgv_vplc");
            var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name);
            // The handler is called directly with column 0 and the row's index, so selection state
            // is whatever the click handler makes of it.
            TestHost.Call(operation, "dgv_vplc_CellClick", grid, new DataGridViewCellEventArgs(0, row.Index));
        }

        private static IEnumerable<string> Instances()
        {
            return ((JObject)State()["Instances"]).Properties().Select(p => p.Name).OrderBy(n => n);
        }

        private static IEnumerable<int> Statuses()
        {
            // Sorted by name, so each status lines up with the same position in Instances().
            return ((JObject)State()["Instances"]).Properties().OrderBy(p => p.Name).Select(p => (int)p.Value["Status"]);
        }

        private static List<string> Messages()
        {
            return PELTELOR.ElreVia.Host.Host.Messages.Messages.Select(m => m.Text).ToList();
        }

        private static MainEditorTab_Operation InstalledImage(MainEditor editor)
        {
            // Installs the first installable version for amd64 directly on the product, not
            // through the Deploy tab.
            var product = (VirtualControl)editor.GetProductByName(Runtime);
            Assert.True(product.Install(product.InstallableImages[0].Version, "amd64"));
            editor.RefreshInstallationStatusAndVersion();
            return TestHost.Find<MainEditorTab_Operation>(editor).First();
        }

        /// <summary>
        /// Runs a job in the main editor connected to the device stand-in, then removes what it
        /// made there (instances, images, the uploaded tool) and disconnects.
        /// </summary>
        private void OnDevice(Action<MainEditor> job)
        {
            try
            {
                // Clears the update messages before a fresh editor opens and connects.
                UpdateMessage.ClearMessages();
                var editor = TestHost.OpenEditor();
                TestHost.Connect(editor);
                // Fails early when the connected device cannot run virtual controls.
                Assert.True(VPLCPool.CanExecuteVplc());
                job(editor);
            }
            finally
            {
                // Every host message goes to the test output, even after a failure, to show what
                // the device reported.
                foreach (string message in Messages())
                    output.WriteLine(message);
                // Purges through the device's tool and removes the uploaded tool files, so the
                // next test starts with no state.json.
                TestHost.OnDevice("sudo python3 ~/VirtualControlAPI.py --purge -y; rm -rf ~/cds ~/VirtualControlAPI.py");
                DeviceManager.Disconnect();
            }
        }

        /// <summary>Chooses product and version on the Deployment tab and clicks Install.</summary>
        private static void Install(MainEditorTab_Deploy deploy, string product)
        {
            TestHost.Get<ComboBox>(deploy, "cb_products").SelectedItem = product;
            // Index 0 is the first version listed for the chosen product.
            TestHost.Get<ComboBox>(deploy, "cb_versions").SelectedIndex = 0;
            TestHost.Call(deploy, "button_install_Click", null, EventArgs.Empty);
        }

        private static JObject State()
        {
            string text = TestHost.OnDevice("sudo cat /var/opt/elreviavcontrol/state.json 2>/dev/null");
            // A missing state file reads as empty Images and Instances objects, so the helpers
            // return empty lists instead of failing.
            return text == "" ? new JObject { ["Images"] = new JObject(), ["Instances"] = new JObject() } : JObject.Parse(text);
        }

        private static IEnumerable<string> Images()
        {
            return ((JObject)State()["Images"]).Properties().Select(p => p.Name).OrderBy(n => n);
        }
    }
}
