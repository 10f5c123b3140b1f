/*
 * Runs the device connection tab. The user enters host, port, user name and password, and can also
 * pick a stored private key file with a passphrase. From there the user can connect, see the
 * device information read from the device, reboot it, or open package management. Connection state
 * changes, key list updates and device info updates arrive through MessageService callbacks
 * registered in the constructor, and these switch input fields and buttons on or off. Every input
 * change ends in check_connect_enabled, which alone decides the connect and disconnect buttons.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.RuntimeDeployTool;
    using PELTELOR.ElreVia.RuntimeDeployTool.Data;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;
    using Renci.SshNet;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// User interface to edit communication tab.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_control_sl.chm::/_rtsl_dlg_deploy_communication.html")]
    public class MainEditorTab_Communication : System.Windows.Forms.UserControl
    {
        #region member variables

        /// <summary>
        /// Owning editor instance. Only its MatchingProducts are read here, and they are passed to
        /// the device reboot; other editor calls use static MainEditor members.
        /// </summary>
        MainEditor mainEditor;

        #endregion

        /// <summary>
        /// Position of the selected entry in cb_sshkey. It equals the position in
        /// OptionControl.Login_KeyFileNames because the list is filled in that order. -1 means no
        /// key is selected, which blocks key-based connecting.
        /// </summary>
        private int sshkeyIndex = -1;

        #region constructors and destructor

        /// <summary>
        /// Create the object that manages the <see cref="UserControl"/> in which you can edit communication.
        /// </summary>
        public MainEditorTab_Communication(MainEditor mainEditor)
        {
            // Controls must exist before the callbacks and text assignments below touch them.
            InitializeComponent();

            this.mainEditor = mainEditor;

            // Three handlers share one connection event: they set which inputs are enabled, set
            // the status text, and clear stale device values after a disconnect.
            MessageService.OnConnectedChanged(RefreshElementsEnabled);
            MessageService.OnConnectedChanged(RefreshConnectedText);
            MessageService.OnConnectedChanged(ClearDeviceInfoOnDisconnect);
            MessageService.OnSshKeysUpdated(RefreshSshKeys);
            MessageService.OnDeviceInfoUpdated(DeviceInfoUpdated);

            // Setting the host and user name texts fires their TextChanged handlers, so the
            // connect button is already evaluated against the stored values.
            tb_ipaddress.Text = DeviceManager.Host;
            tb_username.Text = DeviceManager.Username;
            num_port.Text = DeviceManager.Port.ToString();

            // Fills the key list and takes sshkeyIndex from the combo box selection.
            RefreshSshKeys();
            // The key and device info groups start collapsed; only the login group is open.
            egb_key_based.Collapsed = true;
            egb_dev_info.Collapsed = true;
        }

        #endregion
        #region private helper funcs

        private void ClearDeviceInfoOnDisconnect(bool connected)
        {
            // A connect event leaves the fields untouched; DisplayDeviceInfo fills them after
            // reading succeeds.
            if (connected)
                return;

            ClearDeviceInfo();
        }

        private void RefreshSshKeys()
        {

            // Clearing the items drops the selection, so after a refresh SelectedIndex is -1.
            // OnSshKeyIndexChanged then resets sshkeyIndex, which keeps key-based connecting
            // disabled until a key is chosen again. Only file names are listed; the full paths
            // stay in OptionControl.
            cb_sshkey.Items.Clear();
            foreach (string keyFile in OptionControl.Login_KeyFileNames)
            {
                var fileName = Path.GetFileName(keyFile);
                cb_sshkey.Items.Add(fileName);
            }
            OnSshKeyIndexChanged();
        }

        public void RefreshConnectedText(bool isConnected)
        {
            if (isConnected)
            {
                tb_Status.Text = Resources.Info_IsConnected;
            }
            else
            {
                tb_Status.Text = Resources.Info_IsNotConnected;
            }
        }

        private void RefreshElementsEnabled(bool isConnected)
        {
            // always disable/enable bt_connect at once
            this.check_connect_enabled();

            // disable user input if we're connected and vice versa
            if (isConnected)
            {
                // While connected, connection parameters and key choice cannot be edited, and
                // reboot becomes usable.
                tb_ipaddress.Enabled = false;
                tb_username.Enabled = false;
                tb_password.Enabled = false;
                num_port.Enabled = false;
                bt_scan.Enabled = false;
                tb_passphrase.Enabled = false;
                cb_sshkey.Enabled = false;
                btn_add_keyfile.Enabled = false;
                cb_keybased.Enabled = false;
                bt_reboot.Enabled = true;
            }
            else
            {
                tb_ipaddress.Enabled = true;
                tb_username.Enabled = true;
                tb_password.Enabled = true;
                num_port.Enabled = true;
                bt_scan.Enabled = true;
                tb_passphrase.Enabled = true;
                cb_sshkey.Enabled = true;
                btn_add_keyfile.Enabled = true;
                cb_keybased.Enabled = true;
                bt_reboot.Enabled = false;
                // Package management is switched off on disconnect but never switched on here;
                // DeviceInfoUpdated enables it once device info arrives while connected.
                bt_PackageManagement.Enabled = false;
            }
        }

        private void DeviceInfoUpdated(DeviceInfo deviceInfo)
        {
            // The button is enabled only when connected and exactly one package manager is
            // reported that supports the dialog. A null list gives null, which is not equal to 1,
            // so the button stays disabled, as it does for two managers.
            if (DeviceManager.IsConnected && deviceInfo.PackageManagers?.Count == 1
                && deviceInfo.PackageManagers[0].SupportPackageManagementDialog)
            {
                bt_PackageManagement.Enabled = true;
            }
            else
            {
                bt_PackageManagement.Enabled = false;
            }
        }

        private void bt_scan_Click(object sender, EventArgs e)
        {
            ScanDialog dlg = new ScanDialog(Resources.ScanDialog_Title);
            // Only an OK result overwrites the host field; the resulting TextChanged then
            // reevaluates the connect button.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                tb_ipaddress.Text = dlg.SelectedIPAddress;
            }
        }

        /// <summary>
        /// Enables button for connection if connection isn't already established and address, username
        /// and password are present.
        /// </summary>
        private void check_connect_enabled()
        {
            if (DeviceManager.IsConnected)
            {
                bt_connect.Enabled = false;
                bt_disconnect.Enabled = true;
            }
            else
            {
                // Host, user name and password must all be non-empty, in key-based mode as well.
                // Example: host and user filled but password empty gives disabled. With all three
                // filled, key-based checked and sshkeyIndex -1, the button also stays disabled.
                this.bt_connect.Enabled = !string.IsNullOrEmpty(this.tb_ipaddress.Text) && !string.IsNullOrEmpty(this.tb_username.Text) && !string.IsNullOrEmpty(this.tb_password.Text);
                if (cb_keybased.Checked)
                {
                    this.bt_connect.Enabled = this.bt_connect.Enabled && !(sshkeyIndex == -1);
                }
                this.bt_disconnect.Enabled = false;
            }            
        }
        #endregion

        #region UI eventhandling

        /// <summary>
        /// Attempts to connect and triggers reading the device information.
        /// </summary>
        private void bt_connect_Click(object sender, EventArgs e)
        {
            this.connect();
        }

        private void connect()
        {
            // StartLengthyOperation is paired with FinishLengthyOperation in the finally block, so
            // every exit ends it, including the early return on a bad key.
            MainEditor.StartLengthyOperation();
            MainEditor.NextTask(Resources.Task_Connecting);

            try
            {
                // Stays null for password-only login.
                PrivateKeyFile keyfile = null;
                if (cb_keybased.Checked)
                {
                    try
                    {
                        // Any exception while loading the key file leads to a warning and a return
                        // before any connection attempt.
                        keyfile = new PrivateKeyFile(OptionControl.Login_KeyFileNames[sshkeyIndex], this.tb_passphrase.Text);
                    }
                    catch (Exception)
                    {
                        GeneralUtils.ShowWarningMessage(Resources.Warning_InvalidKeyTitle, Resources.Warning_InvalidKeyMessage, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // The port comes from the NumericUpDown decimal, which the control limits to 0 to
                // 65535. When Connect returns false, nothing further happens here.
                if (DeviceManager.Connect(this.tb_ipaddress.Text, (int)this.num_port.Value, this.tb_username.Text, this.tb_password.Text, keyfile))
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Connection_Successful, DeviceManager.Host), Severity.Information);
                    // IsConnected is checked again after reading, because the result decides which
                    // error is shown. Only a successful read with a live connection keeps the
                    // session open.
                    if (DeviceManager.ReadDeviceInfo() && DeviceManager.IsConnected)
                    {
                        DisplayDeviceInfo();
                        UpdateMessage.ShowMessage(Resources.Info_FinishedReadingDeviceInfo, Severity.Information);
                        return;
                    }
                    else if (DeviceManager.IsConnected)
                    {
                        UpdateMessage.ShowMessage(Resources.Error_ErrorReadingDeviceInfo, Severity.Error);
                    }
                    else
                    {
                        UpdateMessage.ShowMessage(Resources.Error_ErrorReadingDeviceInfoConnectionLost, Severity.Error);
                    }
                    // A connection whose device info could not be read is closed again.
                    DeviceManager.Disconnect();
                }
            }
            finally
            {
                MainEditor.FinishLengthyOperation();
            }
        }

        private void DisplayDeviceInfo()
        {
            DeviceInfo info = DeviceManager.DeviceInfo;
            // Reads the architecture through DeviceManager.DeviceInfo again rather than through
            // info; the other values come from info.
            val_device_arch.Text = DeviceUtils.ArchToString(DeviceManager.DeviceInfo.DeviceArch);
            val_dist.Text = info.Distribution;
            val_version.Text = info.DistVersion;
            val_python.Text = info.HasPython ? Resources.Text_Yes : Resources.Text_No;
            val_api.Text = info.TheVersion;
            // Package managers are shown as comma-separated display names, and as an empty text
            // when the list is null.
            val_pckg_mgr.Text = info.PackageManagers == null ? "" : string.Join(", ", info.PackageManagers.Select(mgr => mgr.DisplayName));
            val_engine.Text = DeviceUtils.ContainerEngineToString(info.ContainerEngine);
            val_init.Text = string.Join(", ", info.InitProcesses?.Select(prc => GeneralUtils.GetInitProcessDisplayName(prc)));
            val_container_arch.Text = DeviceUtils.ArchToString(info.ContainerArch);
            val_loaders.Text = string.Join(", ", info.UserlandArchs?.Select(arch => DeviceUtils.ArchToString(arch)));
        }

        private void ClearDeviceInfo()
        {
            // Resets each value label that DisplayDeviceInfo fills.
            val_device_arch.Text = "";
            val_dist.Text = "";
            val_version.Text = "";
            val_python.Text = "";
            val_api.Text = "";
            val_pckg_mgr.Text = "";
            val_engine.Text = "";
            val_init.Text = "";
            val_container_arch.Text = "";
            val_loaders.Text = "";
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        private void bt_disconnect_Click(object sender, EventArgs e)
        {
            DeviceManager.Disconnect();
        }

        /// <summary>
        /// Eventhandling if 'Enter'-key is pressed and activates connecting.
        /// </summary>
        private void tb_password_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the password box connects only while the button is enabled, so the same
            // preconditions apply as for a click.
            if (this.bt_connect.Enabled && e.KeyCode == Keys.Enter)
            {
                this.bt_connect_Click(null, null);
            }
        }

        private void tb_ipaddress_TextChanged(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void num_port_ValueChanged(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void tb_password_TextChanged(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void btn_choose_keyfile_Click(object sender, EventArgs e)
        {
            OpenKeyFileDialog();
        }

        /// <summary>
        /// Opens the standard command window for handling keyfiles
        /// </summary>
        private void OpenKeyFileDialog()
        {
            // Looks up a command by a fixed identifier and runs it with the option editor's Guid
            // as its argument. If the command is missing or is not an IStandardCommand, nothing
            // happens.
            IStandardCommand cmd = APEnvironment.Engine.CommandManager.GetCommand(new Guid("{3E80809E-1BBE-4f49-8667-74991E16FE82}")) as IStandardCommand;
            if(cmd != null)
            {
                cmd.ExecuteBatch(new string[] {OptionEditor.Guid.ToString()});
            }
        }

        private void tb_passphrase_TextChanged_1(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void tb_keyfile_TextChanged(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void cb_sshkey_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            OnSshKeyIndexChanged();
        }

        private void OnSshKeyIndexChanged()
        {
            // Called after both a user selection and a list refresh, so sshkeyIndex follows the
            // combo box in both cases.
            sshkeyIndex = cb_sshkey.SelectedIndex;
            this.check_connect_enabled();
        }

        /// <summary>
        /// Shows Confirmation Dialog and reboots the device if confirmed
        /// </summary>
        private void bt_reboot_Click(object sender, EventArgs e)
        {
            // Ignores clicks while another asynchronous operation is running; this handler sets
            // the flag itself around the reboot call.
            if (MainEditor.AsyncInProgress)
                return;

            if (GeneralUtils.ShowWarningMessage(Resources.Warning_RebootTitle, Resources.Warning_RebootMessage,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                return;
            
            MainEditor.AsyncInProgress = true;
            MainEditor.StartLengthyOperation();
            // Passes the owning editor's matching products to the reboot. The call runs
            // synchronously between setting and resetting the flag.
            DeviceManager.RebootDevice(mainEditor.MatchingProducts);
            MainEditor.FinishLengthyOperation();
            MainEditor.AsyncInProgress = false;
        }

        private void cb_keybased_CheckedChanged(object sender, EventArgs e)
        {
            this.check_connect_enabled();
        }

        private void bt_PackageManagement_Click(object sender, EventArgs e)
        {
            // Repeats the condition from DeviceInfoUpdated, so the dialog opens only for a single
            // package manager that supports it.
            if (DeviceManager.DeviceInfo.PackageManagers?.Count == 1 && DeviceManager.DeviceInfo.PackageManagers[0].SupportPackageManagementDialog)
            {
                PackageMgmtDialog pckgMgmtDialog = new PackageMgmtDialog(DeviceManager.DeviceInfo.PackageManagers[0]);
                pckgMgmtDialog.ShowDialog();
            }
        }
        #endregion      

        #region designer

        private System.ComponentModel.IContainer components;
        private ExpandableGroupBox egb_login;
        private System.Windows.Forms.Button bt_scan;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_password;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_username;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button bt_disconnect;
        private System.Windows.Forms.Button bt_connect;
        private System.Windows.Forms.NumericUpDown num_port;
        private System.Windows.Forms.TextBox tb_ipaddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private ExpandableGroupBox egb_key_based;
        /// <summary>
        /// Read-only status text written by RefreshConnectedText.
        /// </summary>
        private System.Windows.Forms.TextBox tb_Status;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lb_keyfile;
        private System.Windows.Forms.Button btn_add_keyfile;
        private System.Windows.Forms.TextBox tb_passphrase;
        private System.Windows.Forms.Label lb_passphrase;
        private System.Windows.Forms.ComboBox cb_sshkey;
        private ExpandableGroupBox egb_dev_info;
        private System.Windows.Forms.Label val_dist;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label val_device_arch;
        private System.Windows.Forms.Label lb_arch;
        private System.Windows.Forms.Label val_api;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label val_python;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label val_init;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label val_engine;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label val_pckg_mgr;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label val_version;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label val_container_arch;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label val_loaders;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// When checked, connect loads the selected private key file and passes it to
        /// DeviceManager.Connect together with the password.
        /// </summary>
        private System.Windows.Forms.CheckBox cb_keybased;
        private System.Windows.Forms.Button bt_reboot;
        private System.Windows.Forms.Button bt_PackageManagement;
        private System.Windows.Forms.Panel panel_dev_info;
        private System.Windows.Forms.Panel panel_login;
        private System.Windows.Forms.Panel panel_key_based;

        /// <summary>
        /// Releases the component container, which holds the error provider, then disposes the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three stacked panels, for login, key-based login and device info, each holding an
        /// expandable group box. Each input's change event is wired to a handler that reevaluates
        /// the connect button, and the user name box shares the IP address handler. The port box
        /// allows 0 to 65535 and starts at 22. Layout is suspended while controls are added and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditorTab_Communication));
            this.egb_login = new ExpandableGroupBox();
            this.tb_Status = new System.Windows.Forms.TextBox();
            this.tb_ipaddress = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.bt_disconnect = new System.Windows.Forms.Button();
            this.num_port = new System.Windows.Forms.NumericUpDown();
            this.bt_connect = new System.Windows.Forms.Button();
            this.bt_scan = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_password = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_username = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.egb_key_based = new ExpandableGroupBox();
            this.cb_keybased = new System.Windows.Forms.CheckBox();
            this.cb_sshkey = new System.Windows.Forms.ComboBox();
            this.lb_passphrase = new System.Windows.Forms.Label();
            this.tb_passphrase = new System.Windows.Forms.TextBox();
            this.btn_add_keyfile = new System.Windows.Forms.Button();
            this.lb_keyfile = new System.Windows.Forms.Label();
            this.egb_dev_info = new ExpandableGroupBox();
            this.bt_PackageManagement = new System.Windows.Forms.Button();
            this.bt_reboot = new System.Windows.Forms.Button();
            this.val_container_arch = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.val_loaders = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.val_api = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.val_python = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.val_init = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.val_engine = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.val_pckg_mgr = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.val_version = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.val_dist = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.val_device_arch = new System.Windows.Forms.Label();
            this.lb_arch = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel_login = new System.Windows.Forms.Panel();
            this.panel_key_based = new System.Windows.Forms.Panel();
            this.panel_dev_info = new System.Windows.Forms.Panel();
            this.egb_login.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_port)).BeginInit();
            this.egb_key_based.SuspendLayout();
            this.egb_dev_info.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.panel_login.SuspendLayout();
            this.panel_key_based.SuspendLayout();
            this.panel_dev_info.SuspendLayout();
            this.SuspendLayout();
            // 
            // egb_login
            // 
            this.egb_login.BackColor = System.Drawing.Color.Transparent;
            this.egb_login.Controls.Add(this.tb_Status);
            this.egb_login.Controls.Add(this.tb_ipaddress);
            this.egb_login.Controls.Add(this.label2);
            this.egb_login.Controls.Add(this.label1);
            this.egb_login.Controls.Add(this.bt_disconnect);
            this.egb_login.Controls.Add(this.num_port);
            this.egb_login.Controls.Add(this.bt_connect);
            this.egb_login.Controls.Add(this.bt_scan);
            this.egb_login.Controls.Add(this.label3);
            this.egb_login.Controls.Add(this.tb_password);
            this.egb_login.Controls.Add(this.label4);
            this.egb_login.Controls.Add(this.tb_username);
            this.egb_login.Controls.Add(this.label5);
            this.egb_login.ExpandedHeight = 132;
            resources.ApplyResources(this.egb_login, "egb_login");
            this.egb_login.HeaderTooltip = null;
            this.egb_login.Name = "egb_login";
            // 
            // tb_Status
            // 
            this.tb_Status.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tb_Status.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.tb_Status, "tb_Status");
            this.tb_Status.Name = "tb_Status";
            this.tb_Status.ReadOnly = true;
            // 
            // tb_ipaddress
            // 
            resources.ApplyResources(this.tb_ipaddress, "tb_ipaddress");
            this.tb_ipaddress.Name = "tb_ipaddress";
            this.tb_ipaddress.TextChanged += new System.EventHandler(this.tb_ipaddress_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // bt_disconnect
            // 
            resources.ApplyResources(this.bt_disconnect, "bt_disconnect");
            this.bt_disconnect.Name = "bt_disconnect";
            this.bt_disconnect.UseVisualStyleBackColor = true;
            this.bt_disconnect.Click += new System.EventHandler(this.bt_disconnect_Click);
            // 
            // num_port
            // 
            resources.ApplyResources(this.num_port, "num_port");
            this.num_port.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.num_port.Name = "num_port";
            this.num_port.Value = new decimal(new int[] { 22, 0, 0, 0 });
            this.num_port.ValueChanged += new System.EventHandler(this.num_port_ValueChanged);
            // 
            // bt_connect
            // 
            resources.ApplyResources(this.bt_connect, "bt_connect");
            this.bt_connect.Name = "bt_connect";
            this.bt_connect.UseVisualStyleBackColor = true;
            this.bt_connect.Click += new System.EventHandler(this.bt_connect_Click);
            // 
            // bt_scan
            // 
            resources.ApplyResources(this.bt_scan, "bt_scan");
            this.bt_scan.Name = "bt_scan";
            this.bt_scan.UseVisualStyleBackColor = true;
            this.bt_scan.Click += new System.EventHandler(this.bt_scan_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tb_password
            // 
            resources.ApplyResources(this.tb_password, "tb_password");
            this.tb_password.Name = "tb_password";
            this.tb_password.UseSystemPasswordChar = true;
            this.tb_password.TextChanged += new System.EventHandler(this.tb_password_TextChanged);
            this.tb_password.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_password_KeyUp);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tb_username
            // 
            resources.ApplyResources(this.tb_username, "tb_username");
            this.tb_username.Name = "tb_username";
            this.tb_username.TextChanged += new System.EventHandler(this.tb_ipaddress_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // egb_key_based
            // 
            this.egb_key_based.BackColor = System.Drawing.Color.Transparent;
            this.egb_key_based.Collapsible = true;
            this.egb_key_based.Controls.Add(this.cb_keybased);
            this.egb_key_based.Controls.Add(this.cb_sshkey);
            this.egb_key_based.Controls.Add(this.lb_passphrase);
            this.egb_key_based.Controls.Add(this.tb_passphrase);
            this.egb_key_based.Controls.Add(this.btn_add_keyfile);
            this.egb_key_based.Controls.Add(this.lb_keyfile);
            this.egb_key_based.ExpandedHeight = 98;
            resources.ApplyResources(this.egb_key_based, "egb_key_based");
            this.egb_key_based.HeaderTooltip = null;
            this.egb_key_based.Name = "egb_key_based";
            // 
            // cb_keybased
            // 
            resources.ApplyResources(this.cb_keybased, "cb_keybased");
            this.cb_keybased.Name = "cb_keybased";
            this.cb_keybased.UseVisualStyleBackColor = true;
            this.cb_keybased.CheckedChanged += new System.EventHandler(this.cb_keybased_CheckedChanged);
            // 
            // cb_sshkey
            // 
            this.cb_sshkey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_sshkey.FormattingEnabled = true;
            resources.ApplyResources(this.cb_sshkey, "cb_sshkey");
            this.cb_sshkey.Name = "cb_sshkey";
            this.cb_sshkey.SelectedIndexChanged += new System.EventHandler(this.cb_sshkey_SelectedIndexChanged_1);
            // 
            // lb_passphrase
            // 
            resources.ApplyResources(this.lb_passphrase, "lb_passphrase");
            this.lb_passphrase.Name = "lb_passphrase";
            // 
            // tb_passphrase
            // 
            resources.ApplyResources(this.tb_passphrase, "tb_passphrase");
            this.tb_passphrase.Name = "tb_passphrase";
            this.tb_passphrase.UseSystemPasswordChar = true;
            this.tb_passphrase.TextChanged += new System.EventHandler(this.tb_passphrase_TextChanged_1);
            // 
            // btn_add_keyfile
            // 
            resources.ApplyResources(this.btn_add_keyfile, "btn_add_keyfile");
            this.btn_add_keyfile.Name = "btn_add_keyfile";
            this.btn_add_keyfile.UseVisualStyleBackColor = true;
            this.btn_add_keyfile.Click += new System.EventHandler(this.btn_choose_keyfile_Click);
            // 
            // lb_keyfile
            // 
            resources.ApplyResources(this.lb_keyfile, "lb_keyfile");
            this.lb_keyfile.Name = "lb_keyfile";
            // 
            // egb_dev_info
            // 
            this.egb_dev_info.BackColor = System.Drawing.Color.Transparent;
            this.egb_dev_info.Collapsible = true;
            this.egb_dev_info.Controls.Add(this.bt_PackageManagement);
            this.egb_dev_info.Controls.Add(this.bt_reboot);
            this.egb_dev_info.Controls.Add(this.val_container_arch);
            this.egb_dev_info.Controls.Add(this.label9);
            this.egb_dev_info.Controls.Add(this.val_loaders);
            this.egb_dev_info.Controls.Add(this.label6);
            this.egb_dev_info.Controls.Add(this.val_api);
            this.egb_dev_info.Controls.Add(this.label20);
            this.egb_dev_info.Controls.Add(this.val_python);
            this.egb_dev_info.Controls.Add(this.label18);
            this.egb_dev_info.Controls.Add(this.val_init);
            this.egb_dev_info.Controls.Add(this.label16);
            this.egb_dev_info.Controls.Add(this.val_engine);
            this.egb_dev_info.Controls.Add(this.label14);
            this.egb_dev_info.Controls.Add(this.val_pckg_mgr);
            this.egb_dev_info.Controls.Add(this.label12);
            this.egb_dev_info.Controls.Add(this.val_version);
            this.egb_dev_info.Controls.Add(this.label10);
            this.egb_dev_info.Controls.Add(this.val_dist);
            this.egb_dev_info.Controls.Add(this.label8);
            this.egb_dev_info.Controls.Add(this.val_device_arch);
            this.egb_dev_info.Controls.Add(this.lb_arch);
            this.egb_dev_info.ExpandedHeight = 115;
            resources.ApplyResources(this.egb_dev_info, "egb_dev_info");
            this.egb_dev_info.HeaderTooltip = null;
            this.egb_dev_info.Name = "egb_dev_info";
            // 
            // bt_PackageManagement
            // 
            resources.ApplyResources(this.bt_PackageManagement, "bt_PackageManagement");
            this.bt_PackageManagement.Name = "bt_PackageManagement";
            this.bt_PackageManagement.UseVisualStyleBackColor = true;
            this.bt_PackageManagement.Click += new System.EventHandler(this.bt_PackageManagement_Click);
            // 
            // bt_reboot
            // 
            resources.ApplyResources(this.bt_reboot, "bt_reboot");
            this.bt_reboot.Name = "bt_reboot";
            this.bt_reboot.UseVisualStyleBackColor = true;
            this.bt_reboot.Click += new System.EventHandler(this.bt_reboot_Click);
            // 
            // val_container_arch
            // 
            resources.ApplyResources(this.val_container_arch, "val_container_arch");
            this.val_container_arch.Name = "val_container_arch";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // val_loaders
            // 
            resources.ApplyResources(this.val_loaders, "val_loaders");
            this.val_loaders.Name = "val_loaders";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // val_api
            // 
            resources.ApplyResources(this.val_api, "val_api");
            this.val_api.Name = "val_api";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // val_python
            // 
            resources.ApplyResources(this.val_python, "val_python");
            this.val_python.Name = "val_python";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // val_init
            // 
            resources.ApplyResources(this.val_init, "val_init");
            this.val_init.Name = "val_init";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // val_engine
            // 
            resources.ApplyResources(this.val_engine, "val_engine");
            this.val_engine.Name = "val_engine";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // val_pckg_mgr
            // 
            resources.ApplyResources(this.val_pckg_mgr, "val_pckg_mgr");
            this.val_pckg_mgr.Name = "val_pckg_mgr";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // val_version
            // 
            resources.ApplyResources(this.val_version, "val_version");
            this.val_version.Name = "val_version";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // val_dist
            // 
            resources.ApplyResources(this.val_dist, "val_dist");
            this.val_dist.Name = "val_dist";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // val_device_arch
            // 
            resources.ApplyResources(this.val_device_arch, "val_device_arch");
            this.val_device_arch.Name = "val_device_arch";
            // 
            // lb_arch
            // 
            resources.ApplyResources(this.lb_arch, "lb_arch");
            this.lb_arch.Name = "lb_arch";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // panel_login
            // 
            resources.ApplyResources(this.panel_login, "panel_login");
            this.panel_login.Controls.Add(this.egb_login);
            this.panel_login.Name = "panel_login";
            // 
            // panel_key_based
            // 
            resources.ApplyResources(this.panel_key_based, "panel_key_based");
            this.panel_key_based.Controls.Add(this.egb_key_based);
            this.panel_key_based.Name = "panel_key_based";
            // 
            // panel_dev_info
            // 
            resources.ApplyResources(this.panel_dev_info, "panel_dev_info");
            this.panel_dev_info.Controls.Add(this.egb_dev_info);
            this.panel_dev_info.Name = "panel_dev_info";
            // 
            // MainEditorTab_Communication
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel_dev_info);
            this.Controls.Add(this.panel_key_based);
            this.Controls.Add(this.panel_login);
            this.Name = "MainEditorTab_Communication";
            this.egb_login.ResumeLayout(false);
            this.egb_login.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_port)).EndInit();
            this.egb_key_based.ResumeLayout(false);
            this.egb_key_based.PerformLayout();
            this.egb_dev_info.ResumeLayout(false);
            this.egb_dev_info.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.panel_login.ResumeLayout(false);
            this.panel_key_based.ResumeLayout(false);
            this.panel_dev_info.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
