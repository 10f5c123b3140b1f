/*
 * Runs a log-reading command on the device over SSH, behind the sudo login prefix, and shows its
 * output in a read-only text box scrolled to the end. The constructor builds the command and runs
 * it once. Refresh builds a new command and runs it again. A non-zero exit code shows a warning
 * naming the command and leaves the shown text unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;


namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public partial class GetLogsForm : Form
    {
        /// <summary>
        /// Rebuilt by initCommands before each run, and read after DeviceManager has executed it.
        /// </summary>
        RemoteCommand runtimelogCommand;

        string _logfilenamecmd;
        public GetLogsForm(string logfilenamecmd)
        {
            InitializeComponent();
            _logfilenamecmd = logfilenamecmd;
            initCommands(_logfilenamecmd);
            update();
        }

        private void setOutput(string output)
        {
            // Carriage returns and NUL characters are removed from the raw output before display.
            tb_log.Text = String.Join("",output.Where(ch => (ch != '\r') && ch != 0));
            
            // Scroll to the end
            tb_log.SelectionStart = tb_log.Text.Length;
            tb_log.ScrollToCaret();
        }


        private void update()
        {
            DeviceManager.ExecuteCommands(new List<RemoteCommand>() { runtimelogCommand});

            // Only exit code 0 counts as success; otherwise the previous log text stays.
            if (runtimelogCommand.Exitcode == 0)
            {           
                setOutput(runtimelogCommand.stdOutputRaw);
            }
            else
            {
                UpdateMessage.ShowMessage(String.Format(Resources.Error_GetLogs, _logfilenamecmd), Core.Messages.Severity.Warning);
            }
        }

        private void initCommands(string logfilenamecmd)
        {
            // The SSH command string is the sudo login prefix followed by the given log command,
            // and neither error output nor the exit value cancels the run.
            runtimelogCommand = new RemoteCommand() { 
                bCancelOnErrorOutput = false, 
                bCancelOnExitValue = false,
                bNoExpectedExitValue = true,
                bSuppressStdOutput = true,
                bSuppressErrOutput = true,
                CmdType = ConnectionType.SSH, 
                SSHCommand = " " + DeviceManager.Login_Sudo + " " + logfilenamecmd };

        }
                

        private void bt_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void bt_refresh_Click(object sender, EventArgs e)
        {
            // A fresh command: a command's output builders keep what it printed before.
            initCommands(_logfilenamecmd);
            update();
        }
    }
}
