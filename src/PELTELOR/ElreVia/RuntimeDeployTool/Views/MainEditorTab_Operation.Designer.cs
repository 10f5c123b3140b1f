namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class MainEditorTab_Operation
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditorTab_Operation));
            this.tableColumnHeader2 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.tableColumnHeader1 = new PELTELOR.ElreVia.Controls.Controls.TableColumnHeader(this.components);
            this.split_container = new System.Windows.Forms.SplitContainer();
            this.panel_left = new System.Windows.Forms.Panel();
            this.panel_vplc = new System.Windows.Forms.Panel();
            this.gb_vplc = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dgv_vplc = new System.Windows.Forms.DataGridView();
            this.vplc_col_instance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_state = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_dependencies = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ts_vplc = new System.Windows.Forms.ToolStrip();
            this.bt_refresh_vplc = new System.Windows.Forms.ToolStripButton();
            this.bt_add = new System.Windows.Forms.ToolStripButton();
            this.ts_dropdown_delete_vplc = new System.Windows.Forms.ToolStripDropDownButton();
            this.bt_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_deleteallinstances = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_purge = new System.Windows.Forms.ToolStripMenuItem();
            this.ts_start_all_vplc = new System.Windows.Forms.ToolStripButton();
            this.ts_stop_all_vplc = new System.Windows.Forms.ToolStripButton();
            this.ts_vplc_start_selected = new System.Windows.Forms.ToolStripButton();
            this.ts_vplc_stop_selected = new System.Windows.Forms.ToolStripButton();
            this.ts_vplc_duplicate = new System.Windows.Forms.ToolStripButton();
            this.ts_vplc_export = new System.Windows.Forms.ToolStripButton();
            this.ts_vplc_import = new System.Windows.Forms.ToolStripButton();
            this.panel_services = new System.Windows.Forms.Panel();
            this.gb_services = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dgv_packages = new System.Windows.Forms.DataGridView();
            this.pckg_col_product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pckg_col_state = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ts_services = new System.Windows.Forms.ToolStrip();
            this.ts_refresh_services = new System.Windows.Forms.ToolStripButton();
            this.ts_start_all_package = new System.Windows.Forms.ToolStripButton();
            this.ts_stop_all_package = new System.Windows.Forms.ToolStripButton();
            this.ts_pckg_start_selected = new System.Windows.Forms.ToolStripButton();
            this.ts_pckg_stop_selected = new System.Windows.Forms.ToolStripButton();
            this.lb_disconnected = new System.Windows.Forms.Label();
            this.panel_right = new System.Windows.Forms.Panel();
            this.panel_save_btn = new System.Windows.Forms.Panel();
            this.bt_save_config = new System.Windows.Forms.Button();
            this.gb_settings = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.pg_settings = new System.Windows.Forms.PropertyGrid();
            this.gb_actions = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.flp_actions = new System.Windows.Forms.FlowLayoutPanel();
            this.bt_open_runtimelog = new System.Windows.Forms.Button();
            this.bt_remove_bootapp = new System.Windows.Forms.Button();
            this.bt_open_wbm = new System.Windows.Forms.Button();
            this.miniToolStrip = new System.Windows.Forms.ToolStrip();
            this.ep_save_config = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.split_container)).BeginInit();
            this.split_container.Panel1.SuspendLayout();
            this.split_container.Panel2.SuspendLayout();
            this.split_container.SuspendLayout();
            this.panel_left.SuspendLayout();
            this.panel_vplc.SuspendLayout();
            this.gb_vplc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_vplc)).BeginInit();
            this.ts_vplc.SuspendLayout();
            this.panel_services.SuspendLayout();
            this.gb_services.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_packages)).BeginInit();
            this.ts_services.SuspendLayout();
            this.panel_right.SuspendLayout();
            this.panel_save_btn.SuspendLayout();
            this.gb_settings.SuspendLayout();
            this.gb_actions.SuspendLayout();
            this.flp_actions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ep_save_config)).BeginInit();
            this.SuspendLayout();
            // 
            // tableColumnHeader2
            // 
            this.tableColumnHeader2.Editor = null;
            this.tableColumnHeader2.Renderer = null;
            this.tableColumnHeader2.Sorter = null;
            this.tableColumnHeader2.Text = "Status";
            this.tableColumnHeader2.Value = null;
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
            // split_container
            // 
            resources.ApplyResources(this.split_container, "split_container");
            this.split_container.Name = "split_container";
            // 
            // split_container.Panel1
            // 
            this.split_container.Panel1.Controls.Add(this.panel_left);
            // 
            // split_container.Panel2
            // 
            this.split_container.Panel2.Controls.Add(this.panel_right);
            this.split_container.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // panel_left
            // 
            resources.ApplyResources(this.panel_left, "panel_left");
            this.panel_left.Controls.Add(this.panel_vplc);
            this.panel_left.Controls.Add(this.panel_services);
            this.panel_left.Controls.Add(this.lb_disconnected);
            this.panel_left.Name = "panel_left";
            // 
            // panel_vplc
            // 
            resources.ApplyResources(this.panel_vplc, "panel_vplc");
            this.panel_vplc.Controls.Add(this.gb_vplc);
            this.panel_vplc.Name = "panel_vplc";
            // 
            // gb_vplc
            // 
            this.gb_vplc.BackColor = System.Drawing.Color.Transparent;
            this.gb_vplc.Collapsible = true;
            this.gb_vplc.Controls.Add(this.dgv_vplc);
            this.gb_vplc.Controls.Add(this.ts_vplc);
            this.gb_vplc.ExpandedHeight = 274;
            resources.ApplyResources(this.gb_vplc, "gb_vplc");
            this.gb_vplc.HeaderTooltip = null;
            this.gb_vplc.Name = "gb_vplc";
            // 
            // dgv_vplc
            // 
            this.dgv_vplc.AllowUserToAddRows = false;
            this.dgv_vplc.AllowUserToDeleteRows = false;
            this.dgv_vplc.AllowUserToResizeRows = false;
            this.dgv_vplc.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_vplc.BackgroundColor = System.Drawing.Color.White;
            this.dgv_vplc.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_vplc.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.vplc_col_instance,
            this.vplc_col_state,
            this.vplc_col_product,
            this.vplc_col_dependencies});
            resources.ApplyResources(this.dgv_vplc, "dgv_vplc");
            this.dgv_vplc.MultiSelect = false;
            this.dgv_vplc.Name = "dgv_vplc";
            this.dgv_vplc.ReadOnly = true;
            this.dgv_vplc.RowHeadersVisible = false;
            this.dgv_vplc.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_vplc.ShowEditingIcon = false;
            this.dgv_vplc.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_vplc_CellClick);
            // 
            // vplc_col_instance
            // 
            this.vplc_col_instance.FillWeight = 45.71429F;
            resources.ApplyResources(this.vplc_col_instance, "vplc_col_instance");
            this.vplc_col_instance.Name = "vplc_col_instance";
            this.vplc_col_instance.ReadOnly = true;
            // 
            // vplc_col_state
            // 
            this.vplc_col_state.FillWeight = 154.2857F;
            resources.ApplyResources(this.vplc_col_state, "vplc_col_state");
            this.vplc_col_state.Name = "vplc_col_state";
            this.vplc_col_state.ReadOnly = true;
            // 
            // vplc_col_product
            // 
            resources.ApplyResources(this.vplc_col_product, "vplc_col_product");
            this.vplc_col_product.Name = "vplc_col_product";
            this.vplc_col_product.ReadOnly = true;
            // 
            // vplc_col_dependencies
            // 
            resources.ApplyResources(this.vplc_col_dependencies, "vplc_col_dependencies");
            this.vplc_col_dependencies.Name = "vplc_col_dependencies";
            this.vplc_col_dependencies.ReadOnly = true;
            // 
            // ts_vplc
            // 
            this.ts_vplc.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_refresh_vplc,
            this.bt_add,
            this.ts_dropdown_delete_vplc,
            this.ts_start_all_vplc,
            this.ts_stop_all_vplc,
            this.ts_vplc_start_selected,
            this.ts_vplc_stop_selected,
            this.ts_vplc_duplicate,
            this.ts_vplc_export,
            this.ts_vplc_import});
            resources.ApplyResources(this.ts_vplc, "ts_vplc");
            this.ts_vplc.Name = "ts_vplc";
            // 
            // bt_refresh_vplc
            // 
            this.bt_refresh_vplc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bt_refresh_vplc.Image = Resources.RefreshSmall;
            resources.ApplyResources(this.bt_refresh_vplc, "bt_refresh_vplc");
            this.bt_refresh_vplc.Name = "bt_refresh_vplc";
            this.bt_refresh_vplc.Click += new System.EventHandler(this.bt_refresh_vplc_Click);
            // 
            // bt_add
            // 
            this.bt_add.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bt_add.Image = Resources.IconSecurityAdd;
            resources.ApplyResources(this.bt_add, "bt_add");
            this.bt_add.Name = "bt_add";
            this.bt_add.Click += new System.EventHandler(this.bt_add_Click);
            // 
            // ts_dropdown_delete_vplc
            // 
            this.ts_dropdown_delete_vplc.AutoToolTip = false;
            this.ts_dropdown_delete_vplc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ts_dropdown_delete_vplc.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_delete,
            this.bt_deleteallinstances,
            this.bt_purge});
            this.ts_dropdown_delete_vplc.Image = Resources.IconGenericDelete;
            resources.ApplyResources(this.ts_dropdown_delete_vplc, "ts_dropdown_delete_vplc");
            this.ts_dropdown_delete_vplc.Name = "ts_dropdown_delete_vplc";
            // 
            // bt_delete
            // 
            this.bt_delete.Image = Resources.IconGenericDelete;
            this.bt_delete.Name = "bt_delete";
            resources.ApplyResources(this.bt_delete, "bt_delete");
            this.bt_delete.Click += new System.EventHandler(this.bt_delete_Click);
            // 
            // bt_deleteallinstances
            // 
            this.bt_deleteallinstances.Image = Resources.IconGenericDelete;
            this.bt_deleteallinstances.Name = "bt_deleteallinstances";
            resources.ApplyResources(this.bt_deleteallinstances, "bt_deleteallinstances");
            this.bt_deleteallinstances.Click += new System.EventHandler(this.bt_deleteallinstances_Click);
            // 
            // bt_purge
            // 
            this.bt_purge.Image = Resources.IconSecurityDelete;
            this.bt_purge.Name = "bt_purge";
            resources.ApplyResources(this.bt_purge, "bt_purge");
            this.bt_purge.Click += new System.EventHandler(this.bt_purge_Click);
            // 
            // ts_start_all_vplc
            // 
            this.ts_start_all_vplc.Image = Resources.Start;
            resources.ApplyResources(this.ts_start_all_vplc, "ts_start_all_vplc");
            this.ts_start_all_vplc.Name = "ts_start_all_vplc";
            this.ts_start_all_vplc.Click += new System.EventHandler(this.bt_start_all_vplc_Click);
            // 
            // ts_stop_all_vplc
            // 
            this.ts_stop_all_vplc.Image = Resources.Stop;
            resources.ApplyResources(this.ts_stop_all_vplc, "ts_stop_all_vplc");
            this.ts_stop_all_vplc.Name = "ts_stop_all_vplc";
            this.ts_stop_all_vplc.Click += new System.EventHandler(this.bt_stop_all_vplc_Click);
            // 
            // ts_vplc_start_selected
            // 
            resources.ApplyResources(this.ts_vplc_start_selected, "ts_vplc_start_selected");
            this.ts_vplc_start_selected.Image = Resources.Start;
            this.ts_vplc_start_selected.Name = "ts_vplc_start_selected";
            this.ts_vplc_start_selected.Click += new System.EventHandler(this.ts_vplc_start_selected_Click);
            // 
            // ts_vplc_stop_selected
            // 
            resources.ApplyResources(this.ts_vplc_stop_selected, "ts_vplc_stop_selected");
            this.ts_vplc_stop_selected.Image = Resources.Stop;
            this.ts_vplc_stop_selected.Name = "ts_vplc_stop_selected";
            this.ts_vplc_stop_selected.Click += new System.EventHandler(this.ts_vplc_stop_selected_Click);
            // 
            // ts_vplc_duplicate
            // 
            this.ts_vplc_duplicate.AutoToolTip = false;
            this.ts_vplc_duplicate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.ts_vplc_duplicate, "ts_vplc_duplicate");
            this.ts_vplc_duplicate.Name = "ts_vplc_duplicate";
            this.ts_vplc_duplicate.Click += new System.EventHandler(this.bt_duplicate_Click);
            // 
            // ts_vplc_export
            // 
            this.ts_vplc_export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.ts_vplc_export, "ts_vplc_export");
            this.ts_vplc_export.Name = "ts_vplc_export";
            this.ts_vplc_export.Click += new System.EventHandler(this.bt_export_Click);
            // 
            // ts_vplc_import
            // 
            this.ts_vplc_import.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.ts_vplc_import, "ts_vplc_import");
            this.ts_vplc_import.Name = "ts_vplc_import";
            this.ts_vplc_import.Click += new System.EventHandler(this.bt_import_Click);
            // 
            // panel_services
            // 
            resources.ApplyResources(this.panel_services, "panel_services");
            this.panel_services.Controls.Add(this.gb_services);
            this.panel_services.Name = "panel_services";
            // 
            // gb_services
            // 
            resources.ApplyResources(this.gb_services, "gb_services");
            this.gb_services.BackColor = System.Drawing.Color.Transparent;
            this.gb_services.Collapsible = true;
            this.gb_services.Controls.Add(this.dgv_packages);
            this.gb_services.Controls.Add(this.ts_services);
            this.gb_services.ExpandedHeight = 273;
            this.gb_services.HeaderTooltip = null;
            this.gb_services.Name = "gb_services";
            // 
            // dgv_packages
            // 
            this.dgv_packages.AllowUserToAddRows = false;
            this.dgv_packages.AllowUserToDeleteRows = false;
            this.dgv_packages.AllowUserToResizeRows = false;
            this.dgv_packages.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_packages.BackgroundColor = System.Drawing.Color.White;
            this.dgv_packages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_packages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pckg_col_product,
            this.pckg_col_state});
            resources.ApplyResources(this.dgv_packages, "dgv_packages");
            this.dgv_packages.MultiSelect = false;
            this.dgv_packages.Name = "dgv_packages";
            this.dgv_packages.ReadOnly = true;
            this.dgv_packages.RowHeadersVisible = false;
            this.dgv_packages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_packages.ShowEditingIcon = false;
            this.dgv_packages.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_packages_CellClick);
            // 
            // pckg_col_product
            // 
            this.pckg_col_product.FillWeight = 45.71429F;
            resources.ApplyResources(this.pckg_col_product, "pckg_col_product");
            this.pckg_col_product.Name = "pckg_col_product";
            this.pckg_col_product.ReadOnly = true;
            // 
            // pckg_col_state
            // 
            this.pckg_col_state.FillWeight = 154.2857F;
            resources.ApplyResources(this.pckg_col_state, "pckg_col_state");
            this.pckg_col_state.Name = "pckg_col_state";
            this.pckg_col_state.ReadOnly = true;
            // 
            // ts_services
            // 
            this.ts_services.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ts_refresh_services,
            this.ts_start_all_package,
            this.ts_stop_all_package,
            this.ts_pckg_start_selected,
            this.ts_pckg_stop_selected});
            resources.ApplyResources(this.ts_services, "ts_services");
            this.ts_services.Name = "ts_services";
            // 
            // ts_refresh_services
            // 
            this.ts_refresh_services.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ts_refresh_services.Image = Resources.RefreshSmall;
            resources.ApplyResources(this.ts_refresh_services, "ts_refresh_services");
            this.ts_refresh_services.Name = "ts_refresh_services";
            this.ts_refresh_services.Click += new System.EventHandler(this.bt_refresh_Click);
            // 
            // ts_start_all_package
            // 
            this.ts_start_all_package.Image = Resources.Start;
            resources.ApplyResources(this.ts_start_all_package, "ts_start_all_package");
            this.ts_start_all_package.Name = "ts_start_all_package";
            this.ts_start_all_package.Click += new System.EventHandler(this.ts_start_all_Click);
            // 
            // ts_stop_all_package
            // 
            this.ts_stop_all_package.Image = Resources.Stop;
            resources.ApplyResources(this.ts_stop_all_package, "ts_stop_all_package");
            this.ts_stop_all_package.Name = "ts_stop_all_package";
            this.ts_stop_all_package.Click += new System.EventHandler(this.ts_stop_all_Click);
            // 
            // ts_pckg_start_selected
            // 
            resources.ApplyResources(this.ts_pckg_start_selected, "ts_pckg_start_selected");
            this.ts_pckg_start_selected.Image = Resources.Start;
            this.ts_pckg_start_selected.Name = "ts_pckg_start_selected";
            this.ts_pckg_start_selected.Click += new System.EventHandler(this.ts_pckg_start_selected_Click);
            // 
            // ts_pckg_stop_selected
            // 
            resources.ApplyResources(this.ts_pckg_stop_selected, "ts_pckg_stop_selected");
            this.ts_pckg_stop_selected.Image = Resources.Stop;
            this.ts_pckg_stop_selected.Name = "ts_pckg_stop_selected";
            this.ts_pckg_stop_selected.Click += new System.EventHandler(this.ts_pckg_stop_selected_Click);
            // 
            // lb_disconnected
            // 
            resources.ApplyResources(this.lb_disconnected, "lb_disconnected");
            this.lb_disconnected.Name = "lb_disconnected";
            // 
            // panel_right
            // 
            resources.ApplyResources(this.panel_right, "panel_right");
            this.panel_right.Controls.Add(this.panel_save_btn);
            this.panel_right.Controls.Add(this.gb_settings);
            this.panel_right.Controls.Add(this.gb_actions);
            this.panel_right.Name = "panel_right";
            // 
            // panel_save_btn
            // 
            resources.ApplyResources(this.panel_save_btn, "panel_save_btn");
            this.panel_save_btn.Controls.Add(this.bt_save_config);
            this.panel_save_btn.Name = "panel_save_btn";
            // 
            // bt_save_config
            // 
            resources.ApplyResources(this.bt_save_config, "bt_save_config");
            this.bt_save_config.Name = "bt_save_config";
            this.bt_save_config.UseVisualStyleBackColor = true;
            this.bt_save_config.Click += new System.EventHandler(this.bt_save_config_Click);
            // 
            // gb_settings
            // 
            this.gb_settings.BackColor = System.Drawing.Color.Transparent;
            this.gb_settings.Controls.Add(this.pg_settings);
            resources.ApplyResources(this.gb_settings, "gb_settings");
            this.gb_settings.ExpandedHeight = 469;
            this.gb_settings.HeaderTooltip = null;
            this.gb_settings.Name = "gb_settings";
            // 
            // pg_settings
            // 
            resources.ApplyResources(this.pg_settings, "pg_settings");
            this.pg_settings.Name = "pg_settings";
            // 
            // gb_actions
            // 
            this.gb_actions.BackColor = System.Drawing.Color.Transparent;
            this.gb_actions.Collapsible = true;
            this.gb_actions.Controls.Add(this.flp_actions);
            resources.ApplyResources(this.gb_actions, "gb_actions");
            this.gb_actions.ExpandedHeight = 47;
            this.gb_actions.HeaderTooltip = null;
            this.gb_actions.Name = "gb_actions";
            // 
            // flp_actions
            // 
            this.flp_actions.Controls.Add(this.bt_open_runtimelog);
            this.flp_actions.Controls.Add(this.bt_remove_bootapp);
            this.flp_actions.Controls.Add(this.bt_open_wbm);
            resources.ApplyResources(this.flp_actions, "flp_actions");
            this.flp_actions.Name = "flp_actions";
            // 
            // bt_open_runtimelog
            // 
            resources.ApplyResources(this.bt_open_runtimelog, "bt_open_runtimelog");
            this.bt_open_runtimelog.Name = "bt_open_runtimelog";
            this.bt_open_runtimelog.UseVisualStyleBackColor = true;
            this.bt_open_runtimelog.Click += new System.EventHandler(this.bt_open_runtimelog_Click);
            // 
            // bt_remove_bootapp
            // 
            resources.ApplyResources(this.bt_remove_bootapp, "bt_remove_bootapp");
            this.bt_remove_bootapp.Name = "bt_remove_bootapp";
            this.bt_remove_bootapp.UseVisualStyleBackColor = true;
            // 
            // bt_open_wbm
            // 
            resources.ApplyResources(this.bt_open_wbm, "bt_open_wbm");
            this.bt_open_wbm.Name = "bt_open_wbm";
            this.bt_open_wbm.UseVisualStyleBackColor = true;
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.AccessibleRole = System.Windows.Forms.AccessibleRole.ButtonDropDown;
            this.miniToolStrip.CanOverflow = false;
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
            this.miniToolStrip.Name = "miniToolStrip";
            // 
            // ep_save_config
            // 
            this.ep_save_config.ContainerControl = this;
            // 
            // MainEditorTab_Operation
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.split_container);
            this.Name = "MainEditorTab_Operation";
            this.Load += new System.EventHandler(this.MainEditorTab_Operation_Load);
            this.split_container.Panel1.ResumeLayout(false);
            this.split_container.Panel2.ResumeLayout(false);
            this.split_container.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.split_container)).EndInit();
            this.split_container.ResumeLayout(false);
            this.panel_left.ResumeLayout(false);
            this.panel_left.PerformLayout();
            this.panel_vplc.ResumeLayout(false);
            this.gb_vplc.ResumeLayout(false);
            this.gb_vplc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_vplc)).EndInit();
            this.ts_vplc.ResumeLayout(false);
            this.ts_vplc.PerformLayout();
            this.panel_services.ResumeLayout(false);
            this.gb_services.ResumeLayout(false);
            this.gb_services.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_packages)).EndInit();
            this.ts_services.ResumeLayout(false);
            this.ts_services.PerformLayout();
            this.panel_right.ResumeLayout(false);
            this.panel_right.PerformLayout();
            this.panel_save_btn.ResumeLayout(false);
            this.gb_settings.ResumeLayout(false);
            this.gb_actions.ResumeLayout(false);
            this.flp_actions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ep_save_config)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader2;
        private PELTELOR.ElreVia.Controls.Controls.TableColumnHeader tableColumnHeader1;
        private System.Windows.Forms.SplitContainer split_container;
        private System.Windows.Forms.ToolStrip miniToolStrip;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_settings;
        private System.Windows.Forms.PropertyGrid pg_settings;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_services;
        private System.Windows.Forms.DataGridView dgv_packages;
        private System.Windows.Forms.ToolStrip ts_services;
        private System.Windows.Forms.ToolStripButton ts_refresh_services;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_vplc;
        private System.Windows.Forms.DataGridView dgv_vplc;
        private System.Windows.Forms.ToolStrip ts_vplc;
        private System.Windows.Forms.ToolStripButton bt_refresh_vplc;
        private System.Windows.Forms.ToolStripButton bt_add;
        private System.Windows.Forms.ToolStripDropDownButton ts_dropdown_delete_vplc;
        private System.Windows.Forms.ToolStripMenuItem bt_delete;
        private System.Windows.Forms.ToolStripMenuItem bt_deleteallinstances;
        private System.Windows.Forms.ToolStripMenuItem bt_purge;
        private System.Windows.Forms.ToolStripButton ts_start_all_vplc;
        private System.Windows.Forms.ToolStripButton ts_stop_all_vplc;
        private System.Windows.Forms.ToolStripButton ts_start_all_package;
        private System.Windows.Forms.ToolStripButton ts_stop_all_package;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_actions;
        private System.Windows.Forms.Button bt_save_config;
        private System.Windows.Forms.Button bt_remove_bootapp;
        private System.Windows.Forms.Button bt_open_wbm;
        private System.Windows.Forms.FlowLayoutPanel flp_actions;
        private System.Windows.Forms.ToolStripButton ts_vplc_duplicate;
        private System.Windows.Forms.ToolStripButton ts_vplc_export;
        private System.Windows.Forms.ToolStripButton ts_vplc_import;
        private System.Windows.Forms.Button bt_open_runtimelog;
        private System.Windows.Forms.ErrorProvider ep_save_config;
        private System.Windows.Forms.DataGridViewTextBoxColumn pckg_col_product;
        private System.Windows.Forms.DataGridViewTextBoxColumn pckg_col_state;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_instance;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_state;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_product;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_dependencies;
        private System.Windows.Forms.ToolStripButton ts_pckg_start_selected;
        private System.Windows.Forms.ToolStripButton ts_pckg_stop_selected;
        private System.Windows.Forms.ToolStripButton ts_vplc_start_selected;
        private System.Windows.Forms.ToolStripButton ts_vplc_stop_selected;
        private System.Windows.Forms.Label lb_disconnected;
        private System.Windows.Forms.Panel panel_left;
        private System.Windows.Forms.Panel panel_right;
        private System.Windows.Forms.Panel panel_vplc;
        private System.Windows.Forms.Panel panel_services;
        private System.Windows.Forms.Panel panel_save_btn;
    }
}
