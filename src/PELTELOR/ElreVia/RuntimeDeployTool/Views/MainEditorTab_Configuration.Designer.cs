namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class MainEditorTab_Configuration
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditorTab_Configuration));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lb_disconnected = new System.Windows.Forms.Label();
            this.expandableGroupBox1 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Instance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ethernetadapter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ports = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ipc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Autostart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Image = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Dependencies = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bt_refresh = new System.Windows.Forms.ToolStripButton();
            this.bt_add = new System.Windows.Forms.ToolStripButton();
            this.bt_configure = new System.Windows.Forms.ToolStripButton();
            this.bt_import = new System.Windows.Forms.ToolStripButton();
            this.bt_export = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.bt_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_deleteallinstances = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_purge = new System.Windows.Forms.ToolStripMenuItem();
            this.tableColumnHeader1 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader2 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader3 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader4 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader5 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.expandableGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.lb_disconnected);
            this.flowLayoutPanel1.Controls.Add(this.expandableGroupBox1);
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
            this.expandableGroupBox1.ExpandedHeight = 369;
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
            this.Ethernetadapter,
            this.Ports,
            this.ipc,
            this.Autostart,
            this.Image,
            this.Dependencies});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // Instance
            // 
            resources.ApplyResources(this.Instance, "Instance");
            this.Instance.Name = "Instance";
            this.Instance.ReadOnly = true;
            // 
            // Product
            // 
            resources.ApplyResources(this.Product, "Product");
            this.Product.Name = "Product";
            this.Product.ReadOnly = true;
            // 
            // Ethernetadapter
            // 
            resources.ApplyResources(this.Ethernetadapter, "Ethernetadapter");
            this.Ethernetadapter.Name = "Ethernetadapter";
            this.Ethernetadapter.ReadOnly = true;
            // 
            // Ports
            // 
            resources.ApplyResources(this.Ports, "Ports");
            this.Ports.Name = "Ports";
            this.Ports.ReadOnly = true;
            // 
            // ipc
            // 
            resources.ApplyResources(this.ipc, "ipc");
            this.ipc.Name = "ipc";
            this.ipc.ReadOnly = true;
            // 
            // Autostart
            // 
            resources.ApplyResources(this.Autostart, "Autostart");
            this.Autostart.Name = "Autostart";
            this.Autostart.ReadOnly = true;
            // 
            // Image
            // 
            resources.ApplyResources(this.Image, "Image");
            this.Image.Name = "Image";
            this.Image.ReadOnly = true;
            // 
            // Dependencies
            // 
            resources.ApplyResources(this.Dependencies, "Dependencies");
            this.Dependencies.Name = "Dependencies";
            this.Dependencies.ReadOnly = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_refresh,
            this.bt_add,
            this.bt_configure,
            this.bt_import,
            this.bt_export,
            this.toolStripSeparator1,
            this.toolStripDropDownButton1});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // bt_refresh
            // 
            this.bt_refresh.AutoToolTip = false;
            this.bt_refresh.Image = Messages.Resources.RefreshSmall;
            resources.ApplyResources(this.bt_refresh, "bt_refresh");
            this.bt_refresh.Name = "bt_refresh";
            this.bt_refresh.Click += new System.EventHandler(this.bt_refresh_Click);
            // 
            // bt_add
            // 
            this.bt_add.AutoToolTip = false;
            this.bt_add.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bt_add.Image = Messages.Resources.IconSecurityAdd;
            resources.ApplyResources(this.bt_add, "bt_add");
            this.bt_add.Name = "bt_add";
            this.bt_add.Click += new System.EventHandler(this.bt_add_Click);
            // 
            // bt_configure
            // 
            this.bt_configure.AutoToolTip = false;
            resources.ApplyResources(this.bt_configure, "bt_configure");
            this.bt_configure.Name = "bt_configure";
            this.bt_configure.Click += new System.EventHandler(this.bt_configure_Click);
            // 
            // bt_import
            // 
            this.bt_import.AutoToolTip = false;
            this.bt_import.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.bt_import, "bt_import");
            this.bt_import.Name = "bt_import";
            // 
            // bt_export
            // 
            this.bt_export.AutoToolTip = false;
            this.bt_export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.bt_export, "bt_export");
            this.bt_export.Name = "bt_export";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.AutoToolTip = false;
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_delete,
            this.bt_deleteallinstances,
            this.bt_purge});
            this.toolStripDropDownButton1.Image = Messages.Resources.IconGenericDelete;
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // bt_delete
            // 
            this.bt_delete.Image = Messages.Resources.IconGenericDelete;
            this.bt_delete.Name = "bt_delete";
            resources.ApplyResources(this.bt_delete, "bt_delete");
            this.bt_delete.Click += new System.EventHandler(this.bt_delete_Click);
            // 
            // bt_deleteallinstances
            // 
            this.bt_deleteallinstances.Image = Messages.Resources.IconGenericDelete;
            this.bt_deleteallinstances.Name = "bt_deleteallinstances";
            resources.ApplyResources(this.bt_deleteallinstances, "bt_deleteallinstances");
            this.bt_deleteallinstances.Click += new System.EventHandler(this.bt_deleteallinstances_Click);
            // 
            // bt_purge
            // 
            this.bt_purge.Image = Messages.Resources.IconSecurityDelete;
            this.bt_purge.Name = "bt_purge";
            resources.ApplyResources(this.bt_purge, "bt_purge");
            this.bt_purge.Click += new System.EventHandler(this.bt_purge_Click);
            // 
            // tableColumnHeader1
            // 
            this.tableColumnHeader1.Editor = null;
            this.tableColumnHeader1.Renderer = null;
            this.tableColumnHeader1.Sorter = null;
            this.tableColumnHeader1.Text = "Instance";
            this.tableColumnHeader1.Value = null;
            this.tableColumnHeader1.Width = 200;
            // 
            // tableColumnHeader2
            // 
            this.tableColumnHeader2.Editor = null;
            this.tableColumnHeader2.Renderer = null;
            this.tableColumnHeader2.Sorter = null;
            this.tableColumnHeader2.Text = "Ethernet adapter";
            this.tableColumnHeader2.Value = null;
            this.tableColumnHeader2.Width = 120;
            // 
            // tableColumnHeader3
            // 
            this.tableColumnHeader3.Editor = null;
            this.tableColumnHeader3.Renderer = null;
            this.tableColumnHeader3.Sorter = null;
            this.tableColumnHeader3.Text = "Autostart";
            this.tableColumnHeader3.Value = null;
            this.tableColumnHeader3.Width = 70;
            // 
            // tableColumnHeader4
            // 
            this.tableColumnHeader4.Editor = null;
            this.tableColumnHeader4.Renderer = null;
            this.tableColumnHeader4.Sorter = null;
            this.tableColumnHeader4.Text = "Image";
            this.tableColumnHeader4.Value = null;
            this.tableColumnHeader4.Width = 200;
            // 
            // tableColumnHeader5
            // 
            this.tableColumnHeader5.Editor = null;
            this.tableColumnHeader5.Renderer = null;
            this.tableColumnHeader5.Sorter = null;
            this.tableColumnHeader5.Text = "Ports";
            this.tableColumnHeader5.Value = null;
            // 
            // MainEditorTab_Configuration
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "MainEditorTab_Configuration";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.expandableGroupBox1.ResumeLayout(false);
            this.expandableGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox expandableGroupBox1;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader1;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader2;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader3;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader4;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader5;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton bt_refresh;
        private System.Windows.Forms.ToolStripButton bt_add;
        private System.Windows.Forms.ToolStripButton bt_configure;
        private System.Windows.Forms.ToolStripButton bt_import;
        private System.Windows.Forms.ToolStripButton bt_export;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem bt_delete;
        private System.Windows.Forms.ToolStripMenuItem bt_deleteallinstances;
        private System.Windows.Forms.ToolStripMenuItem bt_purge;
        private System.Windows.Forms.Label lb_disconnected;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Instance;
        private System.Windows.Forms.DataGridViewTextBoxColumn Product;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ethernetadapter;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ports;
        private System.Windows.Forms.DataGridViewTextBoxColumn ipc;
        private System.Windows.Forms.DataGridViewTextBoxColumn Autostart;
        private System.Windows.Forms.DataGridViewTextBoxColumn Image;
        private System.Windows.Forms.DataGridViewTextBoxColumn Dependencies;
    }
}
