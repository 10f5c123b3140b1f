namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class GetLogsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLogsForm));
            this.bt_close = new System.Windows.Forms.Button();
            this.tb_log = new System.Windows.Forms.RichTextBox();
            this.bt_refresh = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bt_close
            // 
            resources.ApplyResources(this.bt_close, "bt_close");
            this.bt_close.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt_close.Name = "bt_close";
            this.bt_close.UseVisualStyleBackColor = true;
            this.bt_close.Click += new System.EventHandler(this.bt_Close_Click);
            // 
            // tb_log
            // 
            resources.ApplyResources(this.tb_log, "tb_log");
            this.tb_log.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tb_log.Name = "tb_log";
            this.tb_log.ReadOnly = true;
            // 
            // bt_refresh
            // 
            resources.ApplyResources(this.bt_refresh, "bt_refresh");
            this.bt_refresh.Name = "bt_refresh";
            this.bt_refresh.UseVisualStyleBackColor = true;
            this.bt_refresh.Click += new System.EventHandler(this.bt_refresh_Click);
            // 
            // GetLogsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bt_refresh);
            this.Controls.Add(this.tb_log);
            this.Controls.Add(this.bt_close);
            this.Name = "GetLogsForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button bt_close;
        private System.Windows.Forms.RichTextBox tb_log;
        private System.Windows.Forms.Button bt_refresh;
    }
}
