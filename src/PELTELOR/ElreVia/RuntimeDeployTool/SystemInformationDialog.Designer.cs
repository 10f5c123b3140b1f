namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    partial class SystemInformationDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInformationDialog));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox1 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.tb_CPUInfo = new System.Windows.Forms.RichTextBox();
            this.expandableGroupBox1 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.tb_NetworkInfo = new System.Windows.Forms.RichTextBox();
            this.expandableGroupBox2 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.tb_PackageInfo = new System.Windows.Forms.RichTextBox();
            this.expandableGroupBox3 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.tb_RuntimeInfo = new System.Windows.Forms.RichTextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btRefresh = new System.Windows.Forms.Button();
            this.copy_rtinfo_btn = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.expandableGroupBox1.SuspendLayout();
            this.expandableGroupBox2.SuspendLayout();
            this.expandableGroupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.groupBox1);
            this.flowLayoutPanel1.Controls.Add(this.expandableGroupBox1);
            this.flowLayoutPanel1.Controls.Add(this.expandableGroupBox2);
            this.flowLayoutPanel1.Controls.Add(this.expandableGroupBox3);
            this.flowLayoutPanel1.Controls.Add(this.btOK);
            this.flowLayoutPanel1.Controls.Add(this.btRefresh);
            this.flowLayoutPanel1.Controls.Add(this.copy_rtinfo_btn);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Collapsible = true;
            this.groupBox1.Controls.Add(this.tb_CPUInfo);
            this.groupBox1.ExpandedHeight = 140;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.HeaderTooltip = null;
            this.groupBox1.Name = "groupBox1";
            // 
            // tb_CPUInfo
            // 
            resources.ApplyResources(this.tb_CPUInfo, "tb_CPUInfo");
            this.tb_CPUInfo.Name = "tb_CPUInfo";
            // 
            // expandableGroupBox1
            // 
            this.expandableGroupBox1.BackColor = System.Drawing.Color.Transparent;
            this.expandableGroupBox1.Collapsible = true;
            this.expandableGroupBox1.Controls.Add(this.tb_NetworkInfo);
            this.expandableGroupBox1.ExpandedHeight = 140;
            resources.ApplyResources(this.expandableGroupBox1, "expandableGroupBox1");
            this.expandableGroupBox1.HeaderTooltip = null;
            this.expandableGroupBox1.Name = "expandableGroupBox1";
            // 
            // tb_NetworkInfo
            // 
            resources.ApplyResources(this.tb_NetworkInfo, "tb_NetworkInfo");
            this.tb_NetworkInfo.Name = "tb_NetworkInfo";
            // 
            // expandableGroupBox2
            // 
            this.expandableGroupBox2.BackColor = System.Drawing.Color.Transparent;
            this.expandableGroupBox2.Collapsible = true;
            this.expandableGroupBox2.Controls.Add(this.tb_PackageInfo);
            this.expandableGroupBox2.ExpandedHeight = 140;
            resources.ApplyResources(this.expandableGroupBox2, "expandableGroupBox2");
            this.expandableGroupBox2.HeaderTooltip = null;
            this.expandableGroupBox2.Name = "expandableGroupBox2";
            // 
            // tb_PackageInfo
            // 
            resources.ApplyResources(this.tb_PackageInfo, "tb_PackageInfo");
            this.tb_PackageInfo.Name = "tb_PackageInfo";
            // 
            // expandableGroupBox3
            // 
            this.expandableGroupBox3.BackColor = System.Drawing.Color.Transparent;
            this.expandableGroupBox3.Collapsible = true;
            this.expandableGroupBox3.Controls.Add(this.tb_RuntimeInfo);
            this.expandableGroupBox3.ExpandedHeight = 140;
            resources.ApplyResources(this.expandableGroupBox3, "expandableGroupBox3");
            this.expandableGroupBox3.HeaderTooltip = null;
            this.expandableGroupBox3.Name = "expandableGroupBox3";
            // 
            // tb_RuntimeInfo
            // 
            resources.ApplyResources(this.tb_RuntimeInfo, "tb_RuntimeInfo");
            this.tb_RuntimeInfo.Name = "tb_RuntimeInfo";
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btRefresh
            // 
            resources.ApplyResources(this.btRefresh, "btRefresh");
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.UseVisualStyleBackColor = true;
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click_1);
            // 
            // copy_rtinfo_btn
            // 
            resources.ApplyResources(this.copy_rtinfo_btn, "copy_rtinfo_btn");
            this.copy_rtinfo_btn.Name = "copy_rtinfo_btn";
            this.copy_rtinfo_btn.UseVisualStyleBackColor = true;
            this.copy_rtinfo_btn.Click += new System.EventHandler(this.CopyRTInfoBtn_Click);
            // 
            // SystemInformationDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemInformationDialog";
            this.ShowIcon = false;
            this.Shown += new System.EventHandler(this.SystemInformationDialog_Shown);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.expandableGroupBox1.ResumeLayout(false);
            this.expandableGroupBox2.ResumeLayout(false);
            this.expandableGroupBox3.ResumeLayout(false);
            this.ResumeLayout(false);



        }

        #endregion
    }
}
