/*
 * Shows one virtual controller instance's configuration in a property grid and writes the edited
 * values back. The constructor fetches the configuration through the main editor's client, waiting
 * on the task with AsyncHelper.AwaitMessageLoop, and wraps it in a Properties object that becomes
 * the grid's selection. Pressing OK reads that selection back, converts it to an InstanceConfig
 * and sends it to the same instance. Both paths share the main editor's connection flag: an SSH
 * connection failure clears it, and a cleared flag or an empty grid makes the write do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ELREVIA.VirtualPlcCommunicator;
using Renci.SshNet.Common;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class ConfigureInstanceForm : Form
    {
        public readonly MainEditor MainEditor;
        public readonly String InstanceName;
        // holds the configuration information retrieved from the vCOM plugin via API
        private InstanceConfig instanceConfig;
        // holds all properties for the controller
        private Properties properties;
        /// <summary>
        /// Set while writeConfiguration runs, so a nested call made before the write finishes
        /// returns without sending a second configuration.
        /// </summary>
        private bool bUpdateInProgress;
        private IContainer components;
        private Button bt_abort;
        private Button bt_ok;
        private PropertyGrid propertyGrid1;

        public ConfigureInstanceForm(MainEditor mainEditor, string instancename)
        {
            InitializeComponent();
            this.MainEditor = mainEditor;
            this.InstanceName = instancename;
            // Gives the field a value even when the fetch below throws.
            instanceConfig = new InstanceConfig();

            try
            {
                var t = mainEditor.vcclient.GetConfigurationAsync(instancename);
                instanceConfig = AsyncHelper.AwaitMessageLoop(t, null, null);
                properties = new Properties(instanceConfig, this);
                propertyGrid1.SelectedObject = properties;
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                // An empty grid makes writeConfiguration return at its guard, so OK sends nothing
                // after a failed load.
                propertyGrid1.SelectedObject = null;
                mainEditor.isConnected = false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                propertyGrid1.SelectedObject = null;
            }
        }

        // sets the OK button enabled/disabled
        public void SetOkEnabled(bool enabled)
        {
            bt_ok.Enabled = enabled;
        }

        // write controller configuration to vCOM instance
        private void bt_ok_Click(object sender, EventArgs e)
        {
            writeConfiguration();
        }

        private void writeConfiguration()
        {
            // Returns without writing while a write is running, after the connection was marked
            // lost, or when loading left the grid empty.
            if (bUpdateInProgress || !MainEditor.isConnected || propertyGrid1.SelectedObject == null)
                return;
            bUpdateInProgress = true;

            // The grid edits the Properties object in place, so its current selection holds the
            // user's changes, and converting it replaces the fetched configuration.
            this.properties = (Properties)propertyGrid1.SelectedObject;
            this.instanceConfig = properties.propertiesToInstanceConfig();
            
            try
            {
                AsyncHelper.AwaitMessageLoop(MainEditor.vcclient.ConfigureInstanceAsync(InstanceName, this.instanceConfig), null, null, true);
            }
            catch (SshConnectionException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                MainEditor.isConnected = false;
            }
            catch (VirtualApiException ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                MainEditor.PrintVirtualApiException(ex);
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(ex.Message, PELTELOR.ElreVia.Core.Messages.Severity.Error);
                propertyGrid1.SelectedObject = null;
            }
            // Reached after success and after any caught error, so the result is OK in both cases,
            // which closes a modally shown form; bt_ok sets no DialogResult of its own.
            bUpdateInProgress = false;
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigureInstanceForm));
            this.bt_abort = new Button();
            this.bt_ok = new Button();
            this.propertyGrid1 = new PropertyGrid();
            this.SuspendLayout();
            // 
            // bt_abort
            // 
            resources.ApplyResources(this.bt_abort, "bt_abort");
            this.bt_abort.DialogResult = DialogResult.Cancel;
            this.bt_abort.Name = "bt_abort";
            this.bt_abort.UseVisualStyleBackColor = true;
            // 
            // bt_ok
            // 
            resources.ApplyResources(this.bt_ok, "bt_ok");
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new EventHandler(this.bt_ok_Click);
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.Name = "propertyGrid1";
            // 
            // ConfigureInstanceForm
            // 
            this.AcceptButton = this.bt_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.bt_abort;
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.bt_abort);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureInstanceForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);
        }
    }
}
