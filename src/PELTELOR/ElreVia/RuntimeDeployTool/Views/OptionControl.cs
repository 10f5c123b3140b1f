/*
 * Provides an options page where the user keeps a list of SSH private key file paths, stored as a
 * List<string> option under a fixed subkey of the Target option root. The constructor loads the
 * stored list into KeyFiles and shows it. The Add and Remove handlers change KeyFiles and redraw
 * the list view. Save assigns KeyFiles back through Login_KeyFileNames.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.CommandStateCache;

using PELTELOR.ElreVia.RuntimeDeployTool.Data; 

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    [PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopicAttribute(@"elrevia_control_sl.chm::/_rtsl_dlg_options_runtime_deploy_tool.html")]
    public class OptionControl : UserControl
    {
        #region constants
        public static readonly string OPT_USEKEYAUTH = "keybasedauth";
        public static readonly string OPT_KEYAUTH_KEYFILES = "keyauthfiles";

        #endregion

        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private ListView lv_Keys;
        private Button bt_Add;
        private Button bt_Remove;
        private ColumnHeader Column0;
        private ColumnHeader Column1;

        /// <summary>
        /// The initializer value is replaced in the constructor by the list read from the option
        /// storage.
        /// </summary>
        List<string> KeyFiles = new List<string>();

        public OptionControl()
        {
            // InitializeComponent must run before UpdateList because UpdateList writes into
            // lv_Keys.
            InitializeComponent();
            KeyFiles = Login_KeyFileNames;
            UpdateList();
        }

        internal void Save()
        {
            Login_KeyFileNames = KeyFiles;
        }

        /// <summary>
        /// Stored values are found by this subkey name, so changing it stops earlier saved key
        /// lists from being read.
        /// </summary>
        public static string StaticOptionHelperSubkey => "{0A2210B2-A838-4FD6-81DB-1D65A1AFEEBD}";

        public static IOptionKey StaticOptionKey
        {
            get
            {
                return APEnvironment.OptionStorage.GetRootKey(OptionRoot.Target).CreateSubKey(
                    StaticOptionHelperSubkey);
            }
        }
        public static List<string> Login_KeyFileNames
        {
            get
            {
                // When no List<string> value exists yet, an empty list is stored first. This means
                // the getter does not return null and the cast below finds the expected type.
                if (!StaticOptionKey.HasValue(OPT_KEYAUTH_KEYFILES, typeof(List<string>)))
                {
                    StaticOptionKey[OPT_KEYAUTH_KEYFILES] = new List<string>();
                }
                return (List<string>)StaticOptionKey[OPT_KEYAUTH_KEYFILES];
            }
            set
            {
                // Null is stored as an empty list, which keeps the value's type as List<string>
                // for the getter's HasValue check.
                if (value == null)
                {
                    value = new List<string>();
                }
                StaticOptionKey[OPT_KEYAUTH_KEYFILES] = value;
            }
        }

        private void bt_Add_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Resources.SSH_AddKeyFile_Title;
            ofd.CheckFileExists = true;
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Building a PrivateKeyFile serves only as a format check. A key that needs a
                    // passphrase throws SshPassPhraseNullOrEmptyException, which is caught here so
                    // such keys are still accepted. Any other exception reaches the outer catch
                    // and shows the wrong-format message instead of adding the path.
                    try
                    {
                        Renci.SshNet.PrivateKeyFile pkf = new Renci.SshNet.PrivateKeyFile(ofd.FileName);
                    }
                    catch (Renci.SshNet.Common.SshPassPhraseNullOrEmptyException)
                    {
                    }
                    // Duplicates are detected by exact path string, so the same file picked twice
                    // is listed once.
                    if (!KeyFiles.Contains(ofd.FileName))
                    {
                        KeyFiles.Add(ofd.FileName);
                    }
                }
                catch
                {
                    MessageBox.Show(Resources.Error_SSH_WrongKeyFormat_Desc,
                        Resources.Error_SSH_WrongKeyFormat_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // The list is redrawn even when the dialog was cancelled.
            UpdateList();
        }

        private void bt_Remove_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected. Rows are added in KeyFiles order
            // with no sorting, so the row index equals the list index.
            if (lv_Keys.SelectedIndices.Count > 0)
            {
                KeyFiles.RemoveAt(lv_Keys.SelectedIndices[0]);
            }
            UpdateList();
        }

        private void UpdateList()
        {
            lv_Keys.BeginUpdate();
            lv_Keys.Items.Clear();
            foreach (string f in KeyFiles)
            {
                string Name = Path.GetFileName(f);
                // The first column shows only the file name, while the second column and the
                // tooltip show the full path.
                ListViewItem lvi = new ListViewItem(new string[] { Name, f });
                lvi.ToolTipText = f;
                lv_Keys.Items.Add(lvi);
            }
            lv_Keys.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            lv_Keys.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            lv_Keys.Refresh();
            lv_Keys.EndUpdate();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionControl));
            tabControl1 = new TabControl();
            tabPage2 = new TabPage();
            lv_Keys = new ListView();
            Column0 = new ColumnHeader();
            Column1 = new ColumnHeader();
            bt_Add = new Button();
            bt_Remove = new Button();
            tabControl1.SuspendLayout();
            tabPage2.SuspendLayout();
            SuspendLayout();

            tabControl1.Controls.Add(tabPage2);
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;

            tabPage2.Controls.Add(lv_Keys);
            tabPage2.Controls.Add(bt_Add);
            tabPage2.Controls.Add(bt_Remove);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;

            lv_Keys.Columns.AddRange(new ColumnHeader[] { Column0, Column1 });
            lv_Keys.HideSelection = false;
            resources.ApplyResources(lv_Keys, "lv_Keys");
            lv_Keys.MultiSelect = false;
            lv_Keys.Name = "lv_Keys";
            lv_Keys.ShowGroups = false;
            lv_Keys.ShowItemToolTips = true;
            lv_Keys.UseCompatibleStateImageBehavior = false;
            lv_Keys.View = View.Details;

            resources.ApplyResources(Column0, "Column0");
            resources.ApplyResources(Column1, "Column1");

            resources.ApplyResources(bt_Add, "bt_Add");
            bt_Add.Name = "bt_Add";
            bt_Add.UseVisualStyleBackColor = true;
            bt_Add.Click += new EventHandler(bt_Add_Click);

            resources.ApplyResources(bt_Remove, "bt_Remove");
            bt_Remove.Name = "bt_Remove";
            bt_Remove.UseVisualStyleBackColor = true;
            bt_Remove.Click += new EventHandler(bt_Remove_Click);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl1);
            Name = "OptionControl";
            tabControl1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            ResumeLayout(false);
        }
    };
}
