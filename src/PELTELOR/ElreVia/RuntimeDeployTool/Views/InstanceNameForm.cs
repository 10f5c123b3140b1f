/*
 * Builds a fixed-size name dialog in code and keeps it checked as the user types. Each TextChanged
 * runs validateInput, which copies the text into InstanceName, checks it against the existing
 * names, shows any error text beside the box and sets whether OK can be used. The box starts with
 * the unique proposal, and one more explicit validation follows, so the error icon and OK match
 * the text before the dialog is shown.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the name of a new instance when one is duplicated or imported. The proposal is
    /// made unique with AddNewInstanceFormUtil.propose_instancename, and OK is enabled only while
    /// validate_instancename accepts the name.
    /// </summary>
    public class InstanceNameForm : Form
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so each validation checks against whatever
        /// the list holds at that moment.
        /// </summary>
        private readonly List<string> instanceNames;
        private readonly TextBox tb_instancename = new TextBox();
        private readonly Button bt_ok = new Button();
        private readonly ErrorProvider errorProvider1 = new ErrorProvider();

        /// <summary>
        /// Follows the text box on every change, valid or not, so it holds the last typed text even
        /// when the dialog is cancelled.
        /// </summary>
        public string InstanceName { get; private set; }

        public InstanceNameForm(string proposal, List<string> existingNames)
        {
            instanceNames = existingNames;
            Text = "Instance name";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(340, 100);

            var lb_instancename = new Label { Text = "Name of the new instance:", Location = new System.Drawing.Point(12, 12), AutoSize = true };
            tb_instancename.SetBounds(12, 32, 300, 20);
            bt_ok.Text = "OK";
            // In a modal dialog a click on this button closes it with DialogResult.OK, so no click
            // handler is needed; while the button is disabled it cannot be clicked.
            bt_ok.DialogResult = DialogResult.OK;
            bt_ok.SetBounds(156, 66, 75, 23);
            var bt_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            bt_cancel.SetBounds(237, 66, 75, 23);
            Controls.AddRange(new Control[] { lb_instancename, tb_instancename, bt_ok, bt_cancel });
            AcceptButton = bt_ok;
            CancelButton = bt_cancel;

            // The handler is attached before the proposal is assigned, so assigning it already
            // runs one validation through this event.
            tb_instancename.TextChanged += (sender, e) => validateInput();
            tb_instancename.Text = AddNewInstanceFormUtil.propose_instancename(proposal, instanceNames);
            // This call makes sure validation has run at least once even if assigning the text
            // raised no TextChanged, for example when the proposal is empty like the box.
            validateInput();
        }

        private void validateInput()
        {
            string error;
            InstanceName = tb_instancename.Text;
            var result = AddNewInstanceFormUtil.validate_instancename(InstanceName, instanceNames, out error);
            // A null error becomes an empty string, which clears the error icon beside the box.
            errorProvider1.SetError(tb_instancename, error ?? "");
            bt_ok.Enabled = result == AddNewInstanceFormUtil.ValidateInstanceNameResult.Success;
        }
    }
}
