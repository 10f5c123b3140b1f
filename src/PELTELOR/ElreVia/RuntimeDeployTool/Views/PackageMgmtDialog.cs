/*
 * Shows the packages reported by an IPackageMgmt in a checkable list, filters them, and removes or
 * installs packages on the device. Refresh rebuilds the rows from AllPackages and asks for a fresh
 * package list first only when told to; the search box and the Show-all box rebuild without
 * refetching. Names of checked rows are kept in liLastSelectedItems so they stay visible and
 * checked across rebuilds. bRefreshInProgress stops the ItemChecked handler from changing that
 * list while Refresh creates rows. Removal and installation run between MainEditor's
 * StartLengthyOperation and FinishLengthyOperation calls and end with a full refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using PELTELOR.ElreVia.RuntimeDeployTool.Data;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class PackageMgmtDialog : Form
    {
        private IPackageMgmt currentpackageMgmt;
        /// <summary>
        /// Holds package names only, so two packages with the same name but different architectures
        /// share one entry.
        /// </summary>
        private List<string> liLastSelectedItems;
        /// <summary>
        /// Set for the whole rebuild; a Refresh call made while it is set does nothing.
        /// </summary>
        private bool bRefreshInProgress;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox cb_ShowAll;
        private Panel panel1;
        private Button bt_Refresh;
        private Button bt_Close;
        private Panel panel2;
        private Label label1;
        private TextBox tb_Search;
        private ListView lv_Packages;
        private ColumnHeader Col_Name;
        private ColumnHeader Col_Version;
        private ColumnHeader Col_Architecture;
        private ColumnHeader Col_Status;
        private ColumnHeader Col_Description;
        private Button bt_Remove;
        private Button bt_InstallNewPackage;

        /// <summary>
        /// Matched as substrings of the package name; these decide what is listed when there is no
        /// search text and Show all is unchecked.
        /// </summary>
        private string[] NonExpertPackageNameFilter = { "elrevia", "codemeter"};

        public PackageMgmtDialog(IPackageMgmt packageMgmt)
        {
            currentpackageMgmt = packageMgmt;
            liLastSelectedItems = new List<string>();
            InitializeComponent();
            UpdateMessage.ClearMessages();
            Refresh(true);
        }

        private void Refresh(bool bGetNewList)
        {
            if (!bRefreshInProgress)
            {
                bRefreshInProgress = true;

                Cursor curOld = Cursor;
                Cursor = Cursors.WaitCursor;

                lv_Packages.Items.Clear();
                if (bGetNewList == true)
                {
                    currentpackageMgmt.RefreshPackageList();
                }

                // The Remove button is enabled again only by the ItemChecked handler, once a
                // checked row exists.
                bt_Remove.Enabled = false;

                var itemsToAdd = new List<ListViewItem>();
                foreach (Package pac in currentpackageMgmt.AllPackages)
                {
                    ListViewItem item = new ListViewItem(new string[] {
                        pac.PackageName, pac.Version, DeviceUtils.ArchToString(pac.Architecture), pac.Status.ToString(), pac.Description});

                    // The branches are tried in order and the first match decides. Remembered
                    // checked names come first, then the case-sensitive search over name or
                    // description, then Show all, then the name filter. For example, with search
                    // text "ssh" and Show all ticked, "openssh" is listed but "curl" is not,
                    // because a non-empty search never falls through to Show all.
                    if (liLastSelectedItems.Contains(pac.PackageName))
                    {
                        // AddRange happens while bRefreshInProgress is still true, so any
                        // ItemChecked raised for these restored rows leaves liLastSelectedItems
                        // unchanged.
                        item.Checked = true;
                        itemsToAdd.Add(item);
                    }
                    else if (!String.IsNullOrWhiteSpace(tb_Search.Text))
                    {
                        if (pac.PackageName.Contains(tb_Search.Text) || pac.Description.Contains(tb_Search.Text))
                        {
                            itemsToAdd.Add(item);
                        }
                    }
                    else if (cb_ShowAll.Checked)
                    {
                        itemsToAdd.Add(item);
                    }
                    else if (NonExpertPackageNameFilter.Any(pac.PackageName.Contains))
                    {
                        itemsToAdd.Add(item);
                    }
                }

                lv_Packages.BeginUpdate();
                lv_Packages.Items.AddRange(itemsToAdd.ToArray());
                lv_Packages.EndUpdate();

                Cursor = curOld;
                bRefreshInProgress = false;
            }
        }

        private void bt_Refresh_Click(object sender, EventArgs e)
        {
            Refresh(true);
        }

        private void bt_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tb_Search_TextChanged(object sender, EventArgs e)
        {
            Refresh(false);
        }

        private void cb_ShowAll_CheckedChanged_1(object sender, EventArgs e)
        {
            Refresh(false);
        }

        private void bt_Remove_Click(object sender, EventArgs e)
        {
            if (lv_Packages.CheckedItems.Count == 0)
            {
                return;
            }
            List<Package> packagesToRemove = new List<Package>();

            var pacToRem = new List<String>();
            foreach (ListViewItem lvi in lv_Packages.CheckedItems)
            {
                string PackageName = lvi.SubItems[0].Text;
                // The architecture column holds ArchToString text, which is turned back into an
                // Architecture here so that FindPackageByName gets both name and architecture.
                Architecture PackageArch = DeviceUtils.StringToArch(lvi.SubItems[2].Text);
                pacToRem.Add(PackageName);
                Package pac = currentpackageMgmt.FindPackageByName(PackageName, PackageArch);
                packagesToRemove.Add(pac);
            }

            // The prompt format receives the comma-joined package names as {0} and a newline as
            // {1}.
            string sQuestion = string.Format(Resources.AdditionalPackage_UninstallPrompt, string.Join(", ", pacToRem), System.Environment.NewLine);
            string sCaption = Resources.AdditionalPackage_UninstallPrompt_Title;

            if (MessageBox.Show(sQuestion, sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                MainEditor.StartLengthyOperation();
                currentpackageMgmt.DoRemovePackages(packagesToRemove);
                Thread.Sleep(5000);
                MainEditor.FinishLengthyOperation();
            }

            // The remembered selection is cleared whether or not the user confirmed, and the list
            // is then refetched from the device.
            liLastSelectedItems = new List<string>();
            Refresh(true);
        }

        private void lv_Packages_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The button state is updated before the guard, so it also follows check changes made
            // during a refresh.
            if (lv_Packages.CheckedItems.Count > 0)
            {
                bt_Remove.Enabled = true;
            }
            else
            {
                bt_Remove.Enabled = false;
            }

            if (bRefreshInProgress) return;

            // Rows are tracked by the text of the name column, matching the PackageName test that
            // Refresh uses.
            if (e.Item.Checked && !liLastSelectedItems.Contains(e.Item.SubItems[0].Text))
            {
                liLastSelectedItems.Add(e.Item.SubItems[0].Text);
            }
            else if (!e.Item.Checked && liLastSelectedItems.Contains(e.Item.SubItems[0].Text))
            {
                liLastSelectedItems.Remove(e.Item.SubItems[0].Text);
            }
        }

        private void bt_InstallNewPackage_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Resources.PackageMgmt_ChoosePackageInstall;
            ofd.Filter = currentpackageMgmt.PackageFileFilter;
            ofd.Multiselect = true;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                MainEditor.StartLengthyOperation();
                foreach (string sf in ofd.FileNames)
                {
                    string sPackageFileName = Path.GetFileName(sf);

                    MainEditor.NextTask(string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Transfer, sPackageFileName));
                    List<RemoteCommand> listkOfCommandsTransfer = new List<RemoteCommand>();
                    // The destination is the bare file name, and the install and cleanup steps
                    // below use that same name. This step is set to cancel on a non-zero exit
                    // value.
                    RemoteCommand rcPackageTransfer = new RemoteCommand
                    {
                        CmdType = ConnectionType.SCP,
                        SCPSourceFilePath = sf,
                        SCPDestinationFilePath = sPackageFileName,
                        Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Transfer, sPackageFileName),
                        bCancelOnExitValue = true,
                        bCancelOnErrorOutput = false
                    };
                    listkOfCommandsTransfer.Add(rcPackageTransfer);
                    DeviceManager.ExecuteCommands(listkOfCommandsTransfer);

                    MainEditor.NextTask(string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Install, sPackageFileName));
                    // The package is installed by the file name it was given on the device, not by
                    // the local path.
                    currentpackageMgmt.DoInstallPackage(sPackageFileName, 30000);

                    MainEditor.NextTask(string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Cleanup, sPackageFileName));
                    List<RemoteCommand> listkOfCommandsCleanup = new List<RemoteCommand>();
                    RemoteCommand rcPackageCleanup = new RemoteCommand
                    {
                        CmdType = ConnectionType.SSH,
                        SSHCommand = string.Format("rm -f '{0}'", sPackageFileName.Replace("'", "'\\''")),
                        Description = string.Format(Resources.RemoteCommand_AdditionalPackageInstall_Cleanup, sPackageFileName),
                        bCancelOnExitValue = false,
                        bCancelOnErrorOutput = false
                    };
                    listkOfCommandsCleanup.Add(rcPackageCleanup);
                    DeviceManager.ExecuteCommands(listkOfCommandsCleanup);
                    // The UI thread waits 5000 ms after each file before the next transfer starts.
                    Thread.Sleep(5000);
                }
                MainEditor.FinishLengthyOperation();
                // The list is refetched only once, after all chosen files have been processed.
                Refresh(true);
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PackageMgmtDialog));
            tableLayoutPanel1 = new TableLayoutPanel();
            lv_Packages = new ListView();
            Col_Name = new ColumnHeader();
            Col_Version = new ColumnHeader();
            Col_Architecture = new ColumnHeader();
            Col_Status = new ColumnHeader();
            Col_Description = new ColumnHeader();
            panel1 = new Panel();
            bt_InstallNewPackage = new Button();
            bt_Remove = new Button();
            bt_Refresh = new Button();
            bt_Close = new Button();
            panel2 = new Panel();
            label1 = new Label();
            cb_ShowAll = new CheckBox();
            tb_Search = new TextBox();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(lv_Packages, 0, 1);
            tableLayoutPanel1.Controls.Add(panel1, 0, 2);
            tableLayoutPanel1.Controls.Add(panel2, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            lv_Packages.Activation = ItemActivation.OneClick;
            lv_Packages.CheckBoxes = true;
            lv_Packages.Columns.AddRange(new ColumnHeader[] { Col_Name, Col_Version, Col_Architecture, Col_Status, Col_Description });
            resources.ApplyResources(lv_Packages, "lv_Packages");
            lv_Packages.GridLines = true;
            lv_Packages.HideSelection = false;
            lv_Packages.Items.AddRange(new ListViewItem[] {
                (ListViewItem)resources.GetObject("lv_Packages.Items"),
                (ListViewItem)resources.GetObject("lv_Packages.Items1"),
                (ListViewItem)resources.GetObject("lv_Packages.Items2"),
                (ListViewItem)resources.GetObject("lv_Packages.Items3")});
            lv_Packages.Name = "lv_Packages";
            lv_Packages.Sorting = SortOrder.Ascending;
            lv_Packages.UseCompatibleStateImageBehavior = false;
            lv_Packages.View = View.Details;
            lv_Packages.ItemChecked += new ItemCheckedEventHandler(lv_Packages_ItemChecked);

            resources.ApplyResources(Col_Name, "Col_Name");
            resources.ApplyResources(Col_Version, "Col_Version");
            resources.ApplyResources(Col_Architecture, "Col_Architecture");
            resources.ApplyResources(Col_Status, "Col_Status");
            resources.ApplyResources(Col_Description, "Col_Description");

            panel1.Controls.Add(bt_InstallNewPackage);
            panel1.Controls.Add(bt_Remove);
            panel1.Controls.Add(bt_Refresh);
            panel1.Controls.Add(bt_Close);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";

            resources.ApplyResources(bt_InstallNewPackage, "bt_InstallNewPackage");
            bt_InstallNewPackage.Name = "bt_InstallNewPackage";
            bt_InstallNewPackage.UseVisualStyleBackColor = true;
            bt_InstallNewPackage.Click += new EventHandler(bt_InstallNewPackage_Click);

            resources.ApplyResources(bt_Remove, "bt_Remove");
            bt_Remove.Name = "bt_Remove";
            bt_Remove.UseVisualStyleBackColor = true;
            bt_Remove.Click += new EventHandler(bt_Remove_Click);

            resources.ApplyResources(bt_Refresh, "bt_Refresh");
            bt_Refresh.Name = "bt_Refresh";
            bt_Refresh.UseVisualStyleBackColor = true;
            bt_Refresh.Click += new EventHandler(bt_Refresh_Click);

            resources.ApplyResources(bt_Close, "bt_Close");
            bt_Close.Name = "bt_Close";
            bt_Close.UseVisualStyleBackColor = true;
            bt_Close.Click += new EventHandler(bt_Close_Click);

            panel2.Controls.Add(label1);
            panel2.Controls.Add(cb_ShowAll);
            panel2.Controls.Add(tb_Search);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";

            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            resources.ApplyResources(cb_ShowAll, "cb_ShowAll");
            cb_ShowAll.Name = "cb_ShowAll";
            cb_ShowAll.UseVisualStyleBackColor = true;
            cb_ShowAll.CheckedChanged += new EventHandler(cb_ShowAll_CheckedChanged_1);

            resources.ApplyResources(tb_Search, "tb_Search");
            tb_Search.Name = "tb_Search";
            tb_Search.TextChanged += new EventHandler(tb_Search_TextChanged);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "PackageMgmtDialog";
            ShowIcon = false;
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
        }
    }
}
