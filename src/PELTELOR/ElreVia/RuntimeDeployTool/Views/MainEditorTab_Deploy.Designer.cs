namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class MainEditorTab_Deploy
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditorTab_Deploy));
            this.ep_version = new System.Windows.Forms.ErrorProvider(this.components);
            this.miniToolStrip = new System.Windows.Forms.ToolStrip();
            this.wrapper_panel = new System.Windows.Forms.Panel();
            this.panel_images = new System.Windows.Forms.Panel();
            this.gb_installed_images = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dgv_installed_images = new System.Windows.Forms.DataGridView();
            this.vplc_col_product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_imageversion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_architecture = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vplc_col_usedby = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ts_images = new System.Windows.Forms.ToolStrip();
            this.bt_refresh_images = new System.Windows.Forms.ToolStripButton();
            this.bt_remove_dropdown = new System.Windows.Forms.ToolStripDropDownButton();
            this.bt_delete_selected_image = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_delete_all_images = new System.Windows.Forms.ToolStripMenuItem();
            this.panel_packages = new System.Windows.Forms.Panel();
            this.gb_installed_packages = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.dgv_installed_packages = new System.Windows.Forms.DataGridView();
            this.pckg_col_product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pckg_col_version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ts_installed_packages = new System.Windows.Forms.ToolStrip();
            this.bt_refresh_packages = new System.Windows.Forms.ToolStripButton();
            this.bt_remove_package = new System.Windows.Forms.ToolStripButton();
            this.panel_install = new System.Windows.Forms.Panel();
            this.gb_install_and_deploy = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.btn_install = new System.Windows.Forms.Button();
            this.cb_versions = new System.Windows.Forms.ComboBox();
            this.label_version = new System.Windows.Forms.Label();
            this.label_product = new System.Windows.Forms.Label();
            this.cb_products = new System.Windows.Forms.ComboBox();
            this.lb_disconnected = new System.Windows.Forms.Label();
            this.ep_install = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ep_version)).BeginInit();
            this.wrapper_panel.SuspendLayout();
            this.panel_images.SuspendLayout();
            this.gb_installed_images.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_installed_images)).BeginInit();
            this.ts_images.SuspendLayout();
            this.panel_packages.SuspendLayout();
            this.gb_installed_packages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_installed_packages)).BeginInit();
            this.ts_installed_packages.SuspendLayout();
            this.panel_install.SuspendLayout();
            this.gb_install_and_deploy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ep_install)).BeginInit();
            this.SuspendLayout();
            // 
            // ep_version
            // 
            this.ep_version.ContainerControl = this;
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.AccessibleRole = System.Windows.Forms.AccessibleRole.ButtonDropDown;
            this.miniToolStrip.CanOverflow = false;
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
            this.miniToolStrip.Name = "miniToolStrip";
            // 
            // wrapper_panel
            // 
            this.wrapper_panel.Controls.Add(this.panel_images);
            this.wrapper_panel.Controls.Add(this.panel_packages);
            this.wrapper_panel.Controls.Add(this.panel_install);
            this.wrapper_panel.Controls.Add(this.lb_disconnected);
            resources.ApplyResources(this.wrapper_panel, "wrapper_panel");
            this.wrapper_panel.Name = "wrapper_panel";
            // 
            // panel_images
            // 
            resources.ApplyResources(this.panel_images, "panel_images");
            this.panel_images.Controls.Add(this.gb_installed_images);
            this.panel_images.Name = "panel_images";
            // 
            // gb_installed_images
            // 
            this.gb_installed_images.BackColor = System.Drawing.Color.Transparent;
            this.gb_installed_images.Collapsible = true;
            this.gb_installed_images.Controls.Add(this.dgv_installed_images);
            this.gb_installed_images.Controls.Add(this.ts_images);
            this.gb_installed_images.ExpandedHeight = 193;
            resources.ApplyResources(this.gb_installed_images, "gb_installed_images");
            this.gb_installed_images.HeaderTooltip = null;
            this.gb_installed_images.Name = "gb_installed_images";
            // 
            // dgv_installed_images
            // 
            this.dgv_installed_images.AllowUserToAddRows = false;
            this.dgv_installed_images.AllowUserToDeleteRows = false;
            this.dgv_installed_images.AllowUserToResizeRows = false;
            this.dgv_installed_images.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_installed_images.BackgroundColor = System.Drawing.Color.White;
            this.dgv_installed_images.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_installed_images.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.vplc_col_product,
            this.vplc_col_imageversion,
            this.vplc_col_architecture,
            this.vplc_col_usedby});
            resources.ApplyResources(this.dgv_installed_images, "dgv_installed_images");
            this.dgv_installed_images.MultiSelect = false;
            this.dgv_installed_images.Name = "dgv_installed_images";
            this.dgv_installed_images.ReadOnly = true;
            this.dgv_installed_images.RowHeadersVisible = false;
            this.dgv_installed_images.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_installed_images.ShowEditingIcon = false;
            this.dgv_installed_images.SelectionChanged += new System.EventHandler(this.dgv_images_SelectionChanged);
            // 
            // vplc_col_product
            // 
            resources.ApplyResources(this.vplc_col_product, "vplc_col_product");
            this.vplc_col_product.Name = "vplc_col_product";
            this.vplc_col_product.ReadOnly = true;
            // 
            // vplc_col_imageversion
            // 
            resources.ApplyResources(this.vplc_col_imageversion, "vplc_col_imageversion");
            this.vplc_col_imageversion.Name = "vplc_col_imageversion";
            this.vplc_col_imageversion.ReadOnly = true;
            // 
            // vplc_col_architecture
            // 
            resources.ApplyResources(this.vplc_col_architecture, "vplc_col_architecture");
            this.vplc_col_architecture.Name = "vplc_col_architecture";
            this.vplc_col_architecture.ReadOnly = true;
            // 
            // vplc_col_usedby
            // 
            resources.ApplyResources(this.vplc_col_usedby, "vplc_col_usedby");
            this.vplc_col_usedby.Name = "vplc_col_usedby";
            this.vplc_col_usedby.ReadOnly = true;
            // 
            // ts_images
            // 
            this.ts_images.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_refresh_images,
            this.bt_remove_dropdown});
            resources.ApplyResources(this.ts_images, "ts_images");
            this.ts_images.Name = "ts_images";
            // 
            // bt_refresh_images
            // 
            this.bt_refresh_images.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bt_refresh_images, "bt_refresh_images");
            this.bt_refresh_images.Image = Resources.RefreshSmall;
            this.bt_refresh_images.Name = "bt_refresh_images";
            this.bt_refresh_images.Click += new System.EventHandler(this.bt_refresh_images_Click);
            // 
            // bt_remove_dropdown
            // 
            this.bt_remove_dropdown.AutoToolTip = false;
            this.bt_remove_dropdown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bt_remove_dropdown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_delete_selected_image,
            this.bt_delete_all_images});
            this.bt_remove_dropdown.Image = Resources.IconGenericDelete;
            resources.ApplyResources(this.bt_remove_dropdown, "bt_remove_dropdown");
            this.bt_remove_dropdown.Name = "bt_remove_dropdown";
            // 
            // bt_delete_selected_image
            // 
            resources.ApplyResources(this.bt_delete_selected_image, "bt_delete_selected_image");
            this.bt_delete_selected_image.Name = "bt_delete_selected_image";
            this.bt_delete_selected_image.Click += new System.EventHandler(this.bt_delete_selected_image_Click);
            // 
            // bt_delete_all_images
            // 
            this.bt_delete_all_images.Name = "bt_delete_all_images";
            resources.ApplyResources(this.bt_delete_all_images, "bt_delete_all_images");
            this.bt_delete_all_images.Click += new System.EventHandler(this.bt_delete_unused_images_Click);
            // 
            // panel_packages
            // 
            resources.ApplyResources(this.panel_packages, "panel_packages");
            this.panel_packages.Controls.Add(this.gb_installed_packages);
            this.panel_packages.Name = "panel_packages";
            // 
            // gb_installed_packages
            // 
            this.gb_installed_packages.BackColor = System.Drawing.Color.Transparent;
            this.gb_installed_packages.Collapsible = true;
            this.gb_installed_packages.Controls.Add(this.dgv_installed_packages);
            this.gb_installed_packages.Controls.Add(this.ts_installed_packages);
            this.gb_installed_packages.ExpandedHeight = 200;
            resources.ApplyResources(this.gb_installed_packages, "gb_installed_packages");
            this.gb_installed_packages.HeaderTooltip = null;
            this.gb_installed_packages.Name = "gb_installed_packages";
            // 
            // dgv_installed_packages
            // 
            this.dgv_installed_packages.AllowUserToAddRows = false;
            this.dgv_installed_packages.AllowUserToDeleteRows = false;
            this.dgv_installed_packages.AllowUserToResizeRows = false;
            this.dgv_installed_packages.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_installed_packages.BackgroundColor = System.Drawing.Color.White;
            this.dgv_installed_packages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_installed_packages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pckg_col_product,
            this.pckg_col_version});
            resources.ApplyResources(this.dgv_installed_packages, "dgv_installed_packages");
            this.dgv_installed_packages.MultiSelect = false;
            this.dgv_installed_packages.Name = "dgv_installed_packages";
            this.dgv_installed_packages.ReadOnly = true;
            this.dgv_installed_packages.RowHeadersVisible = false;
            this.dgv_installed_packages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_installed_packages.ShowEditingIcon = false;
            this.dgv_installed_packages.SelectionChanged += new System.EventHandler(this.dgv_products_SelectionChanged);
            // 
            // pckg_col_product
            // 
            this.pckg_col_product.FillWeight = 60F;
            resources.ApplyResources(this.pckg_col_product, "pckg_col_product");
            this.pckg_col_product.Name = "pckg_col_product";
            this.pckg_col_product.ReadOnly = true;
            // 
            // pckg_col_version
            // 
            this.pckg_col_version.FillWeight = 20F;
            resources.ApplyResources(this.pckg_col_version, "pckg_col_version");
            this.pckg_col_version.Name = "pckg_col_version";
            this.pckg_col_version.ReadOnly = true;
            // 
            // ts_installed_packages
            // 
            this.ts_installed_packages.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bt_refresh_packages,
            this.bt_remove_package});
            resources.ApplyResources(this.ts_installed_packages, "ts_installed_packages");
            this.ts_installed_packages.Name = "ts_installed_packages";
            // 
            // bt_refresh_packages
            // 
            this.bt_refresh_packages.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bt_refresh_packages, "bt_refresh_packages");
            this.bt_refresh_packages.Image = Resources.RefreshSmall;
            this.bt_refresh_packages.Name = "bt_refresh_packages";
            this.bt_refresh_packages.Click += new System.EventHandler(this.bt_refresh_Click_1);
            // 
            // bt_remove_package
            // 
            this.bt_remove_package.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bt_remove_package, "bt_remove_package");
            this.bt_remove_package.Image = Resources.IconGenericDelete;
            this.bt_remove_package.Name = "bt_remove_package";
            this.bt_remove_package.Click += new System.EventHandler(this.bt_delete_package);
            // 
            // panel_install
            // 
            resources.ApplyResources(this.panel_install, "panel_install");
            this.panel_install.Controls.Add(this.gb_install_and_deploy);
            this.panel_install.Name = "panel_install";
            // 
            // gb_install_and_deploy
            // 
            this.gb_install_and_deploy.BackColor = System.Drawing.Color.Transparent;
            this.gb_install_and_deploy.Controls.Add(this.btn_install);
            this.gb_install_and_deploy.Controls.Add(this.cb_versions);
            this.gb_install_and_deploy.Controls.Add(this.label_version);
            this.gb_install_and_deploy.Controls.Add(this.label_product);
            this.gb_install_and_deploy.Controls.Add(this.cb_products);
            this.gb_install_and_deploy.ExpandedHeight = 108;
            resources.ApplyResources(this.gb_install_and_deploy, "gb_install_and_deploy");
            this.gb_install_and_deploy.HeaderTooltip = null;
            this.gb_install_and_deploy.Name = "gb_install_and_deploy";
            // 
            // btn_install
            // 
            resources.ApplyResources(this.btn_install, "btn_install");
            this.btn_install.Name = "btn_install";
            this.btn_install.UseVisualStyleBackColor = true;
            this.btn_install.Click += new System.EventHandler(this.button_install_Click);
            // 
            // cb_versions
            // 
            this.cb_versions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_versions, "cb_versions");
            this.cb_versions.FormattingEnabled = true;
            this.cb_versions.Name = "cb_versions";
            this.cb_versions.SelectedIndexChanged += new System.EventHandler(this.cb_versions_SelectedIndexChanged);
            // 
            // label_version
            // 
            resources.ApplyResources(this.label_version, "label_version");
            this.label_version.Name = "label_version";
            // 
            // label_product
            // 
            resources.ApplyResources(this.label_product, "label_product");
            this.label_product.Name = "label_product";
            this.label_product.DoubleClick += new System.EventHandler(this.label_product_DoubleClick);
            // 
            // cb_products
            // 
            this.cb_products.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_products, "cb_products");
            this.cb_products.FormattingEnabled = true;
            this.cb_products.Name = "cb_products";
            this.cb_products.SelectedIndexChanged += new System.EventHandler(this.cb_products_SelectedIndexChanged);
            // 
            // lb_disconnected
            // 
            resources.ApplyResources(this.lb_disconnected, "lb_disconnected");
            this.lb_disconnected.Name = "lb_disconnected";
            // 
            // ep_install
            // 
            this.ep_install.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.ep_install.ContainerControl = this;
            // 
            // MainEditorTab_Deploy
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wrapper_panel);
            this.Name = "MainEditorTab_Deploy";
            this.Load += new System.EventHandler(this.MainEditorTab_Deploy_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ep_version)).EndInit();
            this.wrapper_panel.ResumeLayout(false);
            this.wrapper_panel.PerformLayout();
            this.panel_images.ResumeLayout(false);
            this.gb_installed_images.ResumeLayout(false);
            this.gb_installed_images.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_installed_images)).EndInit();
            this.ts_images.ResumeLayout(false);
            this.ts_images.PerformLayout();
            this.panel_packages.ResumeLayout(false);
            this.gb_installed_packages.ResumeLayout(false);
            this.gb_installed_packages.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_installed_packages)).EndInit();
            this.ts_installed_packages.ResumeLayout(false);
            this.ts_installed_packages.PerformLayout();
            this.panel_install.ResumeLayout(false);
            this.gb_install_and_deploy.ResumeLayout(false);
            this.gb_install_and_deploy.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ep_install)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ErrorProvider ep_version;
        private System.Windows.Forms.Panel wrapper_panel;
        private System.Windows.Forms.Panel panel_packages;
        private System.Windows.Forms.Label lb_disconnected;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_install_and_deploy;
        private System.Windows.Forms.Button btn_install;
        private System.Windows.Forms.ComboBox cb_versions;
        private System.Windows.Forms.Label label_version;
        private System.Windows.Forms.Label label_product;
        private System.Windows.Forms.ComboBox cb_products;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_installed_packages;
        private System.Windows.Forms.DataGridView dgv_installed_packages;
        private System.Windows.Forms.DataGridViewTextBoxColumn pckg_col_product;
        private System.Windows.Forms.DataGridViewTextBoxColumn pckg_col_version;
        private System.Windows.Forms.ToolStrip ts_installed_packages;
        private System.Windows.Forms.ToolStripButton bt_refresh_packages;
        private System.Windows.Forms.ToolStripButton bt_remove_package;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox gb_installed_images;
        private System.Windows.Forms.DataGridView dgv_installed_images;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_product;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_imageversion;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_architecture;
        private System.Windows.Forms.DataGridViewTextBoxColumn vplc_col_usedby;
        private System.Windows.Forms.ToolStrip ts_images;
        private System.Windows.Forms.ToolStripButton bt_refresh_images;
        private System.Windows.Forms.ToolStripDropDownButton bt_remove_dropdown;
        private System.Windows.Forms.ToolStripMenuItem bt_delete_selected_image;
        private System.Windows.Forms.ToolStripMenuItem bt_delete_all_images;
        private System.Windows.Forms.Panel panel_install;
        private System.Windows.Forms.ToolStrip miniToolStrip;
        private System.Windows.Forms.Panel panel_images;
        private System.Windows.Forms.ErrorProvider ep_install;
    }
}
