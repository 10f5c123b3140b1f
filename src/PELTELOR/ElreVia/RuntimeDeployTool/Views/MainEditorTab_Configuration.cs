/*
 * Shows the virtual PLC instances known to the main editor in a read-only grid and drives the add,
 * configure, delete, delete-all, purge and refresh actions against that editor. Every action that
 * changes data ends with mainEditor.RefreshAllData, and the grid and buttons are rebuilt in
 * RefreshDataGridView and RefreshButtonsEnabled. Grid rows carry the instance name in column 0,
 * and the delete and configure handlers read that cell back to find which instances to act on.
 * Button state depends on the run status of the selected instances, so it is recomputed on every
 * selection change and every refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using ELREVIA.VirtualPlcCommunicator;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public partial class MainEditorTab_Configuration : UserControl, IMainEditorTab
    {
        private MainEditor mainEditor;
        /// <summary>
        /// Caches bt_delete's tooltip from the first refresh, so it can be put back after it was
        /// swapped for the "instance is running" text.
        /// </summary>
        string bt_delete_ttt = "";

        public MainEditorTab_Configuration(MainEditor mainEditor)
        {
            // InitializeComponent must run first, because the grid it creates is filled two lines
            // later.
            InitializeComponent();
            this.mainEditor = mainEditor;
            mainEditor.UpdateInstanceList();
            this.RefreshDataGridView();
        }

        /// <summary>
        /// Callback, das nach einer Aenderung des Verbindungs-Status aufgerufen wird.
        /// </summary>
        /// <remarks>Aktualisiert die GUI anhand des neuen Verbindungs-Status.</remarks>
        public void OnConnectionChangedEvent()
        {
            // While disconnected, the whole tab is disabled and its rows are dropped, so no stale
            // instances stay visible or selectable.
            lb_disconnected.Visible = ! mainEditor.isConnected;
            this.Enabled = mainEditor.isConnected;
            if (!mainEditor.isConnected) {
                dataGridView1.Rows.Clear();
            }
        }

        public void OnDataChangedEvent()
        {
            RefreshDataGridView();
            RefreshButtonsEnabled();
        }

        /// <summary>
        /// Starts from defaults (delete on, configure off) and then narrows them. Configure turns
        /// on only when exactly one row is selected and its instance is not "Running". Delete turns
        /// off if any selected row names a running instance. For example, with two rows selected
        /// and one of them running, both buttons end up disabled.
        /// </summary>
        public void RefreshButtonsEnabled() {
            bt_delete.Enabled = true;
            bt_configure.Enabled = false;
            bt_configure.ToolTipText = "";
            if (bt_delete_ttt == "") bt_delete_ttt = bt_delete.ToolTipText;
            bt_delete.ToolTipText = bt_delete_ttt;
            foreach (var pair in mainEditor.GetInstanceList()) {
                // Rows are matched to instances by comparing the instance key's text with the name
                // in column 0.
                if (dataGridView1.SelectedRows.Count == 1 && pair.Key.ToString() == dataGridView1.SelectedRows[0].Cells[0].Value.ToString())
                {
                    if (pair.Value.Status.ToString() == "Running")
                    {
                        bt_configure.Enabled = false;
                        bt_configure.ToolTipText = Messages.Resources.Info_InstanceIsRunning;
                    }
                    else
                    {
                        bt_configure.Enabled = true;
                    }
                }
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    if (pair.Key.ToString() == row.Cells[0].Value.ToString())
                    {
                        if (pair.Value.Status.ToString() == "Running")
                        {
                            bt_delete.Enabled = false;
                            bt_delete.ToolTipText = Messages.Resources.Info_InstanceIsRunning;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every row from the editor's current instance names and then fixes the column
        /// widths.
        /// </summary>
        private void RefreshDataGridView()
        {
            dataGridView1.Rows.Clear();
            dataGridView1.ClearSelection();
            foreach (string instanceName in mainEditor.GetInstanceNames())
            {
                Instance instance = mainEditor.GetInstanceByName(instanceName);
                InstanceConfig instanceConfig = mainEditor.GetInstanceConfigByName(instanceName);
                // Names that lack either an instance or a config get no row.
                if (instance != null && instanceConfig != null) {
                    string portString = GeneralUtils.ConvertListToString(instanceConfig.Ports);
                    List<string> row = new List<string>();
                    // Values are added in the same order as the designer's columns: Instance,
                    // Product, Ethernetadapter, Ports, ipc, Autostart, Image and Dependencies.
                    row.Add(instanceName);
                    row.Add(instance.ProductType.ToString());
                    row.Add(instanceConfig.Nic);
                    row.Add(portString);
                    row.Add(instanceConfig.Ipc);
                    row.Add(instanceConfig.Autostart.ToString());
                    row.Add(instance.Image);
                    row.Add(GeneralUtils.ConvertListToString(instanceConfig.Dependencies));
                    dataGridView1.Rows.Add(row.ToArray());
                }
                
            }
            // Scrollbars are off while widths are measured and are restored once the widths are
            // set.
            dataGridView1.ScrollBars = ScrollBars.None;
            
            // Fits every column to its content, records those widths, then switches auto-sizing
            // off and writes the widths back. The columns keep the fitted size but are no longer
            // resized automatically.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoResizeColumns();
            List<int> widths = new List<int>();
            foreach (DataGridViewColumn column in dataGridView1.Columns)
            {
                widths.Add(column.Width);
            }
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            for (int i = 0; i < widths.Count; i++)
            {
                dataGridView1.Columns[i].Width = widths[i];
            }

            dataGridView1.ScrollBars = ScrollBars.Both;
            // Re-enables the grid's child controls at index 0 and 1 after the scrollbar change.
            dataGridView1.Controls[0].Enabled = true;
            dataGridView1.Controls[1].Enabled = true;
            RefreshButtonsEnabled();
        }

        private void bt_add_Click(object sender, EventArgs e)
        {
            AddNewInstanceForm form = new AddNewInstanceForm(mainEditor);
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Data is reloaded only when the dialog returns OK, so a cancelled dialog leaves
                // the grid unchanged.
                mainEditor.RefreshAllData(true, true, true,false);
            }
        }

        private void bt_delete_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Messages.Resources.Remove_Instance_Confirm_User, Messages.Resources.Remove_Instance_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Collects the column-0 name of every selected row, so multi-row selections are
                // deleted together.
                List<string> instanceNames = new List<string>();
                for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
                {
                    DataGridViewRow rowItem = dataGridView1.SelectedRows[i];
                    instanceNames.Add(rowItem.Cells[0].Value.ToString());
                }
                mainEditor.DeleteInstances(instanceNames);
                mainEditor.RefreshAllData(true, true, true,false);
            }
        }

        private void bt_deleteallinstances_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Messages.Resources.Remove_All_Instances_Confirm_User, Messages.Resources.Remove_All_Instances_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Takes every name the editor knows, including names that got no grid row because
                // their instance or config was missing.
                List<string> instanceNames = mainEditor.GetInstanceNames();
                mainEditor.DeleteInstances(instanceNames);
                mainEditor.RefreshAllData(true, true, true,false);
            }
        }

        private void bt_purge_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Messages.Resources.Purge_Confirm_User, Messages.Resources.Purge_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Purging is shown as a lengthy operation with its own task text, and
                // RefreshAllData is called here with a fifth argument.
                mainEditor.StartLengthyOperation();
                mainEditor.NextTask(Messages.Resources.Task_Purge);
                mainEditor.PurgeAll();
                mainEditor.RefreshAllData(true, true, true,false,false);
                mainEditor.FinishLengthyOperation();
            }
        }

        private void bt_refresh_Click(object sender, EventArgs e)
        {
            mainEditor.RefreshAllData(true, true, true,false);
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            selectionChanged();
        }

        private void selectionChanged()
        {
            RefreshButtonsEnabled();
        }

        private void bt_configure_Click(object sender, EventArgs e)
        {
            // Configuring needs exactly one selected row. Otherwise the buttons are recomputed and
            // nothing opens.
            if (dataGridView1.SelectedRows.Count != 1)
            {
                RefreshButtonsEnabled();
                return;
            }
            string instanceName = dataGridView1.SelectedRows[0].Cells[0].Value.ToString();

            ConfigureInstanceForm form = new ConfigureInstanceForm(mainEditor, instanceName);
            if (form.ShowDialog() == DialogResult.OK)
            {
                mainEditor.StartLengthyOperation();
                mainEditor.NextTask(Messages.Resources.Task_Updating_Instance_List);
                // The finally block ends the lengthy operation even if the refresh throws.
                try {
                    mainEditor.RefreshAllData(true, true, true,false);
                }
                finally {
                    mainEditor.FinishLengthyOperation();
                }
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
