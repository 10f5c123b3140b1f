using PELTELOR.ElreVia.Controls.Controls;

using Resources = PELTELOR.ElreVia.RuntimeDeployTool.Resources;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	partial class MainUserControl
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ExpandableGroupBox gb_Login;
		private ExpandableGroupBox gb_Target;
		private System.Windows.Forms.TextBox tb_ipaddress;
		private System.Windows.Forms.Label lbl_IPAddress;
		private ExpandableGroupBox gb_Package;
		private System.Windows.Forms.Button btPkgUninstall;
		private System.Windows.Forms.Button btPkgInstall;
		private System.Windows.Forms.ListBox lb_Version;
		private System.Windows.Forms.Label lbl_Version;
		private ExpandableGroupBox gb_System;
		private System.Windows.Forms.Button btSystem_ShowInfo;
		private System.Windows.Forms.Button btSystem_RebootTarget;
		private ExpandableGroupBox gb_Runtime;
		private System.Windows.Forms.Button btRuntime_RemoveBootapp;
		private System.Windows.Forms.Button btRuntime_Stop;
		private System.Windows.Forms.Button btRuntime_Start;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox tb_password;
		private System.Windows.Forms.Label lbl_password;
		private System.Windows.Forms.TextBox tb_username;
		private System.Windows.Forms.Label lbl_Name;
		private System.Windows.Forms.ErrorProvider epPackageDir;
		private System.Windows.Forms.ErrorProvider epUsername;
		private System.Windows.Forms.ErrorProvider epIPAddress;
		private System.Windows.Forms.Button btRaspiCheckHW;
		private ExpandableGroupBox gb_AdditionalPackages;
		private System.Windows.Forms.Button bt_AdditionalPackage_Manage;
		private System.Windows.Forms.Button bt_AdditionalPackage_Install;
		private System.Windows.Forms.CheckBox cb_LoginKeyAuth;
		private System.Windows.Forms.ErrorProvider epLoginKeys;
		private System.Windows.Forms.ComboBox cb_KeyFiles;
		private System.Windows.Forms.ToolTip toolTip2;
		private System.Windows.Forms.TextBox tb_passphrase;
		private System.Windows.Forms.Label lbl_passphrase;
		private System.Windows.Forms.TableLayoutPanel tblLayout_Login;
		private System.Windows.Forms.TableLayoutPanel tblLayout_System;
		private System.Windows.Forms.TableLayoutPanel tblLayout_AdditionalPackages;
		private System.Windows.Forms.TableLayoutPanel tblLayout_Package;
		private System.Windows.Forms.TableLayoutPanel tblLayout_Target;
		private System.Windows.Forms.Button bt_Scan;
		private System.Windows.Forms.TableLayoutPanel tblLayout_Runtime;
		private System.Windows.Forms.TableLayoutPanel tblLayout_MainUserControl;
		private System.Windows.Forms.Button btn_Browse;
		private System.Windows.Forms.TextBox lbl_packagedir;
		private System.Windows.Forms.Label label1;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null){
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainUserControl));
			this.gb_Login = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_Login = new System.Windows.Forms.TableLayoutPanel();
			this.lbl_Name = new System.Windows.Forms.Label();
			this.tb_passphrase = new System.Windows.Forms.TextBox();
			this.lbl_password = new System.Windows.Forms.Label();
			this.tb_password = new System.Windows.Forms.TextBox();
			this.cb_KeyFiles = new System.Windows.Forms.ComboBox();
			this.tb_username = new System.Windows.Forms.TextBox();
			this.lbl_passphrase = new System.Windows.Forms.Label();
			this.cb_LoginKeyAuth = new System.Windows.Forms.CheckBox();
			this.gb_Target = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_Target = new System.Windows.Forms.TableLayoutPanel();
			this.lbl_IPAddress = new System.Windows.Forms.Label();
			this.tb_ipaddress = new System.Windows.Forms.TextBox();
			this.bt_Scan = new System.Windows.Forms.Button();
			this.gb_Package = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_Package = new System.Windows.Forms.TableLayoutPanel();
			this.lbl_Version = new System.Windows.Forms.Label();
			this.btn_Browse = new System.Windows.Forms.Button();
			this.lbl_packagedir = new System.Windows.Forms.TextBox();
			this.lb_Version = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btPkgInstall = new System.Windows.Forms.Button();
			this.btPkgUninstall = new System.Windows.Forms.Button();
			this.gb_AdditionalPackages = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_AdditionalPackages = new System.Windows.Forms.TableLayoutPanel();
			this.bt_AdditionalPackage_Install = new System.Windows.Forms.Button();
			this.bt_AdditionalPackage_Manage = new System.Windows.Forms.Button();
			this.gb_System = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_System = new System.Windows.Forms.TableLayoutPanel();
			this.btSystem_ShowInfo = new System.Windows.Forms.Button();
			this.btSystem_RebootTarget = new System.Windows.Forms.Button();
			this.gb_Runtime = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
			this.tblLayout_Runtime = new System.Windows.Forms.TableLayoutPanel();
			this.btRuntime_Start = new System.Windows.Forms.Button();
			this.btRaspiCheckHW = new System.Windows.Forms.Button();
			this.btRuntime_Stop = new System.Windows.Forms.Button();
			this.btRuntime_RemoveBootapp = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.epPackageDir = new System.Windows.Forms.ErrorProvider(this.components);
			this.epUsername = new System.Windows.Forms.ErrorProvider(this.components);
			this.epIPAddress = new System.Windows.Forms.ErrorProvider(this.components);
			this.epLoginKeys = new System.Windows.Forms.ErrorProvider(this.components);
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.tblLayout_MainUserControl = new System.Windows.Forms.TableLayoutPanel();
			this.gb_Login.SuspendLayout();
			this.tblLayout_Login.SuspendLayout();
			this.gb_Target.SuspendLayout();
			this.tblLayout_Target.SuspendLayout();
			this.gb_Package.SuspendLayout();
			this.tblLayout_Package.SuspendLayout();
			this.gb_AdditionalPackages.SuspendLayout();
			this.tblLayout_AdditionalPackages.SuspendLayout();
			this.gb_System.SuspendLayout();
			this.tblLayout_System.SuspendLayout();
			this.gb_Runtime.SuspendLayout();
			this.tblLayout_Runtime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epPackageDir)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.epUsername)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.epIPAddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.epLoginKeys)).BeginInit();
			this.tblLayout_MainUserControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// gb_Login
			// 
			this.gb_Login.BackColor = System.Drawing.Color.Transparent;
			this.gb_Login.Collapsible = true;
			this.gb_Login.Controls.Add(this.tblLayout_Login);
			resources.ApplyResources(this.gb_Login, "gb_Login");
			this.gb_Login.ExpandedHeight = 149;
			this.gb_Login.HeaderTooltip = null;
			this.gb_Login.Name = "gb_Login";
			// 
			// tblLayout_Login
			// 
			resources.ApplyResources(this.tblLayout_Login, "tblLayout_Login");
			this.tblLayout_Login.Controls.Add(this.lbl_Name, 0, 0);
			this.tblLayout_Login.Controls.Add(this.tb_passphrase, 1, 3);
			this.tblLayout_Login.Controls.Add(this.lbl_password, 0, 1);
			this.tblLayout_Login.Controls.Add(this.tb_password, 1, 1);
			this.tblLayout_Login.Controls.Add(this.cb_KeyFiles, 0, 4);
			this.tblLayout_Login.Controls.Add(this.tb_username, 1, 0);
			this.tblLayout_Login.Controls.Add(this.lbl_passphrase, 0, 3);
			this.tblLayout_Login.Controls.Add(this.cb_LoginKeyAuth, 0, 2);
			this.tblLayout_Login.Name = "tblLayout_Login";
			// 
			// lbl_Name
			// 
			resources.ApplyResources(this.lbl_Name, "lbl_Name");
			this.lbl_Name.Name = "lbl_Name";
			// 
			// tb_passphrase
			// 
			resources.ApplyResources(this.tb_passphrase, "tb_passphrase");
			this.tb_passphrase.Name = "tb_passphrase";
			this.tb_passphrase.UseSystemPasswordChar = true;
			this.tb_passphrase.TextChanged += new System.EventHandler(this.tb_passphrase_TextChanged);
			// 
			// lbl_password
			// 
			resources.ApplyResources(this.lbl_password, "lbl_password");
			this.lbl_password.Name = "lbl_password";
			// 
			// tb_password
			// 
			resources.ApplyResources(this.tb_password, "tb_password");
			this.tb_password.Name = "tb_password";
			this.tb_password.UseSystemPasswordChar = true;
			this.tb_password.TextChanged += new System.EventHandler(this.tb_password_TextChanged);
			// 
			// cb_KeyFiles
			// 
			this.tblLayout_Login.SetColumnSpan(this.cb_KeyFiles, 2);
			resources.ApplyResources(this.cb_KeyFiles, "cb_KeyFiles");
			this.cb_KeyFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_KeyFiles.FormattingEnabled = true;
			this.cb_KeyFiles.Name = "cb_KeyFiles";
			this.cb_KeyFiles.SelectedIndexChanged += new System.EventHandler(this.cb_KeyFiles_SelectedIndexChanged);
			// 
			// tb_username
			// 
			resources.ApplyResources(this.tb_username, "tb_username");
			this.tb_username.Name = "tb_username";
			this.tb_username.TextChanged += new System.EventHandler(this.tb_username_TextChanged);
			// 
			// lbl_passphrase
			// 
			resources.ApplyResources(this.lbl_passphrase, "lbl_passphrase");
			this.lbl_passphrase.Name = "lbl_passphrase";
			// 
			// cb_LoginKeyAuth
			// 
			resources.ApplyResources(this.cb_LoginKeyAuth, "cb_LoginKeyAuth");
			this.tblLayout_Login.SetColumnSpan(this.cb_LoginKeyAuth, 2);
			this.cb_LoginKeyAuth.Name = "cb_LoginKeyAuth";
			this.cb_LoginKeyAuth.UseVisualStyleBackColor = true;
			this.cb_LoginKeyAuth.CheckedChanged += new System.EventHandler(this.cb_LoginKeyAuth_CheckedChanged);
			// 
			// gb_Target
			// 
			this.gb_Target.BackColor = System.Drawing.Color.Transparent;
			this.gb_Target.Collapsible = true;
			this.gb_Target.Controls.Add(this.tblLayout_Target);
			resources.ApplyResources(this.gb_Target, "gb_Target");
			this.gb_Target.ExpandedHeight = 50;
			this.gb_Target.HeaderTooltip = null;
			this.gb_Target.Name = "gb_Target";
			// 
			// tblLayout_Target
			// 
			resources.ApplyResources(this.tblLayout_Target, "tblLayout_Target");
			this.tblLayout_Target.Controls.Add(this.lbl_IPAddress, 0, 0);
			this.tblLayout_Target.Controls.Add(this.tb_ipaddress, 1, 0);
			this.tblLayout_Target.Controls.Add(this.bt_Scan, 2, 0);
			this.tblLayout_Target.Name = "tblLayout_Target";
			// 
			// lbl_IPAddress
			// 
			resources.ApplyResources(this.lbl_IPAddress, "lbl_IPAddress");
			this.lbl_IPAddress.Name = "lbl_IPAddress";
			// 
			// tb_ipaddress
			// 
			resources.ApplyResources(this.tb_ipaddress, "tb_ipaddress");
			this.tb_ipaddress.Name = "tb_ipaddress";
			this.tb_ipaddress.TextChanged += new System.EventHandler(this.tb_ipaddress_TextChanged);
			// 
			// bt_Scan
			// 
			resources.ApplyResources(this.bt_Scan, "bt_Scan");
			this.bt_Scan.Name = "bt_Scan";
			this.bt_Scan.UseVisualStyleBackColor = true;
			this.bt_Scan.Click += new System.EventHandler(this.bt_Scan_Click);
			// 
			// gb_Package
			// 
			this.gb_Package.BackColor = System.Drawing.Color.Transparent;
			this.gb_Package.Collapsible = true;
			this.gb_Package.Controls.Add(this.tblLayout_Package);
			resources.ApplyResources(this.gb_Package, "gb_Package");
			this.gb_Package.ExpandedHeight = 101;
			this.gb_Package.HeaderTooltip = null;
			this.gb_Package.Name = "gb_Package";
			this.gb_Package.AfterExpand += new System.EventHandler(this.gb_Package_AfterExpand);
			this.gb_Package.AfterCollapse += new System.EventHandler(this.gb_Package_AfterCollapse);
			// 
			// tblLayout_Package
			// 
			resources.ApplyResources(this.tblLayout_Package, "tblLayout_Package");
			this.tblLayout_Package.Controls.Add(this.lbl_Version, 0, 0);
			this.tblLayout_Package.Controls.Add(this.btn_Browse, 4, 2);
			this.tblLayout_Package.Controls.Add(this.lbl_packagedir, 1, 2);
			this.tblLayout_Package.Controls.Add(this.lb_Version, 1, 0);
			this.tblLayout_Package.Controls.Add(this.label1, 0, 2);
			this.tblLayout_Package.Controls.Add(this.btPkgInstall, 1, 1);
			this.tblLayout_Package.Controls.Add(this.btPkgUninstall, 3, 1);
			this.tblLayout_Package.Name = "tblLayout_Package";
			// 
			// lbl_Version
			// 
			resources.ApplyResources(this.lbl_Version, "lbl_Version");
			this.lbl_Version.Name = "lbl_Version";
			// 
			// btn_Browse
			// 
			resources.ApplyResources(this.btn_Browse, "btn_Browse");
			this.btn_Browse.Name = "btn_Browse";
			this.btn_Browse.UseVisualStyleBackColor = true;
			this.btn_Browse.Click += new System.EventHandler(this.btn_Browse_Click);
			// 
			// lbl_packagedir
			// 
			this.tblLayout_Package.SetColumnSpan(this.lbl_packagedir, 3);
			resources.ApplyResources(this.lbl_packagedir, "lbl_packagedir");
			this.lbl_packagedir.Name = "lbl_packagedir";
			this.lbl_packagedir.TextChanged += new System.EventHandler(this.lbl_packagedir_TextChanged);
			// 
			// lb_Version
			// 
			this.tblLayout_Package.SetColumnSpan(this.lb_Version, 4);
			resources.ApplyResources(this.lb_Version, "lb_Version");
			this.lb_Version.FormattingEnabled = true;
			this.lb_Version.Name = "lb_Version";
			this.lb_Version.SelectedIndexChanged += new System.EventHandler(this.lb_Version_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btPkgInstall
			// 
			this.tblLayout_Package.SetColumnSpan(this.btPkgInstall, 2);
			resources.ApplyResources(this.btPkgInstall, "btPkgInstall");
			this.btPkgInstall.Name = "btPkgInstall";
			this.btPkgInstall.UseVisualStyleBackColor = true;
			this.btPkgInstall.Click += new System.EventHandler(this.btPkgInstall_Click);
			// 
			// btPkgUninstall
			// 
			this.tblLayout_Package.SetColumnSpan(this.btPkgUninstall, 2);
			resources.ApplyResources(this.btPkgUninstall, "btPkgUninstall");
			this.btPkgUninstall.Name = "btPkgUninstall";
			this.btPkgUninstall.UseVisualStyleBackColor = true;
			this.btPkgUninstall.Click += new System.EventHandler(this.btPkgUninstall_Click);
			// 
			// gb_AdditionalPackages
			// 
			this.gb_AdditionalPackages.BackColor = System.Drawing.Color.Transparent;
			this.gb_AdditionalPackages.Collapsible = true;
			this.gb_AdditionalPackages.Controls.Add(this.tblLayout_AdditionalPackages);
			resources.ApplyResources(this.gb_AdditionalPackages, "gb_AdditionalPackages");
			this.gb_AdditionalPackages.ExpandedHeight = 47;
			this.gb_AdditionalPackages.HeaderTooltip = null;
			this.gb_AdditionalPackages.Name = "gb_AdditionalPackages";
			// 
			// tblLayout_AdditionalPackages
			// 
			resources.ApplyResources(this.tblLayout_AdditionalPackages, "tblLayout_AdditionalPackages");
			this.tblLayout_AdditionalPackages.Controls.Add(this.bt_AdditionalPackage_Install, 0, 0);
			this.tblLayout_AdditionalPackages.Controls.Add(this.bt_AdditionalPackage_Manage, 1, 0);
			this.tblLayout_AdditionalPackages.Name = "tblLayout_AdditionalPackages";
			// 
			// bt_AdditionalPackage_Install
			// 
			resources.ApplyResources(this.bt_AdditionalPackage_Install, "bt_AdditionalPackage_Install");
			this.bt_AdditionalPackage_Install.Name = "bt_AdditionalPackage_Install";
			this.bt_AdditionalPackage_Install.UseVisualStyleBackColor = true;
			this.bt_AdditionalPackage_Install.Click += new System.EventHandler(this.bt_AdditionalPackage_Install_Click);
			// 
			// bt_AdditionalPackage_Manage
			// 
			resources.ApplyResources(this.bt_AdditionalPackage_Manage, "bt_AdditionalPackage_Manage");
			this.bt_AdditionalPackage_Manage.Name = "bt_AdditionalPackage_Manage";
			this.bt_AdditionalPackage_Manage.UseVisualStyleBackColor = true;
			this.bt_AdditionalPackage_Manage.Click += new System.EventHandler(this.bt_AdditionalPackage_Manage_Click);
			// 
			// gb_System
			// 
			this.gb_System.BackColor = System.Drawing.Color.Transparent;
			this.gb_System.Collapsible = true;
			this.gb_System.Controls.Add(this.tblLayout_System);
			resources.ApplyResources(this.gb_System, "gb_System");
			this.gb_System.ExpandedHeight = 47;
			this.gb_System.HeaderTooltip = null;
			this.gb_System.Name = "gb_System";
			// 
			// tblLayout_System
			// 
			resources.ApplyResources(this.tblLayout_System, "tblLayout_System");
			this.tblLayout_System.Controls.Add(this.btSystem_ShowInfo, 0, 0);
			this.tblLayout_System.Controls.Add(this.btSystem_RebootTarget, 1, 0);
			this.tblLayout_System.Name = "tblLayout_System";
			// 
			// btSystem_ShowInfo
			// 
			resources.ApplyResources(this.btSystem_ShowInfo, "btSystem_ShowInfo");
			this.btSystem_ShowInfo.Name = "btSystem_ShowInfo";
			this.btSystem_ShowInfo.UseVisualStyleBackColor = true;
			this.btSystem_ShowInfo.Click += new System.EventHandler(this.btSystem_ShowInfo_Click);
			// 
			// btSystem_RebootTarget
			// 
			resources.ApplyResources(this.btSystem_RebootTarget, "btSystem_RebootTarget");
			this.btSystem_RebootTarget.Name = "btSystem_RebootTarget";
			this.btSystem_RebootTarget.UseVisualStyleBackColor = true;
			this.btSystem_RebootTarget.Click += new System.EventHandler(this.btSystem_RebootTarget_Click);
			// 
			// gb_Runtime
			// 
			this.gb_Runtime.BackColor = System.Drawing.Color.Transparent;
			this.gb_Runtime.Collapsible = true;
			this.gb_Runtime.Controls.Add(this.tblLayout_Runtime);
			resources.ApplyResources(this.gb_Runtime, "gb_Runtime");
			this.gb_Runtime.ExpandedHeight = 106;
			this.gb_Runtime.HeaderTooltip = null;
			this.gb_Runtime.Name = "gb_Runtime";
			// 
			// tblLayout_Runtime
			// 
			resources.ApplyResources(this.tblLayout_Runtime, "tblLayout_Runtime");
			this.tblLayout_Runtime.Controls.Add(this.btRuntime_Start, 0, 0);
			this.tblLayout_Runtime.Controls.Add(this.btRaspiCheckHW, 0, 2);
			this.tblLayout_Runtime.Controls.Add(this.btRuntime_Stop, 1, 0);
			this.tblLayout_Runtime.Controls.Add(this.btRuntime_RemoveBootapp, 0, 1);
			this.tblLayout_Runtime.Name = "tblLayout_Runtime";
			// 
			// btRuntime_Start
			// 
			resources.ApplyResources(this.btRuntime_Start, "btRuntime_Start");
			this.btRuntime_Start.Name = "btRuntime_Start";
			this.btRuntime_Start.UseVisualStyleBackColor = true;
			this.btRuntime_Start.Click += new System.EventHandler(this.btRuntime_Start_Click);
			// 
			// btRaspiCheckHW
			// 
			this.tblLayout_Runtime.SetColumnSpan(this.btRaspiCheckHW, 2);
			resources.ApplyResources(this.btRaspiCheckHW, "btRaspiCheckHW");
			this.btRaspiCheckHW.Name = "btRaspiCheckHW";
			this.btRaspiCheckHW.UseVisualStyleBackColor = true;
			this.btRaspiCheckHW.Click += new System.EventHandler(this.btRaspiCheckHW_Click);
			// 
			// btRuntime_Stop
			// 
			resources.ApplyResources(this.btRuntime_Stop, "btRuntime_Stop");
			this.btRuntime_Stop.Name = "btRuntime_Stop";
			this.btRuntime_Stop.UseVisualStyleBackColor = true;
			this.btRuntime_Stop.Click += new System.EventHandler(this.btRuntime_Stop_Click);
			// 
			// btRuntime_RemoveBootapp
			// 
			this.tblLayout_Runtime.SetColumnSpan(this.btRuntime_RemoveBootapp, 2);
			resources.ApplyResources(this.btRuntime_RemoveBootapp, "btRuntime_RemoveBootapp");
			this.btRuntime_RemoveBootapp.Name = "btRuntime_RemoveBootapp";
			this.btRuntime_RemoveBootapp.UseVisualStyleBackColor = true;
			this.btRuntime_RemoveBootapp.Click += new System.EventHandler(this.btRuntime_RemoveBootapp_Click);
			// 
			// epPackageDir
			// 
			this.epPackageDir.ContainerControl = this;
			// 
			// epUsername
			// 
			this.epUsername.ContainerControl = this;
			// 
			// epIPAddress
			// 
			this.epIPAddress.ContainerControl = this;
			// 
			// epLoginKeys
			// 
			this.epLoginKeys.ContainerControl = this;
			// 
			// tblLayout_MainUserControl
			// 
			resources.ApplyResources(this.tblLayout_MainUserControl, "tblLayout_MainUserControl");
			this.tblLayout_MainUserControl.Controls.Add(this.gb_Login, 0, 0);
			this.tblLayout_MainUserControl.Controls.Add(this.gb_Runtime, 0, 5);
			this.tblLayout_MainUserControl.Controls.Add(this.gb_Target, 0, 1);
			this.tblLayout_MainUserControl.Controls.Add(this.gb_System, 0, 4);
			this.tblLayout_MainUserControl.Controls.Add(this.gb_Package, 0, 2);
			this.tblLayout_MainUserControl.Controls.Add(this.gb_AdditionalPackages, 0, 3);
			this.tblLayout_MainUserControl.Name = "tblLayout_MainUserControl";
			// 
			// MainUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tblLayout_MainUserControl);
			this.Name = "MainUserControl";
			this.gb_Login.ResumeLayout(false);
			this.tblLayout_Login.ResumeLayout(false);
			this.tblLayout_Login.PerformLayout();
			this.gb_Target.ResumeLayout(false);
			this.tblLayout_Target.ResumeLayout(false);
			this.tblLayout_Target.PerformLayout();
			this.gb_Package.ResumeLayout(false);
			this.tblLayout_Package.ResumeLayout(false);
			this.tblLayout_Package.PerformLayout();
			this.gb_AdditionalPackages.ResumeLayout(false);
			this.tblLayout_AdditionalPackages.ResumeLayout(false);
			this.gb_System.ResumeLayout(false);
			this.tblLayout_System.ResumeLayout(false);
			this.gb_Runtime.ResumeLayout(false);
			this.tblLayout_Runtime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epPackageDir)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.epUsername)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.epIPAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.epLoginKeys)).EndInit();
			this.tblLayout_MainUserControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
