/*
 * Lets the user choose which network adapters an instance uses and give each one an optional IP
 * and mask, returning the result as a comma-separated config string in RetVal. The constructor
 * lists the pool's named adapters, overlays the entries parsed from the current value, and shows
 * one list item per Nic in the same order. Because of this, a list index also serves as an index
 * into availableNics. Selecting an item loads its values into the editors, and editing writes them
 * back to that Nic. Before OK can close the dialog, validate checks the combined string of in-use
 * adapters.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using ELREVIA.VirtualPlcCommunicator;

    public partial class ConfigureNicForm : Form
    {
        /// <summary>
        /// The Nic shown in the editors; it stays null until the first item is selected.
        /// </summary>
        private Nic selectedNic;

        List<Nic> availableNics = new List<Nic>();

        /// <summary>
        /// Starts as the value passed in and is replaced only when OK succeeds, so a cancelled
        /// dialog leaves it unchanged.
        /// </summary>
        public string RetVal = "";
        public ConfigureNicForm(string currentValue)
        {
            RetVal = currentValue;
            InitializeComponent();
            
            foreach(NetworkAdapter ntwadapter in VPLCPool.Adapters.Values.Where(adapter => !String.IsNullOrEmpty(adapter.Ifname)))
            {
                availableNics.Add(new Nic(ntwadapter.Ifname, false));
            }
            foreach(string configline in currentValue.Split(new char[]{','})) // split and check if the existing nic values are correct, if not they are ignored
            {
                if(Regex.IsMatch(configline, VirtualControlUtil.NicRegex))
                {
                    // The named groups adapter, ip and mask are taken from the match, and every
                    // adapter named in the config is marked in use.
                    Match m = Regex.Match(configline, VirtualControlUtil.NicRegex);
                    Nic temp = new Nic() { Adapter = m.Groups["adapter"].Value.ToString(), Ip = m.Groups["ip"].Value.ToString(), Mask = m.Groups["mask"].Value.ToString(), InUse = true};
                    if (!availableNics.Any( _nic => _nic.Adapter == temp.Adapter)) // check if the already existing nic is in vplcfile -> not there-> append 
                    {
                        // Adapters named in the config but absent from the pool are appended at
                        // the end, so they are still shown and written back.
                        availableNics.Add(temp);
                    }
                    else
                    {
                        // For an adapter already listed, the config's IP and mask replace the
                        // empty defaults and the adapter is marked in use.
                        Nic temp2 = availableNics.Where(_nic => _nic.Adapter == temp.Adapter).First();
                        temp2.InUse = true;
                        temp2.Ip = temp.Ip;
                        temp2.Mask = temp.Mask;
                    }
                }
            }
            
            foreach(Nic nic in availableNics)
            {
                // Items are added in availableNics order, and the index-based handlers rely on
                // this one-to-one alignment.
                lb_elements.Items.Add(NicToDisplay(nic));
            }
        }

        private string NicToDisplay(Nic nic)
        {
            if (nic.InUse)
            {
                return nic.Adapter + " (" + Resources.Info_AdapterStateMapped + ")";
            }
            // find out, if this adapter is already used by another instance
            bool adapterIsUsed = VPLCPool.DictInstanceConfig.Values.Any(cfg => cfg.Nic.Contains(nic.Adapter));
            // find out, if this adapter would be used for the currently edited instance
            bool adapterUsageChanged = RetVal.Contains(nic.Adapter);
            // An adapter not mapped here gets a label naming the hostnames of the instances whose
            // Nic string contains it, unless RetVal itself contains the adapter name, in which
            // case the plain name is shown.
            if (adapterIsUsed && !adapterUsageChanged)
            {
                // calculate the string: which adapters are already in use by other instances
                string instancesInUse = string.Join(
                    ",", 
                    VPLCPool.DictInstanceConfig.Values.Where(cfg => cfg.Nic.Contains(nic.Adapter)).Select(cfg => cfg.Hostname));
                return nic.Adapter + " (" + string.Format(Resources.Info_AdapterStateInUse, instancesInUse)+ ")";
            }
            return nic.Adapter ?? "";
        }

        private void lb_elements_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedIndexChanged();
        }

        private void OnSelectedIndexChanged()
        {
            // Validation runs only here and in bt_ok_Click, so text edits are checked on the next
            // selection change or on OK.
            validate();
            if (lb_elements.SelectedIndex == -1)
            {
                tb_ip.Enabled = false;
                tb_mask.Enabled = false;
                cb_active.Enabled = false;
                return;
            }
            // This works because the list items and availableNics share one order.
            selectedNic = availableNics[lb_elements.SelectedIndex];
            tb_ip.Enabled = true;
            tb_mask.Enabled = true;
            cb_active.Enabled = true;
            // Assigning these texts raises the TextChanged handlers, which write the same values
            // back into the selected Nic.
            tb_ip.Text = selectedNic.Ip;
            tb_adapter.Text = selectedNic.Adapter;
            tb_mask.Text = selectedNic.Mask;
            // CheckedChanged fires only if this value differs, and then it refreshes the list text
            // of the selected item.
            cb_active.Checked = selectedNic.InUse;
        }

        private string nicToConfigValue(Nic nic)
        {
            if (!String.IsNullOrEmpty(nic.Ip)
                || !String.IsNullOrEmpty(nic.Mask))
            {
                return nic.Adapter + "/" + nic.Ip + "/" + nic.Mask;
            }
            return nic.Adapter ?? "";
        }

        private void validate()
        {
            string errorMsg;
            // Only in-use Nics are joined, in list order, and checked against every adapter in the
            // pool; on failure the message is attached to the OK button.
            if (VirtualControlUtil.ValidateNic(
                string.Join(",",availableNics.Where(nic => nic.InUse).Select(nic => nicToConfigValue(nic))),
                VPLCPool.Adapters.Values.ToList(), 
                out errorMsg))
            {
                ep_nic.Clear();
                bt_ok.Enabled = true;
            }
            else
            {
                bt_ok.Enabled = false;
                ep_nic.SetError(bt_ok, errorMsg);
                ep_nic.SetIconAlignment(bt_ok, ErrorIconAlignment.MiddleLeft);
            }
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            validate();
            // This fresh validate call catches text edits made since the last selection change.
            if(!bt_ok.Enabled) { return; }

            // Built the same way as the string that validate has just checked.
            RetVal = string.Join(",", availableNics.Where(nic => nic.InUse).Select(nic => nicToConfigValue(nic)));
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cb_active_CheckedChanged(object sender, EventArgs e)
        {
            selectedNic.InUse = cb_active.Checked;
            tb_ip.Enabled = cb_active.Checked;
            tb_mask.Enabled = cb_active.Checked;
            // Replacing the item text switches it between the mapped, in-use and plain labels as
            // InUse changes.
            lb_elements.Items[lb_elements.SelectedIndex] = NicToDisplay(selectedNic);
        }

        private void tb_ip_TextChanged(object sender, EventArgs e)
        {
            if(selectedNic == null || lb_elements.SelectedIndex == -1) { return; }

            // Writes into the Nic at the selected index, which is the entry selectedNic was set to
            // on selection.
            availableNics.ElementAt(lb_elements.SelectedIndex).Ip = tb_ip.Text;
        }

        private void tb_mask_TextChanged(object sender, EventArgs e)
        {
            if(selectedNic == null || lb_elements.SelectedIndex == -1) { return; }

            availableNics.ElementAt(lb_elements.SelectedIndex).Mask = tb_mask.Text;
        }
    }

    /// <summary>
    /// One adapter entry in the dialog; InUse decides whether it is written into the returned
    /// config string.
    /// </summary>
    class Nic
    {
        public string Adapter;
        public string Ip;
        public string Mask;
        public bool InUse;

        public Nic() { }

        public Nic(string adapter, bool inUse) 
        {
            Adapter = adapter;
            InUse = inUse;
        }
    }
}
