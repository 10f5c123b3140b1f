/*
 * Builds one keyboard-interactive prompt dialog in code, with the server's request as its label, a
 * masked input box and OK and Cancel buttons. ValidationCode reads the box each time it is called,
 * so it returns the typed text whichever button closed the dialog.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System.Windows.Forms;

    /// <summary>
    /// Shows one prompt of a keyboard-interactive login (e.g. a one-time code) and returns what
    /// the user typed as ValidationCode.
    /// </summary>
    public class KBInteractiveAuthForm : Form
    {
        /// <summary>
        /// UseSystemPasswordChar shows the typed characters as the system mask character, so a
        /// one-time code is not readable on screen.
        /// </summary>
        private readonly TextBox tb_code = new TextBox { UseSystemPasswordChar = true };

        public string ValidationCode { get { return tb_code.Text; } }

        public KBInteractiveAuthForm(string connectionType, string request, string host, string user)
        {
            // For example, connectionType "SFTP", user "pi" and host "plc1" give the caption
            // "SFTP: pi@plc1".
            Text = string.Format("{0}: {1}@{2}", connectionType, user, host);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(340, 100);

            var lb_request = new Label { Text = request, Location = new System.Drawing.Point(12, 12), AutoSize = true };
            tb_code.SetBounds(12, 32, 300, 20);
            var bt_ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            bt_ok.SetBounds(156, 66, 75, 23);
            var bt_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            bt_cancel.SetBounds(237, 66, 75, 23);
            Controls.AddRange(new Control[] { lb_request, tb_code, bt_ok, bt_cancel });
            AcceptButton = bt_ok;
            CancelButton = bt_cancel;
        }
    }
}
