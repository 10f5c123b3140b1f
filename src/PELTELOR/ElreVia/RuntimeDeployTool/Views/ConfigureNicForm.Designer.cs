namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    partial class ConfigureNicForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureNicForm));
            this.bt_ok = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.lb_elements = new System.Windows.Forms.ListBox();
            this.lb_list = new System.Windows.Forms.Label();
            this.tb_adapter = new System.Windows.Forms.TextBox();
            this.tb_ip = new System.Windows.Forms.TextBox();
            this.tb_mask = new System.Windows.Forms.TextBox();
            this.lb_adapter = new System.Windows.Forms.Label();
            this.lb_IP = new System.Windows.Forms.Label();
            this.lb_mask = new System.Windows.Forms.Label();
            this.ep_nic = new System.Windows.Forms.ErrorProvider(this.components);
            this.cb_active = new System.Windows.Forms.CheckBox();
            this.example_mask = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ep_nic)).BeginInit();
            this.SuspendLayout();
            // 
            // bt_ok
            // 
            resources.ApplyResources(this.bt_ok, "bt_ok");
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // bt_cancel
            // 
            resources.ApplyResources(this.bt_cancel, "bt_cancel");
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.UseVisualStyleBackColor = true;
            // 
            // lb_elements
            // 
            this.lb_elements.FormattingEnabled = true;
            resources.ApplyResources(this.lb_elements, "lb_elements");
            this.lb_elements.Name = "lb_elements";
            this.lb_elements.SelectedIndexChanged += new System.EventHandler(this.lb_elements_SelectedIndexChanged);
            // 
            // lb_list
            // 
            resources.ApplyResources(this.lb_list, "lb_list");
            this.lb_list.Name = "lb_list";
            // 
            // tb_adapter
            // 
            resources.ApplyResources(this.tb_adapter, "tb_adapter");
            this.tb_adapter.Name = "tb_adapter";
            this.tb_adapter.ReadOnly = true;
            // 
            // tb_ip
            // 
            resources.ApplyResources(this.tb_ip, "tb_ip");
            this.tb_ip.Name = "tb_ip";
            this.tb_ip.TextChanged += new System.EventHandler(this.tb_ip_TextChanged);
            // 
            // tb_mask
            // 
            resources.ApplyResources(this.tb_mask, "tb_mask");
            this.tb_mask.Name = "tb_mask";
            this.tb_mask.TextChanged += new System.EventHandler(this.tb_mask_TextChanged);
            // 
            // lb_adapter
            // 
            resources.ApplyResources(this.lb_adapter, "lb_adapter");
            this.lb_adapter.Name = "lb_adapter";
            // 
            // lb_IP
            // 
            resources.ApplyResources(this.lb_IP, "lb_IP");
            this.lb_IP.Name = "lb_IP";
            // 
            // lb_mask
            // 
            resources.ApplyResources(this.lb_mask, "lb_mask");
            this.lb_mask.Name = "lb_mask";
            // 
            // ep_nic
            // 
            this.ep_nic.ContainerControl = this;
            // 
            // cb_active
            // 
            resources.ApplyResources(this.cb_active, "cb_active");
            this.cb_active.Name = "cb_active";
            this.cb_active.UseVisualStyleBackColor = true;
            this.cb_active.CheckedChanged += new System.EventHandler(this.cb_active_CheckedChanged);
            // 
            // example_mask
            // 
            resources.ApplyResources(this.example_mask, "example_mask");
            this.example_mask.ForeColor = System.Drawing.SystemColors.GrayText;
            this.example_mask.Name = "example_mask";
            // 
            // ConfigureNicForm
            // 
            this.AcceptButton = this.bt_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_cancel;
            this.Controls.Add(this.example_mask);
            this.Controls.Add(this.cb_active);
            this.Controls.Add(this.lb_mask);
            this.Controls.Add(this.lb_IP);
            this.Controls.Add(this.lb_adapter);
            this.Controls.Add(this.tb_mask);
            this.Controls.Add(this.tb_ip);
            this.Controls.Add(this.tb_adapter);
            this.Controls.Add(this.lb_list);
            this.Controls.Add(this.lb_elements);
            this.Controls.Add(this.bt_cancel);
            this.Controls.Add(this.bt_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureNicForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.ep_nic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Button bt_cancel;
        private System.Windows.Forms.ListBox lb_elements;
        private System.Windows.Forms.Label lb_list;
        private System.Windows.Forms.TextBox tb_adapter;
        private System.Windows.Forms.TextBox tb_ip;
        private System.Windows.Forms.TextBox tb_mask;
        private System.Windows.Forms.Label lb_adapter;
        private System.Windows.Forms.Label lb_IP;
        private System.Windows.Forms.Label lb_mask;
        private System.Windows.Forms.ErrorProvider ep_nic;
        private System.Windows.Forms.CheckBox cb_active;
        private System.Windows.Forms.Label example_mask;
    }
}
