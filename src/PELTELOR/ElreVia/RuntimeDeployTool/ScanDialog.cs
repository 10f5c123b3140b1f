/*
 * Scans the local network and lets the user pick a device's IP address. Showing the dialog or
 * pressing Rescan disables the form, opens a progress callback and starts Scan on a worker thread.
 * The worker calls iphlp.PingBroadcast, reads IP net table rows into liArpEntries, then uses
 * BeginInvoke to return to the UI thread, where ScanComplete fills the list view. Typing in the
 * filter box only re-filters those cached rows. OK, Enter or a double-click stores the chosen
 * address and closes the dialog with OK, while closing the form raises stopThread and waits for
 * the worker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;
using System.Threading;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public partial class ScanDialog : Form
    {
        private string strTargetName = "";
        private string strSelectedIPAddress = "";
        private Thread workThread;
        /// <summary>
        /// Shared by the UI thread and the worker: FormClosing sets it and Scan reads it, and
        /// PingBroadcast gets it by ref so it can see a change made while it runs.
        /// </summary>
        private bool stopThread;
        private IProgressCallback callback;
        /// <summary>
        /// Holds the cursor from before the scan so that ScanComplete can restore it after showing
        /// the wait cursor.
        /// </summary>
        private Cursor cursor;
        /// <summary>
        /// Written by the worker and read on the UI thread only after ScanComplete, so filtering
        /// never triggers a rescan.
        /// </summary>
        private List<IPHLPAPI.MIB_IPNETROW> liArpEntries = new List<IPHLPAPI.MIB_IPNETROW>();
        private IPHLPAPI iphlp = new IPHLPAPI();

        public ScanDialog(string TargetName)
        {
            InitializeComponent();
            strTargetName = TargetName;
            // Column 0 with the designer's Ascending order, so rows sort by IP from the first
            // fill.
            lv_ScanEntries.ListViewItemSorter = new ColumnComparer(0, lv_ScanEntries.Sorting);
            tt_filter.SetToolTip(txt_filter, string.Format(Resources.ScanDialog_Result_Filter_Tooltip, Environment.NewLine, '\t'));
            Text = string.Format(Resources.ScanDialog_Title, strTargetName);
        }

        public string SelectedIPAddress
        {
            get { return strSelectedIPAddress; }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. Setting workThread to null keeps FormClosing
        /// from joining a thread that has already finished.
        /// </summary>
        private void ScanComplete()
        {
            callback.Finish();
            this.Cursor = cursor;
            workThread = null;
            UpdateScanEntries();
            SetEnableAllControls(true);
            lv_ScanEntries.Focus();
        }

        /// <summary>
        /// Worker-thread body. stopThread is checked after each step, so a dialog that is closing
        /// never gets ScanComplete queued on it.
        /// </summary>
        private void Scan()
        {
            liArpEntries.Clear();
            iphlp.PingBroadcast(ref stopThread);
            if (!stopThread)
            {
                liArpEntries.AddRange(iphlp.ReadIpNetTable("", ""));
            }
            if (!stopThread)
            {
                this.BeginInvoke((MethodInvoker)(() => ScanComplete()));
            }
        }

        private void bt_OK_Click(object sender, EventArgs e)
        {
            lv_ScanEntries_MouseDoubleClick(sender, null);
        }

        private void btn_Rescan_Click(object sender, EventArgs e)
        {
            Rescan();
        }

        private void ScanDialog_Shown(object sender, EventArgs e)
        {
            Rescan();
        }

        /// <summary>
        /// stopThread is reset before Start so that a flag left by an earlier run does not end this
        /// scan at once. Clearing the list hides stale results while the scan runs.
        /// </summary>
        private void Rescan()
        {
            SetEnableAllControls(false);
            workThread = new Thread(new ThreadStart(Scan));
            stopThread = false;
            cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            callback = APEnvironment.Engine.StartLengthyOperation();
            // Abortable is false, so the scan can be stopped only by closing the dialog.
            callback.Abortable = false;
            callback.NextTask(string.Format(Resources.ScanDialog_ScanningInProgress, strTargetName), 1, "");
            lv_ScanEntries.Items.Clear();
            lbl_resultCount.Text = string.Format(Resources.ScanDialog_ScanningInProgress, strTargetName);
            workThread.Start();
        }

        /// <summary>
        /// Join blocks the UI until Scan returns. Because the flag is already set, Scan skips
        /// queuing ScanComplete.
        /// </summary>
        private void ScanDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            stopThread = true;
            if (workThread != null)
               workThread.Join();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Return acts like OK and Escape acts like Cancel.
        /// </summary>
        private void ScanDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
                lv_ScanEntries_MouseDoubleClick(sender, null);
            else if (e.KeyChar == (char)Keys.Escape)
                bt_Cancel_Click(sender, null);
        }

        /// <summary>
        /// Disables the whole form, including the list and filter box, for the length of a scan.
        /// </summary>
        private void SetEnableAllControls(bool bEnable)
        {
            this.Enabled = bEnable;
        }

        private void UpdateScanEntries()
        {
            lv_ScanEntries.BeginUpdate();
            lv_ScanEntries.Items.Clear();
            if (liArpEntries.Count > 0)
            {
                foreach (IPHLPAPI.MIB_IPNETROW row in liArpEntries)
                {
                    string ip = IPHLPAPI.GetIPFromIPTableEntry(row);
                    string mac = IPHLPAPI.GetMacFromIPTableEntry(row);

                    // Skip multicast IPs
                    if (isBroadcastIp(ip)) continue;

                    if (string.IsNullOrEmpty(txt_filter.Text))
                    {
                        // No filter => Show all results
                        ListViewItem row_ = new ListViewItem(new string[] { ip, mac });
                        lv_ScanEntries.Items.Add(row_);
                    }
                    else
                    {
                        //Apply filter
                        if (ip.Contains(txt_filter.Text) || mac.Contains(txt_filter.Text))
                        {
                            ListViewItem row_ = new ListViewItem(new string[] { ip, mac });
                            lv_ScanEntries.Items.Add(row_);
                        }

                    }
                }
                lv_ScanEntries.Enabled = true;
            }

            lv_ScanEntries.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            lv_ScanEntries.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

            lv_ScanEntries.EndUpdate();
            // The count is of rows shown after filtering, not of all cached entries.
            lbl_resultCount.Text = string.Format(Resources.ScanDialog_DevicesFound, lv_ScanEntries.Items.Count);
        }

        /// <summary>
        /// Ignores e, which lets the OK and key handlers pass null. With no single selection the
        /// placeholder IP is returned. Setting DialogResult closes the modal dialog.
        /// </summary>
        private void lv_ScanEntries_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (liArpEntries.Count > 0 && lv_ScanEntries.SelectedItems?.Count == 1)
            {
                strSelectedIPAddress = lv_ScanEntries.SelectedItems[0].SubItems[0].Text.Trim();
            }
            else
            {
                strSelectedIPAddress = Resources.ScanDialog_PlaceholderIP;
            }

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Every click flips the order whichever column is clicked. For example, after column 0
        /// ascending, clicking column 1 sorts it descending. Assigning a new sorter re-sorts the
        /// list.
        /// </summary>
        private void lv_ScanEntries_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (lv_ScanEntries.Sorting == SortOrder.Ascending)
                lv_ScanEntries.Sorting = SortOrder.Descending;
            else
                lv_ScanEntries.Sorting = SortOrder.Ascending;
            lv_ScanEntries.ListViewItemSorter = new ColumnComparer(e.Column, lv_ScanEntries.Sorting);
        }

        /// <summary>
        /// The list is rebuilt right away on every change, and the timer tick only stops the timer.
        /// </summary>
        private void txt_filter_TextChanged(object sender, EventArgs e)
        {
            tmr_apply.Stop();
            UpdateScanEntries();
            tmr_apply.Start();
        }

        /// <summary>
        /// Gray text marks the placeholder state. Clearing the text here also raises TextChanged.
        /// </summary>
        private void txt_filter_Enter(object sender, EventArgs e)
        {
            if (txt_filter.ForeColor == SystemColors.GrayText)
            {
                txt_filter.Text = "";
                txt_filter.ForeColor = SystemColors.WindowText;
            }
            UpdateScanEntries();
        }

        /// <summary>
        /// Returns an empty box to the gray placeholder state so that the next Enter clears it.
        /// </summary>
        private void txt_filter_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txt_filter.Text))
            {
                txt_filter.ForeColor = SystemColors.GrayText;
                txt_filter.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// KeyPress fires before the character is inserted, so this refresh sees the old text, and
        /// TextChanged refreshes again with the new text.
        /// </summary>
        private void txt_filter_KeyPress(object sender, KeyPressEventArgs e)
        {
            UpdateScanEntries();
        }

        private static bool isBroadcastIp(string ip)
        {
            try
            {
                if ((int.Parse(ip.Split('.')[0]) >= 224) && (int.Parse(ip.Split('.')[0]) <= 239)) return true; // Multicast-Ip
            }
            catch(Exception) { }
            return false;
        }

        private void tmr_update_Tick(object sender, EventArgs e)
        {
            tmr_apply.Stop();
        }
    }

    /// <summary>
    /// Sorts list view items by the text of one column in the given order.
    /// </summary>
    class ColumnComparer : System.Collections.IComparer
    {
        private int _column;
        private SortOrder _sortOrder;

        public ColumnComparer()
        {
            _column = -1;
            _sortOrder = SortOrder.None;
        }

        public ColumnComparer(int column, SortOrder sortOrder)
        {
            _column = column;
            _sortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            string s_x = ((ListViewItem)x).SubItems[_column].Text;
            string s_y = ((ListViewItem)y).SubItems[_column].Text;
            Version v_x = new Version();
            Version v_y = new Version();
            bool isVersion_x = Version.TryParse(s_x, out v_x);
            bool isVersion_y = Version.TryParse(s_y, out v_y);
            if (isVersion_x && isVersion_y)
            {
                if (_sortOrder == SortOrder.Ascending)
                    return v_x.CompareTo(v_y);
                else
                    return v_y.CompareTo(v_x);
            }
            else
            {
                if (_sortOrder == SortOrder.Ascending)
                    return string.Compare(s_x, s_y, true);
                else
                    return string.Compare(s_y, s_x, true);
            }
        }
    }
}
