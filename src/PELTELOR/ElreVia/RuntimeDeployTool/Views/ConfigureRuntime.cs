/*
 * Shows and changes which architecture the runtime on a Raspberry Pi target is configured for. On
 * load, UpdateInformations calls GetRaspiConfiguration, which sends four SSH commands in one batch
 * and parses their standard output into the installed package version, the lscpu architecture, the
 * configured Architecture value and which dynamic loaders exist. Those results are kept in private
 * fields that decide which radio buttons are checked and enabled. The radio handlers compare the
 * selection with the stored config value to enable btChange, whose click calls DoForceArchitecture
 * and then rereads everything through UpdateInformations.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class ConfigureRuntime : Form, IHasAssociatedOnlineHelpTopic
    {
        /// <summary>
        /// The target is kept for every later SSH call. The tooltips are set after
        /// InitializeComponent because the radio buttons are created there.
        /// </summary>
        public ConfigureRuntime(TargetRaspberryPi target)
        {
            InitializeComponent();
            currenttarget = target;

            toolTip1.SetToolTip(rb_Mode_armv6l, Resources.RaspberryWizard_ToolTip_ARMv6);
            toolTip1.SetToolTip(rb_Mode_armv7l, Resources.RaspberryWizard_ToolTip_ARMv7);
            toolTip1.SetToolTip(rb_Mode_arm64, Resources.RaspberryWizard_ToolTip_ARMv8);
        }

        #region OnClick_EventHandler
        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Private_Methods
        private void SetButton(Button b, bool bEnabled, bool bVisible)
        {
            b.Enabled = bEnabled;
            b.Visible = bVisible;
        }
        private void SetRadioButton(RadioButton b, bool bChecked, bool bEnabled)
        {
            b.Enabled = bEnabled;
            b.Checked = bChecked;
        }
        #endregion

        #region Public_Methods

        /// <summary>
        /// Rereads the target and rebuilds the radio states in one of three cases: data missing,
        /// package too old, or full detection. It sets Checked on the radio buttons, which fires
        /// their CheckedChanged handlers. The bUpdating flag only blocks nested calls to this
        /// method, not those handlers.
        /// </summary>
        private void UpdateInformations()
        {
            if (bUpdating)
            {
                return;
            }

            bUpdating = true;

            errorProvider1.Clear();
            bChangesToApply = false;
            btChange.Enabled = false;

            GetRaspiConfiguration(out currentpackageversion, out currentlscpu, out currentraspiarchcfg, out dlarcharmhf, out dlarchaarch64);

            // GetRaspiConfiguration leaves the version at 0.0 and the strings empty when nothing
            // matched or an exception was swallowed. Any one of these falls back to offering only
            // armv6l.
            if (currentpackageversion == new Version() ||
                string.IsNullOrEmpty(currentlscpu) ||
                string.IsNullOrEmpty(currentraspiarchcfg))
            {
                lb_PackageVersion.Text = "";
                SetRadioButton(rb_Mode_armv6l, true, true);
                SetRadioButton(rb_Mode_armv7l, false, false);
                SetRadioButton(rb_Mode_arm64, false, false);
            }
            else if (currentpackageversion < new Version(3, 5, 14, 0))
            {
                lb_PackageVersion.Text = currentpackageversion.ToString();
                SetRadioButton(rb_Mode_armv6l, true, true);
                SetRadioButton(rb_Mode_armv7l, false, false);
                SetRadioButton(rb_Mode_arm64, false, false);
            }
            else
            {
                lb_PackageVersion.Text = currentpackageversion.ToString();

                // At most one of these is true. A config value such as "arm" leaves all three
                // unchecked.
                rb_Mode_armv6l.Checked = currentraspiarchcfg == "armv6l";
                rb_Mode_armv7l.Checked = currentraspiarchcfg == "armv7l";
                rb_Mode_arm64.Checked = currentraspiarchcfg == "aarch64";

                // lscpu could return armv6l, armv7l or aarch64, but it can be forced to eg. arm by raspi-config
                // -> so set lscpu false indipendently
                if (currentlscpu == "armv6l")
                {
                    rb_Mode_armv6l.Enabled = true;
                    rb_Mode_armv7l.Enabled = false;
                    rb_Mode_arm64.Enabled = false;
                }
                // On 32/64-bit capable CPUs the 32-bit modes need the armhf loader and arm64 needs
                // the aarch64 loader. For example, with only ld-linux-armhf.so.3 listed, armv6l
                // and armv7l are enabled and arm64 is disabled. For any other lscpu value the
                // Enabled states are left as they were.
                if ((currentlscpu == "armv7l") || (currentlscpu == "aarch64"))
                {
                    rb_Mode_armv6l.Enabled = dlarcharmhf;
                    rb_Mode_armv7l.Enabled = dlarcharmhf;
                    rb_Mode_arm64.Enabled = dlarchaarch64;
                }

                // If there was a timeout on the SSH connection with no existing defaultkey, currentraspiarchcfg is empty -> no error to show
                if ((currentraspiarchcfg == "armv6l") || (currentraspiarchcfg == "armv7l"))
                {
                    // SetError must come after the Checked assignments above, because the handlers
                    // they fire call errorProvider1.Clear() and would wipe the error.
                    if (!dlarcharmhf)
                    {
                        errorProvider1.SetError(rb_Mode_arm64, string.Format(Resources.RaspberryWizard_Error_Wrongarch, currentraspiarchcfg, "aarch64 (64 bit)"));
                    }
                }
                if (currentraspiarchcfg == "aarch64")
                {
                    if (!dlarchaarch64)
                    {
                        errorProvider1.SetError(rb_Mode_arm64, string.Format(Resources.RaspberryWizard_Error_Wrongarch, currentraspiarchcfg, "arm (32 bit)"));
                    }
                }
            }

            bUpdating = false;
        }

        /// <summary>
        /// All outputs are set to defaults first, so the caller gets 0.0, empty strings and false
        /// if the SSH batch throws. The catch keeps whatever was parsed before the failure. The
        /// commands run in the order c4, c1, c2, c3, and the parsers below read lcommands[0] to [3]
        /// by index, so that order must not change.
        /// </summary>
        public void GetRaspiConfiguration(out Version packageversion, out string lscpu_arch, out string raspi_arch_cfg, out bool dlarcharmhf, out bool dlarchaarch64)
        {
            packageversion = new Version();
            lscpu_arch = "";
            raspi_arch_cfg = "";
            dlarchaarch64 = false;
            dlarcharmhf = false;

            try
            {
                List<RemoteCommand> lcommands;
                lcommands = new List<RemoteCommand>();

                RemoteCommand c1 = new RemoteCommand();
                // Neither error output nor the exit code cancels the batch, so a failing lscpu
                // still lets the remaining commands run.
                c1.bCancelOnErrorOutput = false;
                c1.bCancelOnExitValue = false;
                c1.bSuppressErrOutput = true;
                c1.bSuppressStdOutput = true;
                c1.CmdType = ConnectionType.SSH;
                c1.Description = Resources.RemoteCommand_ReadLscpu;
                c1.ExpectedExitValue = 0;
                c1.SSHCommand = "lscpu";
                RemoteCommand c2 = new RemoteCommand();
                c2.bCancelOnErrorOutput = false;
                c2.bCancelOnExitValue = false;
                c2.CmdType = ConnectionType.SSH;
                c2.Description = Resources.RemoteCommand_ReadUserCfg;
                // Each existing user config file in the current and the legacy directory is
                // printed. If both exist, their outputs are concatenated, and the Architecture
                // parser below keeps the last value it finds.
                c2.SSHCommand = string.Format(
                "[ -f {1}{3}_User.cfg ] && ({0} cat {1}{3}_User.cfg); " +
                "[ -f {2}{3}_User.cfg ] && ({0} cat {2}{3}_User.cfg);", currenttarget.Login_Sudo, currenttarget.Cfg_Directory_Target, currenttarget.Cfg_Directory_Target_Legacy, currenttarget.Cfg_Filename);
                RemoteCommand c3 = new RemoteCommand();
                c3.bCancelOnErrorOutput = false;
                c3.bCancelOnExitValue = false;
                c3.CmdType = ConnectionType.SSH;
                c3.Description = Resources.RemoteCommand_ReadDl;
                // The shell glob lists the dynamic loaders, one path per line. The parser below
                // only looks for the substrings armhf and aarch64, and both flags may end up true.
                c3.SSHCommand = "ls /lib*/ld-linux-*";
                RemoteCommand c4 = currenttarget.SystemInformationCommand_PackageInfo;
                c4.bSuppressErrOutput = true;
                c4.bSuppressStdOutput = true;

                lcommands.Add(c4);
                lcommands.Add(c1);
                lcommands.Add(c2);
                lcommands.Add(c3);

                currenttarget.ExecuteCommands(lcommands);

                using (StringReader stringReader = new StringReader(lcommands[0].sbStdOutput.ToString()))
                {
                    string line = string.Empty;
                    do
                    {
                        line = stringReader.ReadLine();
                        if (line != null)
                        {
                            if (line.StartsWith("ii") && line.Contains("elreviacontrol"))
                            {
                                // For a line like "ii  elreviacontrol  3.5.14-1  armhf ...",
                                // splitting on spaces with empty entries removed gives field [2]
                                // "3.5.14-1", and the text before the first "-" gives "3.5.14".
                                string versionstring = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[2].Trim();
                                if (versionstring.Contains("-"))
                                {
                                    versionstring = versionstring.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                                }
                                // An unparsable string resets the version to 0.0. If several lines
                                // match, the last one decides.
                                if (!Version.TryParse(versionstring, out packageversion)) packageversion = new Version();
                            }
                        }
                    } while (line != null);
                }

                //Architecture:          aarch64
                string stdoutput1 = lcommands[1].sbStdOutput.ToString();
                lscpu_arch = "";
                using (StringReader stringReader = new StringReader(stdoutput1))
                {
                    string line = string.Empty;
                    do
                    {
                        line = stringReader.ReadLine();
                        if (line != null)
                        {
                            if (line.Contains("Architecture:"))
                            {
                                // "Architecture:          aarch64" splits at ':' into "aarch64"
                                // after trimming. The loop stops at the first match.
                                lscpu_arch = line.Split(':')[1].Trim();
                                break;
                            }
                        }
                    } while (line != null);
                }

                //[CmpRasPi]
                // SL = true
                //RunMode = SysV
                //Architecture = armv7l
                string stdoutput2 = lcommands[2].sbStdOutput.ToString();
                raspi_arch_cfg = "";
                using (StringReader stringReader = new StringReader(stdoutput2))
                {
                    string line = string.Empty;
                    bool bFound = false;
                    do
                    {
                        line = stringReader.ReadLine();
                        if (line != null)
                        {
                            // Architecture= is taken only after a [CmpRasPi] header and before the
                            // next blank line. Another header does not end the section.
                            if (line.StartsWith("[CmpRasPi]"))
                            {
                                bFound = true;
                            }
                            if (bFound == true && line.StartsWith("Architecture="))
                            {
                                // The line must start exactly with "Architecture=", so
                                // "Architecture = armv7l" with spaces is not matched.
                                // "Architecture=armv7l" yields "armv7l".
                                raspi_arch_cfg = line.Split('=')[1].Trim();
                                bFound = false;
                            }
                            if (bFound == true && string.IsNullOrWhiteSpace(line))
                            {
                                bFound = false;
                            }
                        }
                    } while (line != null);
                }

                //   /lib/ld-linux-armhf.so.3  /lib/ld-linux-aarch64.so.1
                using (StringReader stringReader = new StringReader(lcommands[3].sbStdOutput.ToString()))
                {
                    string line = string.Empty;
                    do
                    {
                        line = stringReader.ReadLine();
                        if (line != null)
                        {
                            if (line.Contains("armhf"))
                            {
                                dlarcharmhf = true;
                            }
                            if (line.Contains("aarch64"))
                            {
                                dlarchaarch64 = true;
                            }
                        }
                    } while (line != null);
                }
            }
            catch { }
        }

        /// <summary>
        /// The runtime is stopped before the edit and started after it, so it starts with the new
        /// setting. The sed replaces only lines already starting with "Architecture=", e.g.
        /// "Architecture=armv7l" becomes "Architecture=aarch64", and only in
        /// ELREVIAControl_User.cfg under Cfg_Directory_Target; a file without such a line is left
        /// unchanged.
        /// </summary>
        public void DoForceArchitecture(string arch)
        {
            RemoteCommand c = new RemoteCommand();
            c.bCancelOnErrorOutput = false;
            c.bCancelOnExitValue = false;
            c.bSuppressErrOutput = true;
            c.bSuppressStdOutput = true;
            c.CmdType = ConnectionType.SSH;
            c.Description = string.Format(Resources.RemoteCommand_SetArchitecture, arch);
            c.ExpectedExitValue = 0;
            c.SSHCommand = string.Format(
                "{0} sed -i '/^Architecture=/ s,^Architecture.*,Architecture={1},' {2}ELREVIAControl_User.cfg",
                currenttarget.Login_Sudo, arch, currenttarget.Cfg_Directory_Target);
            c.Timeout = 0;
            // Stop, edit and start go to the target as one ordered batch.
            List<RemoteCommand> lcommands = new List<RemoteCommand>();
            lcommands.AddRange(currenttarget.RuntimeStopCommands);
            lcommands.Add(c);
            lcommands.AddRange(currenttarget.RuntimeStartCommands);
            currenttarget.ExecuteCommands(lcommands);
        }

        #endregion

        #region Variables
        /// <summary>
        /// Set once in the constructor and used by every remote call in this form.
        /// </summary>
        private TargetRaspberryPi currenttarget;
        //former release versions of Raspbian do not know binary distributions for armhf / aarch64
        private bool dlarcharmhf;
        private bool dlarchaarch64;
        /// <summary>
        /// 0.0 means no installed package version was found.
        /// </summary>
        private Version currentpackageversion = new Version();
        private string currentlscpu = "";
        /// <summary>
        /// Empty means no Architecture value was read. btChange_Click then refuses to write.
        /// </summary>
        private string currentraspiarchcfg = "";
        //if there are uncommited changes by the user
        private bool bChangesToApply;
        //do not repeat by changing control states
        private bool bUpdating;
        #endregion

        #region Events
        /// <summary>
        /// Showing the form triggers the first SSH read, so opening it waits on the target.
        /// </summary>
        private void RaspberryWizard_Load(object sender, EventArgs e)
        {
            this.UpdateInformations();
        }

        /// <summary>
        /// For example, with config armv7l, checking armv6l enables btChange with the apply
        /// tooltip, and going back to armv7l disables it again. The handler also fires when
        /// UpdateInformations checks a button itself.
        /// </summary>
        private void rb_Mode_armv6l_CheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (rb_Mode_armv6l.Checked && (currentraspiarchcfg != "armv6l"))
            {
                bChangesToApply = true;
                toolTip1.SetToolTip(btChange, string.Format(Resources.RaspberryWizard_ToolTip_Apply, Environment.NewLine));
                btChange.Enabled = true;
            }
            else
            {
                bChangesToApply = false;
                toolTip1.SetToolTip(btChange, null);
                btChange.Enabled = false;
            }
        }

        /// <summary>
        /// Same rule for armv7l. Any radio change clears the architecture error shown by
        /// UpdateInformations.
        /// </summary>
        private void rb_Mode_armv7l_CheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (rb_Mode_armv7l.Checked && (currentraspiarchcfg != "armv7l"))
            {
                bChangesToApply = true;
                toolTip1.SetToolTip(btChange, string.Format(Resources.RaspberryWizard_ToolTip_Apply, Environment.NewLine));
                btChange.Enabled = true;
            }
            else
            {
                bChangesToApply = false;
                toolTip1.SetToolTip(btChange, null);
                btChange.Enabled = false;
            }
        }

        /// <summary>
        /// Same rule for aarch64, the value written for the arm64 button.
        /// </summary>
        private void rb_Mode_arm64_CheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (rb_Mode_arm64.Checked && (currentraspiarchcfg != "aarch64"))
            {
                bChangesToApply = true;
                toolTip1.SetToolTip(btChange, string.Format(Resources.RaspberryWizard_ToolTip_Apply, Environment.NewLine));
                btChange.Enabled = true;
            }
            else
            {
                bChangesToApply = false;
                toolTip1.SetToolTip(btChange, null);
                btChange.Enabled = false;
            }
        }
        private void btChange_Click(object sender, EventArgs e)
        {
            // The empty-config check below also covers the first UpdateInformations case: there
            // armv6l is checked while no config was read, and the handler still enables the
            // button.
            string arch = "";

            // Package <= V3.5.14.0 has no Architecture in all-systems.cfg
            // SaveRestoreDialog skips Architecture backup and restore
            // If the package is installed once again via old install wizard, the arch-cfg is not restored
            // -> skip it for version <= V3.5.14.0
            if (!bChangesToApply || currentraspiarchcfg == "") return;

            // The first checked button wins. The chosen string is written into the target's config
            // by DoForceArchitecture.
            if (rb_Mode_armv6l.Checked)
            {
                arch = "armv6l";
            }
            else if (rb_Mode_armv7l.Checked)
            {
                arch = "armv7l";
            }
            else if (rb_Mode_arm64.Checked)
            {
                arch = "aarch64";
            }
            // After the write, UpdateInformations rereads the target so the radios and errors show
            // the stored value rather than the selection.
            if (currentraspiarchcfg != arch)
            {
                // The wait cursor covers the blocking stop, edit, start batch and the reread.
                Cursor oldcursor = Cursor;
                Cursor = Cursors.WaitCursor;
                DoForceArchitecture(arch);
                UpdateInformations();
                Cursor = oldcursor;
            }
        }
        #endregion

        #region Assoziated OnlineHelptopic
        /// <summary>
        /// No keyword is given. Help is found through the fixed compiled help topic path returned
        /// below.
        /// </summary>
        public string GetOnlineHelpKeyword() => null;
        public string GetOnlineHelpUrl() => @"ELREVIA_Control_for_Raspberry_Pi_SL.chm::/_rbp_cmd_update_runtime.htm";

        #endregion

        /// <summary>
        /// Frees the components container that owns toolTip1 and errorProvider1, then lets the base
        /// form dispose its controls.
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
        /// Builds the controls, applies their localized layout from the form's resources and wires
        /// the click, load and CheckedChanged handlers. The constructor relies on it running first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureRuntime));
            this.btClose = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox5 = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.rb_Mode_arm64 = new System.Windows.Forms.RadioButton();
            this.lb_PackageVersion = new System.Windows.Forms.Label();
            this.rb_Mode_armv7l = new System.Windows.Forms.RadioButton();
            this.rb_Mode_armv6l = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.btChange = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // btClose
            // 
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 10000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 100;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.BackColor = System.Drawing.Color.Transparent;
            this.groupBox5.Collapsible = true;
            this.groupBox5.Controls.Add(this.rb_Mode_arm64);
            this.groupBox5.Controls.Add(this.lb_PackageVersion);
            this.groupBox5.Controls.Add(this.rb_Mode_armv7l);
            this.groupBox5.Controls.Add(this.rb_Mode_armv6l);
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.ExpandedHeight = 140;
            this.groupBox5.HeaderTooltip = null;
            this.groupBox5.Name = "groupBox5";
            // 
            // rb_Mode_arm64
            // 
            resources.ApplyResources(this.rb_Mode_arm64, "rb_Mode_arm64");
            this.rb_Mode_arm64.Name = "rb_Mode_arm64";
            this.rb_Mode_arm64.TabStop = true;
            this.rb_Mode_arm64.UseVisualStyleBackColor = true;
            this.rb_Mode_arm64.CheckedChanged += new System.EventHandler(this.rb_Mode_arm64_CheckedChanged);
            // 
            // lb_PackageVersion
            // 
            resources.ApplyResources(this.lb_PackageVersion, "lb_PackageVersion");
            this.lb_PackageVersion.Name = "lb_PackageVersion";
            // 
            // rb_Mode_armv7l
            // 
            resources.ApplyResources(this.rb_Mode_armv7l, "rb_Mode_armv7l");
            this.rb_Mode_armv7l.Name = "rb_Mode_armv7l";
            this.rb_Mode_armv7l.TabStop = true;
            this.rb_Mode_armv7l.UseVisualStyleBackColor = true;
            this.rb_Mode_armv7l.CheckedChanged += new System.EventHandler(this.rb_Mode_armv7l_CheckedChanged);
            // 
            // rb_Mode_armv6l
            // 
            resources.ApplyResources(this.rb_Mode_armv6l, "rb_Mode_armv6l");
            this.rb_Mode_armv6l.Name = "rb_Mode_armv6l";
            this.rb_Mode_armv6l.TabStop = true;
            this.rb_Mode_armv6l.UseVisualStyleBackColor = true;
            this.rb_Mode_armv6l.CheckedChanged += new System.EventHandler(this.rb_Mode_armv6l_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btChange
            // 
            resources.ApplyResources(this.btChange, "btChange");
            this.btChange.Name = "btChange";
            this.btChange.UseVisualStyleBackColor = true;
            this.btChange.Click += new System.EventHandler(this.btChange_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ConfigureRuntime
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btChange);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureRuntime";
            this.Load += new System.EventHandler(this.RaspberryWizard_Load);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Owns the tooltip and error provider, so Dispose can release them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.ToolTip toolTip1;
        private ExpandableGroupBox groupBox5;
        private System.Windows.Forms.RadioButton rb_Mode_armv6l;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rb_Mode_armv7l;
        private System.Windows.Forms.Label lb_PackageVersion;
        private System.Windows.Forms.Button btChange;
        private System.Windows.Forms.RadioButton rb_Mode_arm64;
        /// <summary>
        /// Attached to this form. Errors are shown next to rb_Mode_arm64 and cleared on every radio
        /// change or reread.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
