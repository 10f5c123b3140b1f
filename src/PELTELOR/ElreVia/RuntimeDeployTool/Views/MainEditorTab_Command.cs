/*
 * Shows the instances reported by the main editor in a read-only grid, with each instance's
 * running or idle status and its dependencies, and starts, stops or fetches logs for them from a
 * toolbar. The main editor drives it through OnConnectionChangedEvent and OnDataChangedEvent. Each
 * action reads instance names from the first grid column, hands them to the editor, then asks the
 * editor to reload its data. The grid is cleared and rebuilt on every data change, so row contents
 * and selection hold only between refreshes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ELREVIA.VirtualPlcCommunicator;
using System.Collections.Generic;
using System.ComponentModel;
using PELTELOR.ElreVia.Controls.Controls;
using System.Drawing;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class MainEditorTab_Command : UserControl, IMainEditorTab
    {
        /// <summary>
        /// Set once in the constructor; every action and refresh goes through it, so members that
        /// read it must not run during InitializeComponent.
        /// </summary>
        private MainEditor mainEditor;

        public MainEditorTab_Command(MainEditor mainEditor)
        {
            InitializeComponent();
            this.mainEditor = mainEditor;
        }

        /// <summary>
        /// Disabling the whole control also disables the grid and toolbar. On disconnect the rows
        /// are cleared, but reconnecting does not rebuild them here; that waits for the next
        /// OnDataChangedEvent.
        /// </summary>
        public void OnConnectionChangedEvent()
        {
            this.lb_disconnected.Visible = !mainEditor.isConnected;
            this.Enabled = mainEditor.isConnected;
            if (!mainEditor.isConnected)
            {
                this.dataGridView1.Rows.Clear();
            }
        }

        /// <summary>
        /// The grid is rebuilt first so that RefreshButtonEnabled reads the new rows and selection
        /// rather than the old ones.
        /// </summary>
        public void OnDataChangedEvent()
        {
            RefreshDataGridView();
            RefreshButtonEnabled();
        }

        private void runInstances(bool bInMaintenanceMode)
        {
            // Names come from column 0 (Instance) of the selected rows, in SelectedRows order.
            // With nothing selected, an empty array is passed on.
            string[] strSelectedInstanceNames = new string[dataGridView1.SelectedRows.Count];
            for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
            {
                strSelectedInstanceNames[i] = dataGridView1.SelectedRows[i].Cells[0].Value.ToString();
            }
            // The second argument true means start; the maintenance flag is passed through
            // unchanged from the caller.
            mainEditor.StartStopInstances(strSelectedInstanceNames, true, bInMaintenanceMode);
            // All actions in this tab request the same five-flag reload after they change instance
            // state.
            mainEditor.RefreshAllData(true, true, true, false, true);
        }

        private void runAllInstances()
        {
            // Takes every row, whatever is selected, and always starts them in normal mode.
            string[] strSelectedInstanceNames = new string[dataGridView1.Rows.Count];
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                strSelectedInstanceNames[i] = dataGridView1.Rows[i].Cells[0].Value.ToString();
            }
            mainEditor.StartStopInstances(strSelectedInstanceNames, true, false);
            mainEditor.RefreshAllData(true, true, true, false, true);
        }

        private void stopInstances()
        {
            string[] strSelectedInstanceNames = new string[dataGridView1.SelectedRows.Count];
            for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
            {
                strSelectedInstanceNames[i] = dataGridView1.SelectedRows[i].Cells[0].Value.ToString();
            }
            mainEditor.StartStopInstances(strSelectedInstanceNames, false, false);
            mainEditor.RefreshAllData(true, true, true, false, true);
        }

        private void stopAllInstances()
        {
            // Delegates to the editor instead of collecting names, so the result does not depend
            // on which rows the grid currently holds.
            mainEditor.StopAllInstances();
            mainEditor.RefreshAllData(true, true, true, false, true);
        }

        public void RefreshDataGridView()
        {
            // Each dictionary entry becomes one row of three cells: the key, a status text and the
            // dependency list. The cells are added in the same order as the grid's Instance,
            // Product and Dependencies columns.
            Dictionary<string, Instance> lInstanceList = mainEditor.GetInstanceList();
            dataGridView1.Rows.Clear();
            dataGridView1.ClearSelection();
            foreach (KeyValuePair<string, Instance> kvp in lInstanceList)
            {
                var lArgs = new List<string>();
                lArgs.Add(kvp.Key);
                // Only a status whose text is exactly "Running" shows as running; every other
                // status value is displayed as idle.
                if (kvp.Value.Status.ToString() == "Running")
                {
                    lArgs.Add(Resources.InstanceStatus_Running);
                }
                else
                {
                    lArgs.Add(Resources.InstanceStatus_Idle);
                }
                // The dependencies come from the instance config looked up by the same key used as
                // the row name.
                lArgs.Add(GeneralUtils.ConvertListToString(mainEditor.GetInstanceConfigByName(kvp.Key).Dependencies)); 
                dataGridView1.Rows.Add(lArgs.ToArray());
            }
            dataGridView1.ScrollBars = ScrollBars.None; //work around: first remove the scroll bar and recalc max. width for each column, ...
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            // For example, if the widest Instance cell measures 120 px, the column is set to 120
            // px here. It keeps that width after the auto-size mode is switched off below.
            dataGridView1.AutoResizeColumns();
            var widths = new List<int>();
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                widths.Add(col.Width);
            }
            // The mode must be switched off before the saved widths are reapplied. Otherwise
            // AllCells would keep controlling the widths and the columns would not stay fixed.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            for (int i = 0; i < widths.Count; i++)
            {
                dataGridView1.Columns[i].Width = widths[i]; //... then fit scroll bar visibility.
            }
            dataGridView1.ScrollBars = ScrollBars.Both; //Horizontial scroll bar is always shown in this way.
            // These two child controls are indexed by position in the grid's Controls collection.
            dataGridView1.Controls[0].Enabled = true; //Enable auto adjusted vertical scroll bar once there are enough rows shown in datagrid.
            dataGridView1.Controls[1].Enabled = true;
        }

        /// <summary>
        /// Starts from disabled and enables the item only on an exact match. With two rows
        /// selected, or one idle row that is not a Gateway, the item stays disabled.
        /// </summary>
        private void RefreshButtonEnabled()
        {
            Dictionary<string, Instance> lInstanceList = mainEditor.GetInstanceList();
            bt_runinmaintenancemode.Enabled = false;
            foreach (KeyValuePair<string, Instance> kvp in lInstanceList)
            {
                //"Run in maintenance mode" is enabled only if single instance is selected and that instance is a Gateway and it's idle.
                if (dataGridView1.SelectedRows.Count == 1 && kvp.Key.ToString() == dataGridView1.SelectedRows[0].Cells[0].Value.ToString() && kvp.Value.ProductType == ProductType.Gateway)
                {
                    if (kvp.Value.Status.ToString() != "Running")
                    {
                        bt_runinmaintenancemode.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens one modal log dialog per selected row, one after another. Only an OK result
        /// triggers a reload, and a Cancel on one row still goes on to the next.
        /// </summary>
        private void ShowLogsDialog()
        {
            for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
            {
                string strInstanceName = dataGridView1.SelectedRows[i].Cells[0].Value.ToString();
                GetLogsForm lGetLogsForm = new GetLogsForm(mainEditor, strInstanceName);
                if (lGetLogsForm.ShowDialog() == DialogResult.OK)
                {
                    mainEditor.StartLengthyOperation();
                    mainEditor.NextTask(Resources.Task_Updating_Instance_List);
                    try
                    {
                        // This sits inside try/finally so that FinishLengthyOperation runs even if
                        // the reload throws, which pairs it with StartLengthyOperation.
                        mainEditor.RefreshAllData(true, true, true, false, true);
                    }
                    finally
                    {
                        mainEditor.FinishLengthyOperation();
                    }
                }
            }
        }

        private void bt_refresh_Click(object sender, EventArgs e)
        {
            mainEditor.RefreshAllData(true, true, true, false, true);
        }

        private void bt_runselected_Click(object sender, EventArgs e)
        {
            runInstances(false);
        }

        private void bt_runall_Click(object sender, EventArgs e)
        {
            runAllInstances();
        }

        private void bt_runinmaintenancemode_Click(object sender, EventArgs e)
        {
            runInstances(true);
        }

        private void bt_stopselected_Click(object sender, EventArgs e)
        {
            stopInstances();
        }

        private void bt_stopall_Click(object sender, EventArgs e)
        {
            stopAllInstances();
        }

        /// <summary>
        /// The maintenance-mode item depends on the selection, so it is recomputed on every
        /// selection change.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            RefreshButtonEnabled();
        }

        private void bt_getlogs_Click(object sender, EventArgs e)
        {
            ShowLogsDialog();
        }
        #region Designer    

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose, not from a finalizer,
            // then lets the base class release the controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditorTab_Command));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lb_disconnected = new System.Windows.Forms.Label();
            this.expandableGroupBox1 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Instance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Dependencies = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bt_refresh = new System.Windows.Forms.ToolStripButton();
            this.bt_run = new System.Windows.Forms.ToolStripDropDownButton();
            this.bt_runselected = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_runall = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_runinmaintenancemode = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_stop = new System.Windows.Forms.ToolStripDropDownButton();
            this.bt_stopselected = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_stopall = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_getlogs = new System.Windows.Forms.ToolStripButton();
            this.tableColumnHeader1 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader2 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.expandableGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.lb_disconnected);
            this.flowLayoutPanel1.Controls.Add(this.expandableGroupBox1);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // lb_disconnected
            // 
            resources.ApplyResources(this.lb_disconnected, "lb_disconnected");
            this.lb_disconnected.Name = "lb_disconnected";
            // 
            // expandableGroupBox1
            // 
            this.expandableGroupBox1.BackColor = System.Drawing.Color.Transparent;
            this.expandableGroupBox1.Controls.Add(this.dataGridView1);
            this.expandableGroupBox1.Controls.Add(this.toolStrip1);
            this.expandableGroupBox1.ExpandedHeight = 300;
            resources.ApplyResources(this.expandableGroupBox1, "expandableGroupBox1");
            this.expandableGroupBox1.HeaderTooltip = null;
            this.expandableGroupBox1.Name = "expandableGroupBox1";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Instance,
            this.Product,
            this.Dependencies});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // Instance
            // 
            this.Instance.FillWeight = 45.71429F;
            resources.ApplyResources(this.Instance, "Instance");
            this.Instance.Name = "Instance";
            this.Instance.ReadOnly = true;
            // 
            // Product
            // 
            this.Product.FillWeight = 154.2857F;
            resources.ApplyResources(this.Product, "Product");
            this.Product.Name = "Product";
            this.Product.ReadOnly = true;
            // 
            //Dependencies 
            //
            resources.ApplyResources(this.Dependencies, "Dependencies");
            this.Dependencies.Name = "Dependencies";
            this.Dependencies.ReadOnly = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_refresh,
            this.bt_run,
            this.bt_stop,
            this.bt_getlogs});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // bt_refresh
            // 
            this.bt_refresh.AutoToolTip = false;
            this.bt_refresh.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.RefreshSmall;
            resources.ApplyResources(this.bt_refresh, "bt_refresh");
            this.bt_refresh.Name = "bt_refresh";
            this.bt_refresh.Click += new System.EventHandler(this.bt_refresh_Click);
            // 
            // bt_run
            // 
            this.bt_run.AutoToolTip = false;
            this.bt_run.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bt_run.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_runselected,
            this.bt_runall,
            this.bt_runinmaintenancemode});
            resources.ApplyResources(this.bt_run, "bt_run");
            this.bt_run.Name = "bt_run";
            // 
            // bt_runselected
            // 
            this.bt_runselected.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.Start;
            this.bt_runselected.Name = "bt_runselected";
            resources.ApplyResources(this.bt_runselected, "bt_runselected");
            this.bt_runselected.Click += new System.EventHandler(this.bt_runselected_Click);
            // 
            // bt_runall
            // 
            this.bt_runall.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.Start;
            this.bt_runall.Name = "bt_runall";
            resources.ApplyResources(this.bt_runall, "bt_runall");
            this.bt_runall.Click += new System.EventHandler(this.bt_runall_Click);
            // 
            // bt_runinmaintenancemode
            // 
            resources.ApplyResources(this.bt_runinmaintenancemode, "bt_runinmaintenancemode");
            this.bt_runinmaintenancemode.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.StartMaintenance;
            this.bt_runinmaintenancemode.Name = "bt_runinmaintenancemode";
            this.bt_runinmaintenancemode.Click += new System.EventHandler(this.bt_runinmaintenancemode_Click);
            // 
            // bt_stop
            // 
            this.bt_stop.AutoToolTip = false;
            this.bt_stop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bt_stop.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_stopselected,
            this.bt_stopall});
            resources.ApplyResources(this.bt_stop, "bt_stop");
            this.bt_stop.Name = "bt_stop";
            // 
            // bt_stopselected
            // 
            this.bt_stopselected.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.Stop;
            this.bt_stopselected.Name = "bt_stopselected";
            resources.ApplyResources(this.bt_stopselected, "bt_stopselected");
            this.bt_stopselected.Click += new System.EventHandler(this.bt_stopselected_Click);
            // 
            // bt_stopall
            // 
            this.bt_stopall.Image = global::PELTELOR.ElreVia.RuntimeDeployTool.Resources.Stop;
            this.bt_stopall.Name = "bt_stopall";
            resources.ApplyResources(this.bt_stopall, "bt_stopall");
            this.bt_stopall.Click += new System.EventHandler(this.bt_stopall_Click);
            // 
            // bt_getlogs
            // 
            this.bt_getlogs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.bt_getlogs, "bt_getlogs");
            this.bt_getlogs.Name = "bt_getlogs";
            this.bt_getlogs.Click += new System.EventHandler(this.bt_getlogs_Click);
            // 
            // tableColumnHeader1
            // 
            this.tableColumnHeader1.Editor = null;
            this.tableColumnHeader1.Renderer = null;
            this.tableColumnHeader1.Sorter = null;
            this.tableColumnHeader1.Text = "Instances";
            this.tableColumnHeader1.Value = null;
            this.tableColumnHeader1.Width = 300;
            // 
            // tableColumnHeader2
            // 
            this.tableColumnHeader2.Editor = null;
            this.tableColumnHeader2.Renderer = null;
            this.tableColumnHeader2.Sorter = null;
            this.tableColumnHeader2.Text = "Status";
            this.tableColumnHeader2.Value = null;
            // 
            // MainEditorTab_Command
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "MainEditorTab_Command";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.expandableGroupBox1.ResumeLayout(false);
            this.expandableGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The fields below are designer-created controls, assigned in InitializeComponent.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanel1;
        private ExpandableGroupBox expandableGroupBox1;
        private TableColumnHeader tableColumnHeader1;
        private TableColumnHeader tableColumnHeader2;        
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton bt_refresh;
        private System.Windows.Forms.Label lb_disconnected;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ToolStripDropDownButton bt_run;
        private System.Windows.Forms.ToolStripMenuItem bt_runselected;
        private System.Windows.Forms.ToolStripMenuItem bt_runall;
        private System.Windows.Forms.ToolStripDropDownButton bt_stop;
        private System.Windows.Forms.ToolStripMenuItem bt_stopselected;
        private System.Windows.Forms.ToolStripMenuItem bt_stopall;
        private ToolStripMenuItem bt_runinmaintenancemode;
        /// <summary>
        /// These three text columns are the column order that RefreshDataGridView fills cell by
        /// cell. Column 0 holds the name that every action reads.
        /// </summary>
        private DataGridViewTextBoxColumn Instance;
        private DataGridViewTextBoxColumn Product;
        private DataGridViewTextBoxColumn Dependencies;
        private System.Windows.Forms.ToolStripButton bt_getlogs;
    }
}
