namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class AddNewInstanceForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddNewInstanceForm));
            this.label1 = new System.Windows.Forms.Label();
            this.tb_instancename = new System.Windows.Forms.TextBox();
            this.bt_ok = new System.Windows.Forms.Button();
            this.bt_abort = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.lb_filter = new System.Windows.Forms.Label();
            this.cb_filter = new System.Windows.Forms.ComboBox();
            this.dgv_images = new System.Windows.Forms.DataGridView();
            this.col_image_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Arch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lb_image = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_images)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tb_instancename
            // 
            resources.ApplyResources(this.tb_instancename, "tb_instancename");
            this.tb_instancename.Name = "tb_instancename";
            this.tb_instancename.TextChanged += new System.EventHandler(this.tb_instancename_TextChanged);
            // 
            // bt_ok
            // 
            resources.ApplyResources(this.bt_ok, "bt_ok");
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // bt_abort
            // 
            resources.ApplyResources(this.bt_abort, "bt_abort");
            this.bt_abort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_abort.Name = "bt_abort";
            this.bt_abort.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // lb_filter
            // 
            resources.ApplyResources(this.lb_filter, "lb_filter");
            this.lb_filter.Name = "lb_filter";
            // 
            // cb_filter
            // 
            this.cb_filter.FormattingEnabled = true;
            resources.ApplyResources(this.cb_filter, "cb_filter");
            this.cb_filter.Name = "cb_filter";
            this.cb_filter.SelectedValueChanged += new System.EventHandler(this.cb_filter_SelectedIndexChanged);
            // 
            // dgv_images
            // 
            this.dgv_images.AllowUserToAddRows = false;
            this.dgv_images.AllowUserToDeleteRows = false;
            this.dgv_images.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_images.BackgroundColor = System.Drawing.Color.White;
            this.dgv_images.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_images.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_image_name,
            this.col_version,
            this.Arch});
            resources.ApplyResources(this.dgv_images, "dgv_images");
            this.dgv_images.MultiSelect = false;
            this.dgv_images.Name = "dgv_images";
            this.dgv_images.ReadOnly = true;
            this.dgv_images.RowHeadersVisible = false;
            this.dgv_images.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_images.ShowEditingIcon = false;
            this.dgv_images.SelectionChanged += new System.EventHandler(this.dgv_images_SelectionChanged);
            // 
            // col_image_name
            // 
            resources.ApplyResources(this.col_image_name, "col_image_name");
            this.col_image_name.Name = "col_image_name";
            this.col_image_name.ReadOnly = true;
            // 
            // col_version
            // 
            resources.ApplyResources(this.col_version, "col_version");
            this.col_version.Name = "col_version";
            this.col_version.ReadOnly = true;
            // 
            // Arch
            // 
            resources.ApplyResources(this.Arch, "Arch");
            this.Arch.Name = "Arch";
            this.Arch.ReadOnly = true;
            // 
            // lb_image
            // 
            resources.ApplyResources(this.lb_image, "lb_image");
            this.lb_image.Name = "lb_image";
            // 
            // AddNewInstanceForm
            // 
            this.AcceptButton = this.bt_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_abort;
            this.Controls.Add(this.lb_image);
            this.Controls.Add(this.dgv_images);
            this.Controls.Add(this.cb_filter);
            this.Controls.Add(this.lb_filter);
            this.Controls.Add(this.bt_abort);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.tb_instancename);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddNewInstanceForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_images)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_instancename;
        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Button bt_abort;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.DataGridView dgv_images;
        private System.Windows.Forms.ComboBox cb_filter;
        private System.Windows.Forms.Label lb_filter;
        private System.Windows.Forms.Label lb_image;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_image_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_version;
        private System.Windows.Forms.DataGridViewTextBoxColumn Arch;
    }
}
