namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    partial class ScanDialog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip tt_filter;
        private System.Windows.Forms.Timer tmr_apply;
        private System.Windows.Forms.Button bt_OK;
        private System.Windows.Forms.Button btn_Rescan;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView lv_ScanEntries;
        private System.Windows.Forms.Button bt_Cancel;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lb_filter;
        private System.Windows.Forms.TextBox txt_filter;
        private System.Windows.Forms.Label lbl_resultCount;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanDialog));
            this.tt_filter = new System.Windows.Forms.ToolTip(this.components);
            this.tmr_apply = new System.Windows.Forms.Timer(this.components);
            this.bt_OK = new System.Windows.Forms.Button();
            this.btn_Rescan = new System.Windows.Forms.Button();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.lv_ScanEntries = new System.Windows.Forms.ListView();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbl_resultCount = new System.Windows.Forms.Label();
            this.lb_filter = new System.Windows.Forms.Label();
            this.txt_filter = new System.Windows.Forms.TextBox();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tt_filter
            // 
            this.tt_filter.AutoPopDelay = 10000;
            this.tt_filter.InitialDelay = 500;
            this.tt_filter.ReshowDelay = 100;
            // 
            // tmr_apply
            // 
            this.tmr_apply.Interval = 500;
            this.tmr_apply.Tick += new System.EventHandler(this.tmr_update_Tick);
            // 
            // bt_OK
            // 
            resources.ApplyResources(this.bt_OK, "bt_OK");
            this.bt_OK.Name = "bt_OK";
            this.bt_OK.UseVisualStyleBackColor = true;
            this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
            // 
            // btn_Rescan
            // 
            resources.ApplyResources(this.btn_Rescan, "btn_Rescan");
            this.btn_Rescan.Name = "btn_Rescan";
            this.btn_Rescan.UseVisualStyleBackColor = true;
            this.btn_Rescan.Click += new System.EventHandler(this.btn_Rescan_Click);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // lv_ScanEntries
            // 
            resources.ApplyResources(this.lv_ScanEntries, "lv_ScanEntries");
            this.lv_ScanEntries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lv_ScanEntries.HideSelection = false;
            this.lv_ScanEntries.MultiSelect = false;
            this.lv_ScanEntries.Name = "lv_ScanEntries";
            this.lv_ScanEntries.ShowGroups = false;
            this.lv_ScanEntries.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lv_ScanEntries.UseCompatibleStateImageBehavior = false;
            this.lv_ScanEntries.View = System.Windows.Forms.View.Details;
            this.lv_ScanEntries.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_ScanEntries_ColumnClick);
            this.lv_ScanEntries.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_ScanEntries_MouseDoubleClick);
            // 
            // bt_Cancel
            // 
            resources.ApplyResources(this.bt_Cancel, "bt_Cancel");
            this.bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lbl_resultCount);
            this.panel2.Controls.Add(this.lb_filter);
            this.panel2.Controls.Add(this.txt_filter);
            this.panel2.Controls.Add(this.bt_OK);
            this.panel2.Controls.Add(this.btn_Rescan);
            this.panel2.Controls.Add(this.bt_Cancel);
            this.panel2.Controls.Add(this.lv_ScanEntries);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lbl_resultCount
            // 
            this.lbl_resultCount.AutoEllipsis = true;
            resources.ApplyResources(this.lbl_resultCount, "lbl_resultCount");
            this.lbl_resultCount.Name = "lbl_resultCount";
            // 
            // lb_filter
            // 
            resources.ApplyResources(this.lb_filter, "lb_filter");
            this.lb_filter.Name = "lb_filter";
            // 
            // txt_filter
            // 
            resources.ApplyResources(this.txt_filter, "txt_filter");
            this.txt_filter.ForeColor = System.Drawing.SystemColors.GrayText;
            this.txt_filter.Name = "txt_filter";
            this.txt_filter.TextChanged += new System.EventHandler(this.txt_filter_TextChanged);
            this.txt_filter.Enter += new System.EventHandler(this.txt_filter_Enter);
            this.txt_filter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_filter_KeyPress);
            this.txt_filter.Leave += new System.EventHandler(this.txt_filter_Leave);
            // 
            // ScanDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Name = "ScanDialog";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScanDialog_FormClosing);
            this.Shown += new System.EventHandler(this.ScanDialog_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ScanDialog_KeyPress);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
