/*
 * Dialog for editing the external event names stored on a task configuration object in the primary
 * project. Each add or remove opens the object through the object manager by project handle and
 * GUID, changes it and commits it with SetObject. After each successful change the list box is
 * rebuilt from a fresh read, so it shows the stored object rather than local state. Typed names
 * are checked against a letters, digits and underscore rule, which enables Add and drives the
 * error icon. Delete is enabled only while a list item is selected, and the Enter and Delete keys
 * reuse the button handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class ExternalEventForm : Form
    {
        //TaskConfigurationObject's GUID.
        Guid _TaskConfigObjectGuid; 
	    /// <summary>
	    /// Captured once in the constructor and used by every later object-manager call.
	    /// </summary>
	    int _nHandle;             //The project's handle.
        private ListBox lb_ExternalEvents;
        private TextBox tb_TaskName;
	    private Button bt_AddExtTask;
        private Button bt_DeleteTask;
        private ErrorProvider errorProvider;
        private IContainer components;
        private Button bt_OK;
       
        public ExternalEventForm(Guid TaskConfigObjectGuid)
        {
            // Must run first, since the lines below use the buttons and list box it creates.
            this.InitializeComponent();            
            _TaskConfigObjectGuid = TaskConfigObjectGuid;
            _nHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            IMetaObject objOwner = APEnvironment.ObjectMgr.GetObjectToRead(_nHandle, this._TaskConfigObjectGuid);
            ITaskConfigObject5 taskConfigObject = objOwner.Object as ITaskConfigObject5; 
            // assure we have a TasckConfigObject, otherwise close form
            if (objOwner == null || taskConfigObject == null)
                this.Close();
            
            // Created here rather than in InitializeComponent. ContainerControl is this form so
            // the icon appears beside tb_TaskName.
            this.errorProvider = new ErrorProvider();
            this.errorProvider.ContainerControl = this; 
            // Add stays disabled until tb_TaskName_TextChanged sees valid text, and Delete until
            // an item is selected.
            this.bt_DeleteTask.Enabled = false;
            this.bt_AddExtTask.Enabled = false;
            UpdateExternalEvents();
        }

        /// <summary>
        /// After the rebuild no item is selected, so Delete is disabled to match.
        /// </summary>
        private void UpdateExternalEvents()
        {            
                this.lb_ExternalEvents.Items.Clear();                
                foreach (string name in this.GetAllExternalEvents())
                    this.lb_ExternalEvents.Items.Add(name);

                this.lb_ExternalEvents.SelectedIndex = -1;
                this.bt_DeleteTask.Enabled = false;
        }

        /// <summary>
        /// Reads the object anew on every call instead of caching it. Null ExternalEvents yields an
        /// empty list.
        /// </summary>
        private List<string> GetAllExternalEvents()
        {
            List<string> retVal = new List<string>();
            IMetaObject objOwner = APEnvironment.ObjectMgr.GetObjectToRead(_nHandle, this._TaskConfigObjectGuid);
            ITaskConfigObject5 taskConfigObject = objOwner.Object as ITaskConfigObject5;
            if (taskConfigObject.ExternalEvents != null) retVal.AddRange(taskConfigObject.ExternalEvents);
            return retVal;
        }

        /// <summary>
        /// On success the name is added and committed with true, then the list is refreshed.
        /// Clearing the text box raises TextChanged, which disables Add again. If the object is not
        /// an ITaskConfigObject5, it is handed back with false and nothing is added.
        /// </summary>
        private void AddExternalEvent(string name)
        {
            IMetaObject objOwner = APEnvironment.ObjectMgr.GetObjectToModify(_nHandle, this._TaskConfigObjectGuid);
            ITaskConfigObject5 TaskConfigObject = objOwner.Object as ITaskConfigObject5;
            if (TaskConfigObject != null)
            {                
                TaskConfigObject.AddExternalEvent(name);
                APEnvironment.ObjectMgr.SetObject(objOwner, true, null);
                UpdateExternalEvents();
                this.tb_TaskName.Text = "";
            }
            else APEnvironment.ObjectMgr.SetObject(objOwner, false, null);
        }

        /// <summary>
        /// Follows the same open, change, commit and refresh pattern as AddExternalEvent, but
        /// leaves the text box unchanged.
        /// </summary>
        private void RemoveExternalEvent(string name)
        {
            IMetaObject objOwner = APEnvironment.ObjectMgr.GetObjectToModify(_nHandle, this._TaskConfigObjectGuid);
            ITaskConfigObject5 TaskConfigObject = objOwner.Object as ITaskConfigObject5;
            
            if (TaskConfigObject != null)
            {
                TaskConfigObject.RemoveExternalEvent(name);
                APEnvironment.ObjectMgr.SetObject(objOwner, true, null);
                UpdateExternalEvents();
            }
            else APEnvironment.ObjectMgr.SetObject(objOwner, false, null);
        }
        
        /// <summary>
        /// Requires one or more ASCII letters, digits or underscores. For example, "Event_1"
        /// passes, while "my event" and "a-b" fail. Null or whitespace-only input returns false
        /// before the regex runs.
        /// </summary>
        internal static bool IsValidTaskName(string stName)
        {
            if (string.IsNullOrWhiteSpace(stName))
                return false;
       
            string regexPattern = @"^[a-zA-Z0-9_]+$";
            if (new Regex(regexPattern).IsMatch(stName)) return true;            
          
            return false;
        }

        private void bt_OK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void bt_AddExtTask_Click(object sender, EventArgs e)
        {
            // Checks again even though Add is only enabled for valid text, because
            // tb_TaskName_KeyDown also calls this handler.
            if (IsValidTaskName(this.tb_TaskName.Text))
                this.AddExternalEvent(this.tb_TaskName.Text);
        }

        private void bt_DeleteTask_Click(object sender, EventArgs e)
        {
            // SelectedItem is null with no selection, so nothing is removed.
            string item = this.lb_ExternalEvents.SelectedItem as string;
            if (item != null)
                this.RemoveExternalEvent(item);
            
        }

        private void lb_ExternalEvents_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            if (this.lb_ExternalEvents.SelectedItem is string)
                this.bt_DeleteTask.Enabled = true;
            else
                this.bt_DeleteTask.Enabled = false;
        }

        /// <summary>
        /// Empty text disables Add without showing an error. Valid text clears the error and
        /// enables Add. Any other text disables Add and shows the message.
        /// </summary>
        private void tb_TaskName_TextChanged(object sender, EventArgs e)
        {
            if (this.tb_TaskName.Text == "")
            {
                this.errorProvider.SetError(this.tb_TaskName, string.Empty);
                this.bt_AddExtTask.Enabled = false;
            } 
            else if (IsValidTaskName(this.tb_TaskName.Text))
            {
                this.errorProvider.SetError(this.tb_TaskName, string.Empty);
                this.bt_AddExtTask.Enabled = true;
            }
            else
            {
                this.bt_AddExtTask.Enabled = false;
                this.errorProvider.SetError(this.tb_TaskName, @"Is not a valid task identifier. May not contain whitespace or special characters!");
            }
        }

        private void tb_TaskName_KeyDown(object sender, KeyEventArgs e)
        {
            // Acts only while Add is enabled, so Enter on empty or invalid text does nothing. The
            // null arguments are unused by the handler.
            if (e.KeyData == Keys.Return && this.bt_AddExtTask.Enabled)
                bt_AddExtTask_Click(null, null);
            
        }

        private void lb_ExternalEvents_KeyDown(object sender, KeyEventArgs e)
        {
            // Requires a selection, so pressing Delete on an empty selection has no effect.
            if (e.KeyData == Keys.Delete && this.lb_ExternalEvents.SelectedIndex != -1)
                bt_DeleteTask_Click(null, null);
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not during finalization.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalEventForm));
            this.lb_ExternalEvents = new System.Windows.Forms.ListBox();
            this.tb_TaskName = new System.Windows.Forms.TextBox();
            this.bt_AddExtTask = new System.Windows.Forms.Button();
            this.bt_DeleteTask = new System.Windows.Forms.Button();
            this.bt_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_ExternalEvents
            // 
            resources.ApplyResources(this.lb_ExternalEvents, "lb_ExternalEvents");
            this.lb_ExternalEvents.Name = "lb_ExternalEvents";
            this.lb_ExternalEvents.SelectedIndexChanged += new System.EventHandler(this.lb_ExternalEvents_SelectedIndexChanged_1);
            this.lb_ExternalEvents.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lb_ExternalEvents_KeyDown);
            // 
            // tb_TaskName
            // 
            resources.ApplyResources(this.tb_TaskName, "tb_TaskName");
            this.tb_TaskName.Name = "tb_TaskName";
            this.tb_TaskName.TextChanged += new System.EventHandler(this.tb_TaskName_TextChanged);
            this.tb_TaskName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_TaskName_KeyDown);
            // 
            // bt_AddExtTask
            // 
            resources.ApplyResources(this.bt_AddExtTask, "bt_AddExtTask");
            this.bt_AddExtTask.Name = "bt_AddExtTask";
            this.bt_AddExtTask.UseVisualStyleBackColor = true;
            this.bt_AddExtTask.Click += new System.EventHandler(this.bt_AddExtTask_Click);
            // 
            // bt_DeleteTask
            // 
            resources.ApplyResources(this.bt_DeleteTask, "bt_DeleteTask");
            this.bt_DeleteTask.Name = "bt_DeleteTask";
            this.bt_DeleteTask.UseVisualStyleBackColor = true;
            this.bt_DeleteTask.Click += new System.EventHandler(this.bt_DeleteTask_Click);
            // 
            // bt_OK
            // 
            resources.ApplyResources(this.bt_OK, "bt_OK");
            this.bt_OK.Name = "bt_OK";
            this.bt_OK.UseVisualStyleBackColor = true;
            this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
            // 
            // ExternalEventForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lb_ExternalEvents);
            this.Controls.Add(this.bt_AddExtTask);
            this.Controls.Add(this.tb_TaskName);
            this.Controls.Add(this.bt_DeleteTask);
            this.Controls.Add(this.bt_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalEventForm";
            this.ShowIcon = false;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
