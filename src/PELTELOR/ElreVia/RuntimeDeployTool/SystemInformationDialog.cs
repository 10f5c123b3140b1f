/*
 * Runs four system-information commands on the target given to the constructor and shows each
 * command's standard output in its own text box. This happens when the dialog is first shown and
 * again on each Refresh click. While the commands run, a flag blocks re-entry, every button and
 * text box is disabled and the wait cursor is shown; all three are restored afterwards. Copy puts
 * the runtime text on the clipboard, and OK closes the dialog.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Controls.Controls;

    public partial class SystemInformationDialog : Form
    {
        /// <summary>
        /// Target whose login name, IP and command definitions drive every update.
        /// </summary>
        private ITarget currentTarget;
        /// <summary>
        /// Set for the length of one update so that a second call returns at once instead of
        /// running the commands again.
        /// </summary>
        private bool bUpdating;
        private FlowLayoutPanel flowLayoutPanel1;
        private ExpandableGroupBox groupBox1;
        private RichTextBox tb_CPUInfo;
        private ExpandableGroupBox expandableGroupBox1;
        private RichTextBox tb_NetworkInfo;
        private ExpandableGroupBox expandableGroupBox2;
        private RichTextBox tb_PackageInfo;
        private ExpandableGroupBox expandableGroupBox3;
        private RichTextBox tb_RuntimeInfo;
        private Button btRefresh;
        private Button btOK;
        private Button copy_rtinfo_btn;

        public SystemInformationDialog(ITarget target)
        {
            this.currentTarget = target;
            this.InitializeComponent();
        }

        // Update system information textboxes with values from selected target.
        private void UpdateInformations()
        {
            // Prevent multiple calls by synchronization.
            if (this.bUpdating)
            {
                return;     // BREAK - ALREADY IN PROGRESS
            }

            this.bUpdating = true;

            // Disabling the buttons keeps Refresh, OK and Copy from being clicked while the
            // commands run.
            this.SetEnableAllControls(false);

            // store old cursor
            var wait = this.Cursor;

            // show wait cursor
            this.Cursor = Cursors.WaitCursor;

            UpdateMessage.ClearMessages();
            this.Text = string.Format(Resources.SystemInfoDialog_Title, this.currentTarget.Login_Name, this.currentTarget.Login_IP);

            // Create array of commands with expected results. Is needed in order to handle multiple stdOutput streams.
            var systemInformationCmds = new List<RemoteCommand>();
            // The order of these four adds fixes the indices 0 to 3 used when the outputs are read
            // back, so adding or reordering a command means changing those reads too.
            systemInformationCmds.Add(currentTarget.SystemInformationCommand_CpuInfo);
            systemInformationCmds.Add(currentTarget.SystemInformationCommand_NetworkInfo);
            systemInformationCmds.Add(currentTarget.SystemInformationCommand_PackageInfo);
            systemInformationCmds.Add(currentTarget.SystemInformationCommand_RuntimeInfo);

            // The outputs are read right after this returns, so each command's sbStdOutput is
            // expected to be filled by then.
            this.currentTarget.ExecuteCommands(systemInformationCmds);

            this.tb_CPUInfo.Text = systemInformationCmds[0].sbStdOutput.ToString();
            this.tb_NetworkInfo.Text = systemInformationCmds[1].sbStdOutput.ToString();
            this.tb_PackageInfo.Text = systemInformationCmds[2].sbStdOutput.ToString();
            this.tb_RuntimeInfo.Text = systemInformationCmds[3].sbStdOutput.ToString();

            // Restore cursor
            this.Cursor = wait;

            SetEnableAllControls(true);

            this.bUpdating = false;
        }
 

        private void btOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btRefresh_Click_1(object sender, EventArgs e)
        {
            this.UpdateInformations();
        }

        private void SetEnableAllControls(bool bEnable)
        {
            this.btOK.Enabled = bEnable;
            this.btRefresh.Enabled = bEnable;

            this.tb_CPUInfo.Enabled = bEnable;
            this.tb_NetworkInfo.Enabled = bEnable;
            this.tb_PackageInfo.Enabled = bEnable;
            this.tb_RuntimeInfo.Enabled = bEnable;

            this.copy_rtinfo_btn.Enabled = bEnable;
        }

        /// <summary>
        /// The data loads after the form is visible rather than in the constructor, so the wait
        /// cursor and the disabled controls are seen.
        /// </summary>
        private void SystemInformationDialog_Shown(object sender, EventArgs e)
        {
            UpdateInformations();
        }

        private void CopyRTInfoBtn_Click(object sender, EventArgs e)
        {
            // Only the runtime box is copied, as plain text.
            Clipboard.SetData(DataFormats.Text, this.tb_RuntimeInfo.Text);
        }
    }
}
