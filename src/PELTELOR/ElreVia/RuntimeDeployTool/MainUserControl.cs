/*
 * A user control that edits one target's login, address and package-folder settings and runs the
 * target's install, runtime and system commands. The constructor copies the stored values from the
 * ITarget into the controls, adapts the spare runtime button to the concrete target type, and
 * fills the package list. Text-change and selection handlers write each edit straight back into
 * currentTarget, so every command reads its settings from that object. Each command handler clears
 * the messages, disables the whole layout with SetEnableAllControls, calls into the target and
 * then re-enables the layout.
 */
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Resources = PELTELOR.ElreVia.RuntimeDeployTool.Resources;
using APEnvironment = PELTELOR.ElreVia.RuntimeDeployTool.Data.APEnvironment;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	public partial class MainUserControl : UserControl, IHasAssociatedOnlineHelpTopic
	{
		public string strFilename = "";
		public string strVersion = "";
		/// <summary>
		/// These two lists run in parallel: entry i of each describes the same package file, and
		/// lb_Version gets its items in the same order, so a list box index picks the path out of
		/// liStrPackageFileNames.
		/// </summary>
		List<string> liStrVersions = new List<string>();
		List<string> liStrPackageFileNames = new List<string>();
		public ITarget currentTarget;
		/// <summary>
		/// Holds the cursor in effect before a package install or removal, so it can be restored
		/// once the call returns.
		/// </summary>
		System.Windows.Forms.Cursor currentCursor;

		public MainUserControl(ITarget target)
		{
			InitializeComponent();
			// Lets the key-file list refresh when stored options change; see
			// OptionStorage_OptionChanged.
			APEnvironment.OptionStorage.OptionChanged += OptionStorage_OptionChanged;
			currentTarget = target;
			tb_ipaddress.Text = currentTarget.Login_IP;
			tb_username.Text = currentTarget.Login_Name;
			// When the text changes, this assignment fires lbl_packagedir_TextChanged, which
			// already scans the folder once, or sets the folder error if the folder is missing.
			lbl_packagedir.Text = currentTarget.Package_Directory;
			cb_KeyFiles.Visible = false;
			tb_passphrase.Visible = false;
			lbl_passphrase.Visible = false;

			// The index is read before Checked is set. Setting Checked can fire
			// cb_LoginKeyAuth_CheckedChanged, whose UpdateLoginKeyList selects index 0, and
			// cb_KeyFiles_SelectedIndexChanged would then overwrite Login_KeyFileIndex.
			int iLoginKeyIndex = currentTarget.Login_KeyFileIndex;
			cb_LoginKeyAuth.Checked = currentTarget.Login_KeyBased;
			UpdateLoginKeyList();
			// The stored key is restored only when it is in range. With three key files and a
			// stored index of 5, the selection made by UpdateLoginKeyList stays.
			if (cb_KeyFiles.Items.Count > 0
				&& cb_KeyFiles.Items.Count > iLoginKeyIndex)
			{
				cb_KeyFiles.SelectedIndex = iLoginKeyIndex;
			}

			// show command "check hardware" only for raspi 
			if (target is TargetRaspberryPi) {
				btRaspiCheckHW.Visible = true;
			}

			// show command "Activate configuration mode" only for edge
			if (target is TargetEdge) {
				btRuntime_RemoveBootapp.Visible = true;
				btRuntime_RemoveBootapp.Text = Resources.Edge_Button_ActivateConfigMode;
				// The default handler is removed first, so a click runs only the Edge action and
				// not DoRuntimeRemoveBootapp as well; the two branches below swap the handler the
				// same way.
				btRuntime_RemoveBootapp.Click -= btRuntime_RemoveBootapp_Click;
				btRuntime_RemoveBootapp.Click += bt_EdgeActivateConfigMode_Click;

				gb_Runtime.Text = target.TargetName;
				gb_Package.Text = Resources.Edge_GroupBoxPackage_Title;
			}

			// show command "Configure" only for target visualization
			if (target is TargetVisualization) {
				btRuntime_RemoveBootapp.Visible = true;
				btRuntime_RemoveBootapp.Text = Resources.TV_ConfigureButton;
				btRuntime_RemoveBootapp.Click -= btRuntime_RemoveBootapp_Click;
				btRuntime_RemoveBootapp.Click += bt_TargetVisualizationConfigure_Click;

				gb_Runtime.Text = target.TargetName;
				gb_Package.Text = Resources.TargetVisu_GroupBoxPackage_Title;
			}

			// LS has no start and stop runtime commands
			if (target is LicenseServer) {
				btRuntime_Start.Enabled = false;
				btRuntime_Stop.Enabled = false;

				gb_Runtime.Text = target.TargetName;
				btRuntime_RemoveBootapp.Visible = true;
				btRuntime_RemoveBootapp.Text = Resources.LicenseServer_OpenCockpit;
				btRuntime_RemoveBootapp.Click -= btRuntime_RemoveBootapp_Click;
				btRuntime_RemoveBootapp.Click += bt_LicenseServerConfigur_Click;
			}

			// show additional package management controls
			if (target.EnablePackageMgmt) {
				gb_AdditionalPackages.Visible = true;
			}


			// update displayed path of currently used package folder
			try {
				// An empty or missing folder takes the same path as any exception from the check:
				// the box shows the choose-folder prompt and install stays disabled.
				if (string.IsNullOrWhiteSpace(lbl_packagedir.Text)
					|| (Directory.Exists(lbl_packagedir.Text)) == false)
				{
					throw new Exception("No valid folder configured");
				}
			} catch {
				lbl_packagedir.Text = string.Format(Resources.MainUC_Dialog_ChooseFolder, currentTarget.TargetName);
				btPkgInstall.Enabled = false;
			}
			toolTip1.SetToolTip(lbl_packagedir, lbl_packagedir.Text);
			// When the box holds the prompt, the folder check fails and only the error marker is
			// set; Package_Directory is written only for folders that exist.
			UpdateListOfPackages();
		}

		// open web page for Target Visualization configuration in browser
		void bt_TargetVisualizationConfigure_Click(object sender, EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			if (currentTarget is TargetVisualization) {
				SetEnableAllControls(false);
				((TargetVisualization)currentTarget).Configure(this, currentTarget);
				SetEnableAllControls(true);
			}
		}

		// open LS WBM web page in browser
		private void bt_LicenseServerConfigur_Click(object sender, EventArgs e)
		{
			// address is without port needed for URI construct
			if (!currentTarget.Login_IP.Contains(":"))
			{
				string args = "https://" + currentTarget.Login_IP + ":9090/elrevia_wbm/elrevia_wbm";

				Process.Start(new ProcessStartInfo("explorer", args));
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Resources.LicenseServer_OpenCockpit_DialogText, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void bt_EdgeActivateConfigMode_Click(object sender, EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}
			DialogResult dr = MessageBox.Show(Resources.Edge_MessageBox_Maintenance_Text, 
			                                  Resources.Edge_MessageBox_Maintenance_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// Only the answer No stops the change; the box offers just Yes and No.
			if (dr == DialogResult.No)
				return;

			// clear output window
			UpdateMessage.ClearMessages();

			List<RemoteCommand> commands = new List<RemoteCommand>();
			RemoteCommand command = new RemoteCommand();
			command.bCancelOnErrorOutput = false;
			command.bCancelOnExitValue = false;
			command.bSuppressErrOutput = true;
			command.bSuppressStdOutput = true;
			command.bNoExpectedExitValue = true;
			command.CmdType = ConnectionType.SSH;
			command.Description = Resources.Edge_Button_ActivateConfigMode;
            // No separator is inserted here, so Cfg_Directory_Target must end with one: "/etc/"
            // plus "X" gives "/etc/X.cfg".
            string cfgPath = this.currentTarget.Cfg_Directory_Target + this.currentTarget.Cfg_Filename + ".cfg";
            string key = "MaintenanceMode";
            // If grep finds the key in the file, sed rewrites each line containing it to
            // "MaintenanceMode=1". Otherwise sed appends that line right after the
            // "[CmpEdgeGateway]" header. Login_Sudo is placed in front of each sed.
            command.SSHCommand = string.Format("grep '{1}' {0} && ({2} sed -i '/{1}/ s/\\(^.*{1}.*\\)/{1}=1/' {0}) || ({2} sed -i '/\\[CmpEdgeGateway\\]/ s/\\(^.*$\\)/\\1\\n{1}=1/' {0})", cfgPath, key, this.currentTarget.Login_Sudo);
			commands.Add(command);
			
			currentTarget.ExecuteCommands(commands);

			// After the configuration edit the runtime is stopped and then started again.
			currentTarget.DoRuntimeStop();
			currentTarget.DoRuntimeStart();
		}

		// Scan for field devices
		void bt_Scan_Click(object sender, EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();

			// Only OK copies the address. The assignment fires tb_ipaddress_TextChanged, which
			// stores the address in Login_IP.
			if (currentTarget.Target_ScanDialog.ShowDialog() == DialogResult.OK) {
				tb_ipaddress.Text = currentTarget.Target_ScanDialog.SelectedIPAddress;
			}
		}

		// User has to browse for the package folder
		void btn_Browse_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = string.Format(Resources.MainUC_Dialog_ChooseFolder, currentTarget.TargetName);
			folderBrowserDialog.SelectedPath = lbl_packagedir.Text;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				if (Directory.Exists(folderBrowserDialog.SelectedPath)) {
					// Install is enabled here, but UpdateListOfPackages disables it again, and it
					// comes back on only if a package gets selected. Setting the text also
					// triggers a scan through lbl_packagedir_TextChanged.
					btPkgInstall.Enabled = true;
					lbl_packagedir.Text = folderBrowserDialog.SelectedPath;
					UpdateListOfPackages();
				}
				else {
					epPackageDir.SetError(lbl_packagedir, Resources.Error_PkgDirNotExisting);
				}
			}
			toolTip1.SetToolTip(lbl_packagedir, lbl_packagedir.Text);
			toolTip2.SetToolTip(cb_KeyFiles, "");
		}

		// Search for packages in the package folder
		void UpdateListOfPackages()
		{
			// For a missing folder, the list, both parallel lists and Package_Directory keep their
			// old contents.
			if (!Directory.Exists(lbl_packagedir.Text)) {
				epPackageDir.SetError(lbl_packagedir, Resources.Error_PkgDirNotExisting);
				return;
			}
			
			currentTarget.Package_Directory = lbl_packagedir.Text;
			btPkgInstall.Enabled = false;
			epPackageDir.Clear();
			lb_Version.Items.Clear();
			liStrVersions = new List<string>();
			liStrPackageFileNames = new List<string>();
			if (Directory.Exists(lbl_packagedir.Text)) {
				// Subfolders are searched too. The pattern is "*" plus the extension, so ".ext"
				// gives "*.ext".
				foreach (string filepath in Directory.EnumerateFiles( lbl_packagedir.Text,
				                                                     "*"+currentTarget.Package_FilenameExtension,
				                                                     SearchOption.AllDirectories))
				{
					addPackageToList(filepath);
				}
			}
			foreach (string s in liStrVersions) {
				lb_Version.Items.Add(s);
			}
			if (lb_Version.Items.Count > 0) {
				// The last file in enumeration order is selected. This fires
				// lb_Version_SelectedIndexChanged, which sets Package_Filename and enables
				// install. If nothing is found, install stays off and Package_Filename keeps its
				// previous value.
				lb_Version.SelectedIndex = lb_Version.Items.Count - 1;
			}
		}

		void addPackageToList(string filepath)
		{
			string filename = Path.GetFileName(filepath);
			// Names with any character other than letters, digits, "_", "." and "-", such as a
			// space, are skipped, as are names that don't contain Package_Name.
			if (Regex.IsMatch(filename, @"^[A-Za-z0-9_.\-]+$") && filename.Contains(currentTarget.Package_Name)) {
				try {
					string regexPackageName = "^(?<package>[^_.:]+_)";
					Regex.IsMatch(filename, regexPackageName);
					
					string strListItem;
					Package.ParsedPackageName parts;
					// Entries the parser accepts are built from version, branch suffix, target and
					// architecture: "1.2" with an empty BranchMinus, target "T" and architecture
					// "A" gives "1.2 (T, A)". A file is dropped when its parsed package name
					// differs from Package_Name, even though the substring test matched.
					if (Package.ParsePackageFileName(filename, out parts)) {
						strListItem = parts.VersionStr;
						strListItem += parts.BranchMinus;
						if (parts.PackageName != currentTarget.Package_Name) {
							return;
						}
						strListItem += $" ({parts.TargetName}, {parts.Arch})";
					} else {
						// Fallback for names the parser rejects. It matches the full path, and the
						// greedy ".*" takes the last "V3". Example with extension ".ext":
						// "C:\p\Foo_V3.5.1.ext" gives "3.5.1". A path also holding
						// "elreviaedge_1.2_" shows "3.5.1 (1.2)".
						string regexVersion = ".*V(?<version>3.*)" + "\\" + currentTarget.Package_FilenameExtension;
						string regexEdgeVersion = ".*elreviaedge_(?<edgever>[^_]*)_.*";
						Match matchVersion = Regex.Match(filepath, regexVersion);
						Match matchEdgeVersion = Regex.Match(filepath, regexEdgeVersion);
						// A fallback name with no "V3…" version before the extension is skipped.
						if (String.IsNullOrEmpty(matchVersion.Groups["version"].Value)) {
							return;
						}
						strListItem = matchVersion.Groups["version"].Value.ToString();
						// An Edge version takes precedence over the "_us_" marker, so a name
						// matching both shows only the Edge version.
						if (!String.IsNullOrEmpty(matchEdgeVersion.Groups["edgever"].Value)) {
							strListItem = strListItem + " (" + matchEdgeVersion.Groups["edgever"].Value + ")";
						} else if(filepath.Contains("_us_")) {
							strListItem += " (US)";
						}
					}

					// Both lists are appended together to keep their indexes aligned. An exception
					// anywhere above skips the file, and execution breaks into the debugger when
					// one is attached.
					liStrVersions.Add(strListItem);
					liStrPackageFileNames.Add(filepath);
				}
				catch {
					if (Debugger.IsAttached) {
						Debugger.Break();
					}
				}
			}
		}

		void btPkgInstall_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			currentCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			SetEnableAllControls(false);
			// AfterPackageInstall runs only when DoPackageInstall returns true.
			if (currentTarget.DoPackageInstall()) {
				currentTarget.AfterPackageInstall();
			}
			SetEnableAllControls(true);
			this.Cursor = currentCursor;
		}

		void btPkgUninstall_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			currentCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			SetEnableAllControls(false);
			currentTarget.DoPackageRemove();
			SetEnableAllControls(true);
			this.Cursor = currentCursor;
		}

		void btSystem_ShowInfo_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			SetEnableAllControls(false);
			currentTarget.Target_SystemInformationDialog.ShowDialog();
			SetEnableAllControls(true);
		}

		void btSystem_RebootTarget_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			SetEnableAllControls(false);
			currentTarget.DoTargetReboot();
			SetEnableAllControls(true);
		}

        void btRuntime_Start_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			SetEnableAllControls(false);
			currentTarget.DoRuntimeStart();
			SetEnableAllControls(true);
		}

		void btRuntime_Stop_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			SetEnableAllControls(false);
			currentTarget.DoRuntimeStop();
			SetEnableAllControls(true);
		}

		void btRuntime_RemoveBootapp_Click(object sender, System.EventArgs e)
		{
			if (currentTarget == null) {
				return;
			}

			UpdateMessage.ClearMessages();
			SetEnableAllControls(false);
			currentTarget.DoRuntimeRemoveBootapp();
			SetEnableAllControls(true);
		}

		void tb_username_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke is stored on the target. A blank or whitespace-only name is stored
			// as well, but gets flagged.
			currentTarget.Login_Name = tb_username.Text;
			if (String.IsNullOrWhiteSpace(tb_username.Text)) {
				epUsername.SetError(tb_username, Resources.Error_SSHLogin_NoUsername);
			} else {
				epUsername.Clear();
			}
		}

		void tb_ipaddress_TextChanged(object sender, System.EventArgs e)
		{
			currentTarget.Login_IP = tb_ipaddress.Text;
			if (String.IsNullOrWhiteSpace(tb_ipaddress.Text)) {
				epIPAddress.SetError(tb_ipaddress, Resources.Error_SSHLogin_NoIP);
			} else {
				epIPAddress.Clear();
			}
		}

		void tb_password_TextChanged(object sender, System.EventArgs e)
		{
			// The password is stored as typed; it gets no error marker.
			currentTarget.Login_Password = tb_password.Text;
		}

		void tb_passphrase_TextChanged(object sender, System.EventArgs e)
		{
			currentTarget.Login_Passphrase = tb_passphrase.Text;
		}

		void SetEnableAllControls(bool bEnable)
		{
			// The outer table contains every group box, and child controls follow their parent's
			// Enabled state, so this single assignment disables them all.
			tblLayout_MainUserControl.Enabled = bEnable;
		}

		void lb_Version_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Indexes outside liStrPackageFileNames, including -1 after the list is cleared, leave
			// Package_Filename and the install button as they are.
			if (lb_Version.SelectedIndex >= 0 && lb_Version.SelectedIndex < liStrPackageFileNames.Count) {
				btPkgInstall.Enabled = true;
				currentTarget.Package_Filename = liStrPackageFileNames[lb_Version.SelectedIndex];
			}
		}
		void lbl_packagedir_TextChanged(object sender, EventArgs e)
		{
			// This runs on every text change, typed edits included, so each keystroke triggers a
			// rescan; a partial path that doesn't exist only sets the error marker.
			UpdateListOfPackages();
		}

		public string GetOnlineHelpKeyword()
		{
			return null;
		}

		public string GetOnlineHelpUrl()
		{
			// Help is supplied through the target's URL; the keyword above is always null.
			return currentTarget.GetOnlineHelpUrl();
		}

		// Raspi only: run check hardware
		void btRaspiCheckHW_Click(object sender, EventArgs e) {
			// The type test ensures that the as-cast below yields the Raspberry Pi target.
			if (currentTarget is TargetRaspberryPi) {
				SetEnableAllControls(false);
				ConfigureRuntime cr = new ConfigureRuntime(currentTarget as TargetRaspberryPi);
				cr.ShowDialog();
				SetEnableAllControls(true);
			}
		}

		/// <summary>
		/// Manage specific additional packages on target.
		/// </summary>
		void bt_AdditionalPackage_Install_Click(object sender, EventArgs e) { 
			// All selected files are passed in one call, and Cancel does nothing.
			if (currentTarget.EnablePackageMgmt) {
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.Title = Resources.PackageMgmt_ChoosePackageInstall;
				fileDialog.Filter = currentTarget.PackageMgmt.FileFilter;
				fileDialog.InitialDirectory = currentTarget.Package_Directory;
				fileDialog.Multiselect = true;
				if (fileDialog.ShowDialog() == DialogResult.OK) {
					currentTarget.PackageMgmt.DoInstallPackage(fileDialog.FileNames);
				}
			}
		}

		/// <summary>
		/// Manage specific additional packages on target.
		/// </summary>
		void bt_AdditionalPackage_Manage_Click(object sender, EventArgs e) { 
			if (currentTarget.EnablePackageMgmt) {
				PackageMgmtDialog pkgMgmtDialog = new PackageMgmtDialog(currentTarget);
				pkgMgmtDialog.ShowDialog();
			}
		}		

		void cb_LoginKeyAuth_CheckedChanged(object sender, EventArgs e) {
			// The checkbox shows or hides the key list and passphrase; the password controls stay
			// visible either way.
			cb_KeyFiles.Enabled = cb_LoginKeyAuth.Checked;
			cb_KeyFiles.Visible = cb_LoginKeyAuth.Checked;
			lbl_passphrase.Visible = cb_LoginKeyAuth.Checked;
			tb_passphrase.Visible = cb_LoginKeyAuth.Checked;
			currentTarget.Login_KeyBased = cb_LoginKeyAuth.Checked;
			UpdateLoginKeyList();
		}

		void UpdateLoginKeyList()
		{
			// The old selection is saved first because Clear resets it to -1; the selection
			// handler ignores -1.
			int iix = cb_KeyFiles.SelectedIndex;
			cb_KeyFiles.Items.Clear();
			foreach (string keyPath in currentTarget.Login_KeyFiles) {
				string keyFilename = Path.GetFileName(keyPath);
				cb_KeyFiles.Items.Add(keyFilename);
			}
			epLoginKeys.Clear();
			// Example: a saved index of 2 with only two keys falls back to 0, while a saved index
			// of 1 is kept. Setting SelectedIndex stores the index on the target through
			// cb_KeyFiles_SelectedIndexChanged.
			if (cb_KeyFiles.Items.Count == 0) {
				epLoginKeys.SetError(cb_KeyFiles, Resources.Error_SSH_NoKeys);
			} else if (iix >= cb_KeyFiles.Items.Count || iix == -1) {
				// select first by default
				cb_KeyFiles.SelectedIndex = 0;
			} else {
				cb_KeyFiles.SelectedIndex = iix;
			}
		}

		void OptionStorage_OptionChanged(object sender, OptionEventArgs e)
		{
			// update ui
			if (e.OptionKey == TargetBase.StaticOptionKey
			    && cb_KeyFiles.Visible) {
				UpdateLoginKeyList();
			}
		}


		void cb_KeyFiles_SelectedIndexChanged(object sender, EventArgs e) {
			// update option storage
			if (cb_KeyFiles.SelectedIndex != -1 &&
				currentTarget.Login_KeyFileIndex != cb_KeyFiles.SelectedIndex) {
				currentTarget.Login_KeyFileIndex = cb_KeyFiles.SelectedIndex;
                string keyFilename = currentTarget.Login_KeyFiles[currentTarget.Login_KeyFileIndex];
                toolTip2.SetToolTip(cb_KeyFiles, keyFilename);
			}
		}

		void gb_Package_AfterCollapse(object sender, EventArgs e)
		{
			// Row 2 holds the package group and row 6 is the row below the six group boxes, so
			// RowStyles needs at least seven entries. When collapsed, the package row fits its
			// content and row 6 takes the remaining height; when expanded, they split it 60 to 40.
			tblLayout_MainUserControl.RowStyles[2].SizeType = SizeType.AutoSize;
			tblLayout_MainUserControl.RowStyles[6].SizeType = SizeType.Percent;
			tblLayout_MainUserControl.RowStyles[6].Height = 100;
		}

		void gb_Package_AfterExpand(object sender, EventArgs e)
		{
			tblLayout_MainUserControl.RowStyles[2].SizeType = SizeType.Percent;
			tblLayout_MainUserControl.RowStyles[2].Height = 60;
			tblLayout_MainUserControl.RowStyles[6].SizeType = SizeType.Percent;
			tblLayout_MainUserControl.RowStyles[6].Height = 40;
		}
	}
}
