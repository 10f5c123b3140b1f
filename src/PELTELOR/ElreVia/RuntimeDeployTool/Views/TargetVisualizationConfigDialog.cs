/*
 * Edits the user name, password, target host and application name used to reach a target
 * visualization, or lets the user defer them with a request-on-start checkbox. Every text or
 * checkbox change runs validate, which enables or disables the inputs and the Apply button and
 * marks missing fields. Callers may fill the fields with SetExistingSettings before showing the
 * dialog. Apply copies the fields into Settings and the checkbox into MetaSettings, then closes
 * with OK. Password edits are tracked against the value first loaded, so callers can tell whether
 * it changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    /// <summary>
    /// Links the dialog to a topic in the online help file.
    /// </summary>
    [AssociatedOnlineHelpTopicAttribute("elrevia_control_sl.chm::/_rtsl_dlg_tv_configuration.html")]
    public class TargetVisualizationConfigDialog : Form
    {
        private IContainer components;
        private ErrorProvider errorProvider_Password;
        private ErrorProvider errorProvider_Username;
        private ErrorProvider errorProvider_Targetname;
        private ErrorProvider errorProvider_Application;
        private FlowLayoutPanel flowLayoutPanel1;
        private ExpandableGroupBox gb_Communication;
        private CheckBox cb_requestOnStart;
        private TextBox tb_Application;
        private Label label_ApplicationName;
        private TextBox tb_TargetName;
        private Label label_Targetname;
        private TextBox tb_ElreviaPassword;
        private TextBox tb_ElreviaUser;
        private Label label_ElreviaPassword;
        private Label label_ElreviaUser;
        private Button btn_Apply;
        private Button btn_Cancel;

        /// <summary>
        /// Password passed to SetExistingSettings; empty when none was given, so any typed password
        /// then counts as modified.
        /// </summary>
        private string initialPassword { get; set; } = "";
        /// <summary>
        /// Written only by Apply; callers read these after the dialog returns OK.
        /// </summary>
        public TargetVisuSettings Settings = new TargetVisuSettings();
        public TargetVisuMetaSettings MetaSettings = new TargetVisuMetaSettings();

        public TargetVisualizationConfigDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// initialPassword must be set before the password box is filled, because filling it fires
        /// TextChanged, which compares against initialPassword; in this order HasModifiedPassword
        /// ends up false. Each assignment also runs validate without the init flag, and the final
        /// validate(true) lets complete settings clear the checkbox.
        /// </summary>
        public void SetExistingSettings(TargetVisuSettings settings)
        {
            // initial values
            this.initialPassword = settings.ElreviaPassword;
            tb_ElreviaUser.Text = settings.ElreviaUser;
            tb_ElreviaPassword.Text = settings.ElreviaPassword;
            tb_TargetName.Text = settings.HostName;
            tb_Application.Text = settings.ApplicationName;
            this.validate(true);
        }

        private void TargetVisualizationConfigDialog_Load(object sender, EventArgs e)
        {
            this.validate(false);
        }

        private void Container_Paint(object sender, PaintEventArgs e)
        {

        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Recomputes the whole dialog state from the current field contents, so any event can call
        /// it in any order.
        /// </summary>
        private void validate(bool isInit = false)
        {
            this.errorProvider_Password.SetError(tb_ElreviaPassword, "");
            this.errorProvider_Application.SetError(tb_Application, "");
            this.errorProvider_Targetname.SetError(tb_TargetName, "");
            this.errorProvider_Username.SetError(tb_ElreviaUser, "");
            // True only when all four boxes contain text.
            bool valid_all_filled = tb_ElreviaPassword.Text.Length > 0
                    && tb_ElreviaUser.Text.Length > 0
                    && tb_Application.Text.Length > 0
                    && tb_TargetName.Text.Length > 0;
            // True when at least one box contains text; together with the flag above it detects a
            // partly filled form.
            bool some_users_deleted = tb_ElreviaPassword.Text.Length > 0
                    || tb_ElreviaUser.Text.Length > 0
                    || tb_Application.Text.Length > 0
                    || tb_TargetName.Text.Length > 0;

            // Only during initialisation do complete stored settings switch off request-on-start,
            // which the designer leaves checked; unchecking fires CheckedChanged, which runs
            // validate again before this call continues.
            if (isInit && valid_all_filled)
            {
                cb_requestOnStart.Checked = false;
            }

            // With request-on-start checked the values are asked for later, so the boxes are
            // locked and Apply is allowed whatever they contain.
            tb_ElreviaPassword.Enabled = !cb_requestOnStart.Checked;
            tb_ElreviaUser.Enabled = !cb_requestOnStart.Checked;
            tb_Application.Enabled = !cb_requestOnStart.Checked;
            tb_TargetName.Enabled = !cb_requestOnStart.Checked;

            if (cb_requestOnStart.Checked)
            {
                btn_Apply.Enabled = true;
                return;
            }
            btn_Apply.Enabled = valid_all_filled;

            // Errors appear only for a partly filled form: with only the user name entered, the
            // other three boxes get the message, while four empty boxes show none but still keep
            // Apply disabled.
            if (!valid_all_filled && some_users_deleted)
            {
                if (tb_ElreviaPassword.Text.Length == 0)
                {
                    this.errorProvider_Password.SetError(tb_ElreviaPassword, Resources.Error_ConfigureRTVSpecifyAll);
                }
                if (tb_ElreviaUser.Text.Length == 0)
                {
                    this.errorProvider_Username.SetError(tb_ElreviaUser, Resources.Error_ConfigureRTVSpecifyAll);
                }
                if (tb_Application.Text.Length == 0)
                {
                    this.errorProvider_Application.SetError(tb_Application, Resources.Error_ConfigureRTVSpecifyAll);
                }
                if (tb_TargetName.Text.Length == 0)
                {
                    this.errorProvider_Targetname.SetError(tb_TargetName, Resources.Error_ConfigureRTVSpecifyAll);
                }
            }
        }

        private void tb_ElreviaUser_TextChanged(object sender, EventArgs e)
        {
            validate();
        }

        private void tb_TargetName_TextChanged(object sender, EventArgs e)
        {
            validate();
        }

        private void tb_ElreviaPassword_TextChanged(object sender, EventArgs e)
        {
            validate();
            // Compared against the password first loaded, so typing a value and then restoring the
            // original sets the flag back to false.
            this.MetaSettings.HasModifiedPassword = (sender as TextBox).Text != this.initialPassword;
        }

        private void tb_Application_TextChanged(object sender, EventArgs e)
        {
            validate();
        }

        private void cb_requestOnStart_CheckedChanged(object sender, EventArgs e)
        {
            validate();
        }

        private void btn_Cancel_Click_1(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btn_Apply_Click_1(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Text is copied even when request-on-start is checked and the boxes are disabled, so
        /// Settings then holds whatever the boxes last showed.
        /// </summary>
        private void Apply()
        {
            Settings.ElreviaUser = tb_ElreviaUser.Text;
            Settings.ElreviaPassword = tb_ElreviaPassword.Text;
            Settings.HostName = tb_TargetName.Text;
            Settings.ApplicationName = tb_Application.Text;
            MetaSettings.RequestOnStart = cb_requestOnStart.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Releases the four error providers, which were created inside the components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TargetVisualizationConfigDialog));
            this.errorProvider_Password = new ErrorProvider(this.components);
            this.errorProvider_Username = new ErrorProvider(this.components);
            this.errorProvider_Targetname = new ErrorProvider(this.components);
            this.errorProvider_Application = new ErrorProvider(this.components);
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.gb_Communication = new ExpandableGroupBox();
            this.cb_requestOnStart = new CheckBox();
            this.tb_Application = new TextBox();
            this.label_ApplicationName = new Label();
            this.tb_TargetName = new TextBox();
            this.label_Targetname = new Label();
            this.tb_ElreviaPassword = new TextBox();
            this.tb_ElreviaUser = new TextBox();
            this.label_ElreviaPassword = new Label();
            this.label_ElreviaUser = new Label();
            this.btn_Apply = new Button();
            this.btn_Cancel = new Button();
            ((ISupportInitialize)this.errorProvider_Password).BeginInit();
            ((ISupportInitialize)this.errorProvider_Username).BeginInit();
            ((ISupportInitialize)this.errorProvider_Targetname).BeginInit();
            ((ISupportInitialize)this.errorProvider_Application).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.gb_Communication.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorProvider_Password
            // 
            this.errorProvider_Password.ContainerControl = this;
            // 
            // errorProvider_Username
            // 
            this.errorProvider_Username.ContainerControl = this;
            // 
            // errorProvider_Targetname
            // 
            this.errorProvider_Targetname.ContainerControl = this;
            // 
            // errorProvider_Application
            // 
            this.errorProvider_Application.ContainerControl = this;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.gb_Communication);
            this.flowLayoutPanel1.Controls.Add(this.btn_Apply);
            this.flowLayoutPanel1.Controls.Add(this.btn_Cancel);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // gb_Communication
            // 
            resources.ApplyResources(this.gb_Communication, "gb_Communication");
            this.gb_Communication.BackColor = Color.Transparent;
            this.gb_Communication.Controls.Add(this.cb_requestOnStart);
            this.gb_Communication.Controls.Add(this.tb_Application);
            this.gb_Communication.Controls.Add(this.label_ApplicationName);
            this.gb_Communication.Controls.Add(this.tb_TargetName);
            this.gb_Communication.Controls.Add(this.label_Targetname);
            this.gb_Communication.Controls.Add(this.tb_ElreviaPassword);
            this.gb_Communication.Controls.Add(this.tb_ElreviaUser);
            this.gb_Communication.Controls.Add(this.label_ElreviaPassword);
            this.gb_Communication.Controls.Add(this.label_ElreviaUser);
            this.gb_Communication.ExpandedHeight = 96;
            this.gb_Communication.HeaderTooltip = null;
            this.gb_Communication.Name = "gb_Communication";
            // 
            // cb_requestOnStart
            // 
            resources.ApplyResources(this.cb_requestOnStart, "cb_requestOnStart");
            this.cb_requestOnStart.Checked = true;
            this.cb_requestOnStart.CheckState = CheckState.Checked;
            this.cb_requestOnStart.Name = "cb_requestOnStart";
            this.cb_requestOnStart.UseVisualStyleBackColor = true;
            this.cb_requestOnStart.CheckedChanged += new EventHandler(this.cb_requestOnStart_CheckedChanged);
            // 
            // tb_Application
            // 
            resources.ApplyResources(this.tb_Application, "tb_Application");
            this.tb_Application.Name = "tb_Application";
            this.tb_Application.TextChanged += new EventHandler(this.tb_Application_TextChanged);
            // 
            // label_ApplicationName
            // 
            resources.ApplyResources(this.label_ApplicationName, "label_ApplicationName");
            this.label_ApplicationName.Name = "label_ApplicationName";
            // 
            // tb_TargetName
            // 
            resources.ApplyResources(this.tb_TargetName, "tb_TargetName");
            this.tb_TargetName.Name = "tb_TargetName";
            this.tb_TargetName.TextChanged += new EventHandler(this.tb_TargetName_TextChanged);
            // 
            // label_Targetname
            // 
            resources.ApplyResources(this.label_Targetname, "label_Targetname");
            this.label_Targetname.Name = "label_Targetname";
            // 
            // tb_ElreviaPassword
            // 
            resources.ApplyResources(this.tb_ElreviaPassword, "tb_ElreviaPassword");
            this.tb_ElreviaPassword.Name = "tb_ElreviaPassword";
            this.tb_ElreviaPassword.UseSystemPasswordChar = true;
            this.tb_ElreviaPassword.TextChanged += new EventHandler(this.tb_ElreviaPassword_TextChanged);
            // 
            // tb_ElreviaUser
            // 
            resources.ApplyResources(this.tb_ElreviaUser, "tb_ElreviaUser");
            this.tb_ElreviaUser.Name = "tb_ElreviaUser";
            this.tb_ElreviaUser.TextChanged += new EventHandler(this.tb_ElreviaUser_TextChanged);
            // 
            // label_ElreviaPassword
            // 
            resources.ApplyResources(this.label_ElreviaPassword, "label_ElreviaPassword");
            this.label_ElreviaPassword.Name = "label_ElreviaPassword";
            // 
            // label_ElreviaUser
            // 
            resources.ApplyResources(this.label_ElreviaUser, "label_ElreviaUser");
            this.label_ElreviaUser.Name = "label_ElreviaUser";
            // 
            // btn_Apply
            // 
            resources.ApplyResources(this.btn_Apply, "btn_Apply");
            this.btn_Apply.Name = "btn_Apply";
            this.btn_Apply.UseVisualStyleBackColor = true;
            this.btn_Apply.Click += new EventHandler(this.btn_Apply_Click_1);
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new EventHandler(this.btn_Cancel_Click_1);
            // 
            // TargetVisualizationConfigDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TargetVisualizationConfigDialog";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Load += new EventHandler(this.TargetVisualizationConfigDialog_Load);
            ((ISupportInitialize)this.errorProvider_Password).EndInit();
            ((ISupportInitialize)this.errorProvider_Username).EndInit();
            ((ISupportInitialize)this.errorProvider_Targetname).EndInit();
            ((ISupportInitialize)this.errorProvider_Application).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.gb_Communication.ResumeLayout(false);
            this.gb_Communication.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
