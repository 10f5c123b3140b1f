/*
 * Shows two read-only grids, one of installed products with VirtualControl products left out and
 * one of VirtualControl instances read from VPLCPool, plus a property grid that edits the settings
 * of whichever row is selected. The constructor registers MessageService callbacks for connection,
 * product and device-info changes; these rebuild or clear the grids and enable or disable the
 * instance tools. Most toolbar handlers share one guard: return if MainEditor.AsyncInProgress is
 * set, return if the user keeps unsaved settings, then set the flag, discard the settings, run the
 * action and clear the flag. Actions run between StartLengthyOperation and FinishLengthyOperation,
 * report through UpdateMessage and call RefreshInstallationStatusAndVersion afterwards. Which grid
 * and row own the shown settings is kept in prevSelectedDgv and prevSelectedRowIndex so a rebuild
 * can restore it, and selecting a row in one grid clears the other grid's selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using ELREVIA.VirtualPlcCommunicator;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views 
{
    using System.IO;

    [AssociatedOnlineHelpTopic("elrevia_control_sl.chm::/_rtsl_dlg_deploy_operation.html")]
    public partial class MainEditorTab_Operation : UserControl
    {
        #region private datafields

        /// <summary>
        /// Used for product lookup by name, the installed and all-products lists, and the refresh
        /// after each action; the busy flag and lengthy-operation calls are static members reached
        /// through the MainEditor type instead.
        /// </summary>
        private readonly MainEditor mainEditor;

        /// <summary>
        /// These localized texts are written into the state cells and later compared against those
        /// same cells to decide whether the property grid may be edited, so both uses must share
        /// this exact text.
        /// </summary>
        private readonly string STATE_RUNNING = Resources.ProductState_Running;
        private readonly string STATE_STOPPED = Resources.ProductState_Stopped;

        /// <summary>
        /// Hold the delegate currently attached to each action button, so HandleButtonsLogic can
        /// detach it before attaching the one for the newly selected product; without this, one
        /// click would run the handler of every product selected before.
        /// </summary>
        private EventHandler RemoveBootAppHandler;
        private EventHandler OpenWbmHandler;

        /// <summary>
        /// -1 means no row is remembered; together with _prevSelectedDgv, which is null when
        /// neither grid owns the settings, this records the row whose settings pg_settings shows.
        /// </summary>
        private int _prevSelectedRowIndex = -1;
        private DataGridView _prevSelectedDgv;

        #endregion

        #region custom properties

        private int prevSelectedRowIndex
        {
            get => _prevSelectedRowIndex;
            set => _prevSelectedRowIndex = value;
        }

        private DataGridView prevSelectedDgv
        {
            get => _prevSelectedDgv;
            set => _prevSelectedDgv = value;
        }

        #endregion

        public MainEditorTab_Operation(MainEditor mainEditor)
        {
            // Controls must exist before the callbacks below can touch them, and mainEditor must
            // be set before any callback that reads the product list fires.
            InitializeComponent();
            this.mainEditor = mainEditor;

            MessageService.OnConnectedChanged(OnConnectedChanged);
            MessageService.OnProductsUpdated(OnProductsUpdated);
            MessageService.OnDeviceInfoUpdated(OnDeviceInfoUpdated);
        }

        /// <summary>
        /// Handles the enabling and disabling of instance management based on if the device has python and a working container engine.
        /// It disables the instances list and its toolbar.
        /// </summary>
        /// <param name="deviceInfo"></param>
        private void OnDeviceInfoUpdated(DeviceInfo deviceInfo)
        {
            // You can't manage instance if the device doesn't have python or doesn't have a working container engine
            dgv_vplc.Enabled = deviceInfo.HasPython && deviceInfo.ContainerEngine != ContainerEngine.None;
            // List and toolbar share one condition, so instance management needs both a Python
            // install and a container engine other than None; the products grid is not affected.
            ts_vplc.Enabled = deviceInfo.HasPython && deviceInfo.ContainerEngine != ContainerEngine.None;
        }

        /// <summary>
        /// Handle anything that needs to be updated when the a product/instance has been added/removed/updated.
        /// </summary>
        private void OnProductsUpdated()
        {
            // Packages are rebuilt first, then instances; each rebuild restores the selection only
            // if its own grid owned it.
            UpdatePackagesList();
            UpdateVplcList();   
        }
        
        #region Lists manipulation

        /// <summary>
        /// Update the list of installed products, VirtualControl products excluded.
        /// </summary>
        private void UpdatePackagesList()
        {
            // Rows are rebuilt from scratch on every call, so a remembered row index may now point
            // at a different or missing row; RestoreSelection clamps it.
            dgv_packages.Rows.Clear();

            foreach (ProductBase product in mainEditor.GetInstalledProducts())
            {
                //If it is a vplc product, don't add to the list.
                if (product is VirtualControl) continue;

                var row = new List<string>();
                row.Add(product.ProductName);
                // State is read from IsRunning at the moment of the rebuild and is only as fresh
                // as the last update.
                string status = product.IsRunning() ? STATE_RUNNING : STATE_STOPPED;
                row.Add(status);
                dgv_packages.Rows.Add(row.ToArray());
            }

            // Only the grid that owned the selection restores it and reloads its settings; the
            // other grid has its selection cleared so no row looks selected after the rows are
            // added.
            if (prevSelectedDgv == dgv_packages)
            {
                RestoreSelection();
                HandlePackageSettingsLogic();
            }
            else
            {
                dgv_packages.ClearSelection();
            }

            AutoResizeColumns(dgv_packages);
        }

        /// <summary>
        /// Reselects the remembered row after a rebuild and decides whether its settings can be
        /// edited.
        /// </summary>
        private void RestoreSelection()
        {
            // Nothing remembered, so nothing to restore.
            if (prevSelectedDgv == null || prevSelectedRowIndex == -1)
            {
                return;
            }

            // The owning grid is now empty: the settings are cleared and the index forgotten,
            // while prevSelectedDgv keeps pointing at that grid.
            if (prevSelectedDgv.Rows.Count == 0)
            {
                pg_settings.SelectedObject = null;
                pg_settings.Enabled = false;
                prevSelectedRowIndex = -1;
                return;
            }

            // Clamp to the last row, e.g. a remembered index of 4 with only 3 rows left becomes 2.
            if (prevSelectedDgv.Rows.Count <= prevSelectedRowIndex)
            {
                prevSelectedRowIndex = prevSelectedDgv.Rows.Count - 1;
            }

            prevSelectedDgv.Rows[prevSelectedRowIndex].Selected = true;
            // Column 1 is the state column in both grids, so this test works for products and
            // instances alike; editing is allowed only when the row shows the stopped text.
            pg_settings.Enabled = prevSelectedDgv.Rows[prevSelectedRowIndex].Cells[1].Value.ToString() == STATE_STOPPED;
        }

        /// <summary>
        /// Update the list of VirtualControl instances (also sometimes referred to as "vplcs" in event handler names and such).
        /// </summary>
        private void UpdateVplcList()
        {
            // VPLCPool.Update is called before DictInstances is read, so the grid reflects the
            // pool as refreshed by that call.
            MainEditor.StartLengthyOperation();

            VPLCPool.Update();
            dgv_vplc.Rows.Clear();

            foreach (var keyvaluepair in VPLCPool.DictInstances)
            {
                var instance = keyvaluepair.Value;

                var row = new List<string>();
                row.Add(keyvaluepair.Key);
                // Running maps to the running text, Idle to the stopped text, Unknown to the
                // unknown text, and any other status to the does-not-exist text.
                row.Add((instance.Status == Status.Running) ? STATE_RUNNING :
                         (instance.Status == Status.Idle) ? STATE_STOPPED :
                         (instance.Status == Status.Unknown) ? Resources.ProductState_Unknown : Resources.ProductState_DoesNotExist);
                row.Add(VirtualControlUtil.ProductTypeToString(keyvaluepair.Value.ProductType));
                // Dependencies are joined with ", "; an instance without dependencies gets an
                // empty cell.
                row.Add(String.Join(", ", VPLCPool.GetDependencies(instance)));

                dgv_vplc.Rows.Add(row.ToArray());
            }

            // Same restore-or-clear rule as for the products grid.
            if (prevSelectedDgv == dgv_vplc)
            {
                RestoreSelection();
                HandleVplcSettingsLogic();
            }
            else
            {
                dgv_vplc.ClearSelection();
            }


            AutoResizeColumns(dgv_vplc);
            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Resize the columns so they encapsulate the contents.
        /// </summary>
        /// <param name="dgv"></param>
        private void AutoResizeColumns(DataGridView dgv)
        {
            // Columns are measured with AllCells, the widths recorded, the mode switched to None
            // and the widths written back, so the columns start at content width but become fixed
            // values that no longer resize themselves.
            dgv.ScrollBars = ScrollBars.None;
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dgv.AutoResizeColumns();

            // Widths are captured by column index while auto-sizing is active, because switching
            // to None keeps no measurement of its own.
            List<int> newSizes = new List<int>();
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                newSizes.Add(column.Width);
            }

            // From here on the widths are plain values that the loop below restores index by
            // index.
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            for (var i = 0; i < newSizes.Count; i++)
            {
                dgv.Columns[i].Width = newSizes[i];
            }

            // Scroll bars are hidden while measuring and turned back on afterwards.
            dgv.ScrollBars = ScrollBars.Both;

            //item.Enabled may not be true if the package containing the tab is closed
            //and only the operation tab is left.
            foreach (var item in dgv.Controls)
            {
                ((Control)item).Enabled = true;
            }
        }

        /// <summary>
        /// Handle the connected state variable.
        /// </summary>
        /// <param name="isConnected"></param>
        private void OnConnectedChanged(bool isConnected)
        {
            // Runs on both connect and disconnect: the remembered selection, the settings and the
            // Save button are always reset, so a reconnect starts with nothing selected.
            lb_disconnected.Visible = !isConnected;
            pg_settings.SelectedObject = null;
            pg_settings.Enabled = false;
            prevSelectedDgv = null;
            prevSelectedRowIndex = -1;
            // Passing false also clears the error shown next to the Save button, since pg_settings
            // was emptied just before.
            SetSaveEnabled(false);
            // Disabling the whole control blocks every toolbar and grid while disconnected.
            Enabled = isConnected;

            if (!isConnected)
            {
                // On disconnect the grids are emptied; on connect they are left as they are and
                // get refilled by the update callbacks or the refresh buttons.
                dgv_packages.Rows.Clear();
                dgv_vplc.Rows.Clear();
            }
        }

        #endregion

        #region Package/Products tab Button EventHandlers

        /// <summary>
        /// Starts the selected Product.
        /// </summary>
        private void StartSelectedProduct()
        {
            // Only the first selected row is used; the product is found by the name shown in its
            // product cell.
            if (dgv_packages.SelectedRows.Count > 0)
            {
                MainEditor.StartLengthyOperation();

                var product = this.mainEditor.GetProductByName(dgv_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString());

                // Start returns a success flag that only selects which message is shown.
                if (product.Start())
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStart, product.ProductName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStart, product.ProductName), Severity.Error);
                }

                // The refresh runs while the lengthy operation is still open, before
                // FinishLengthyOperation.
                mainEditor.RefreshInstallationStatusAndVersion();
                MainEditor.FinishLengthyOperation();
            }
        }

        /// <summary>
        /// Starts all Products.
        /// </summary>
        private void startAllProducts()
        {
            // Starts each listed product in grid order with one message per product; a failure
            // does not stop the loop, e.g. with three rows where the second fails the user sees
            // info, error, info.
            MainEditor.StartLengthyOperation();

            for (int i = 0; i < dgv_packages.Rows.Count; i++)
            {
                // Names come from the grid as last rebuilt, not from a fresh product list.
                var product = this.mainEditor.GetProductByName(dgv_packages.Rows[i].Cells["pckg_col_product"].Value.ToString());

                if (product.Start())
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStart, product.ProductName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStart, product.ProductName), Severity.Error);
                }
            }

            // One refresh after the whole loop instead of one per product.
            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Stop the selected Product.
        /// </summary>
        private void StopSelectedProduct()
        {
            // Mirror of StartSelectedProduct, calling Stop and showing the stop messages.
            if (dgv_packages.SelectedRows.Count > 0)
            {
                MainEditor.StartLengthyOperation();

                var product = this.mainEditor.GetProductByName(dgv_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString());

                if (product.Stop())
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStop, product.ProductName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStop, product.ProductName), Severity.Error);
                }

                mainEditor.RefreshInstallationStatusAndVersion();
                MainEditor.FinishLengthyOperation();
            }
        }

        /// <summary>
        /// Stop all Products.
        /// </summary>
        private void stopAllProducts()
        {
            // Mirror of startAllProducts: one Stop per row, one message each, one refresh at the
            // end.
            MainEditor.StartLengthyOperation();

            for (int i = 0; i < dgv_packages.Rows.Count; i++)
            {
                var product = this.mainEditor.GetProductByName(dgv_packages.Rows[i].Cells["pckg_col_product"].Value.ToString());

                if (product.Stop())
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStop, product.ProductName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStop, product.ProductName), Severity.Error);
                }
            }

            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Show the logs of the selected product.
        /// </summary>
        private void ShowLogs()
        {
            // An empty command means there is nothing to show and no dialog opens.
            var logsCommand = "";

            if (dgv_vplc.SelectedRows.Count > 0)
            {
                // For an instance the pool returns a log path; an empty path leaves the command
                // empty, otherwise it becomes a tail command over the last 10000 lines.
                logsCommand = VPLCPool.GetProductLogPathByInstanceName(dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString());
                if (logsCommand != "")
                {
                    logsCommand = "tail -n 10000 " + logsCommand;
                }

            }
            // Packages are checked second, so a package selection overrides an instance one;
            // normally only one grid has a selection, since selecting in one grid clears the
            // other.
            if (dgv_packages.SelectedRows.Count > 0)
            {
                var product = this.mainEditor.GetProductByName(dgv_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString());
                // For a product the command is taken as is from Log_FilenameCmd, without the tail
                // prefix.
                logsCommand = product.Log_FilenameCmd;
            }

            if (logsCommand != "")
            {
                // The command string is handed to a modal form that shows the logs.
                GetLogsForm getLogsForm = new GetLogsForm(logsCommand);
                getLogsForm.ShowDialog();
            }
        }

        /// <summary>
        /// Refresh the packages list.
        /// </summary>
        private void bt_refresh_Click(object sender, EventArgs e)
        {
            // AsyncInProgress acts as a busy flag shared through MainEditor, so a click arriving
            // while another guarded handler runs is ignored.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            // KeepSettings is true when the shown settings are dirty and the user cancels the
            // unsaved-changes warning; the refresh is then skipped and the edits stay.
            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            // The settings are dropped before the rebuild so the property grid does not go on
            // showing an object for a row that may be gone.
            DiscardSettings();
            UpdatePackagesList();
            // Reset on the normal path only; the guarded call has no finally, so an exception in
            // the rebuild would leave the flag set.
            MainEditor.AsyncInProgress = false;
        }

        #endregion

        #region VirtualControl instances tab Button Eventhandlers

        /// <summary>
        /// Start the selected instances.
        /// </summary>
        private void OnStartSelectedInstances()
        {
            // Only the first selected row is started, passed as a one-element list because
            // VPLCPool.Start takes a list of names.
            if (dgv_vplc.SelectedRows.Count > 0)
            {
                MainEditor.StartLengthyOperation();

                MainEditor.NextTask(Resources.Task_Starting_Instances);

                string instanceName = dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString();
                var list = new List<string>() { instanceName };

                // The pool returns one success flag for the list, which here holds a single name.
                if (VPLCPool.Start(list))
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStart, instanceName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStart, instanceName), Severity.Error);
                }

                mainEditor.RefreshInstallationStatusAndVersion();

                MainEditor.FinishLengthyOperation();
            }
        }

        /// <summary>
        /// Stop the selected instance.
        /// </summary>
        private void OnStopSelectedInstances()
        {
            if (dgv_vplc.SelectedRows.Count > 0)
            {
                MainEditor.StartLengthyOperation();

                MainEditor.NextTask(Resources.Task_Stopping_Instances);

                // Stops each selected row separately with its own message; MultiSelect is off in
                // the designer, so this is at most one row.
                for (int i = 0; i < dgv_vplc.SelectedRows.Count; i++)
                {
                    var name = dgv_vplc.SelectedRows[i].Cells["vplc_col_instance"].Value.ToString();

                    if (VPLCPool.Stop(name))
                    {
                        UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessStop, name), Severity.Information);
                    }
                    else
                    {
                        UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorStop, name), Severity.Error);
                    }
                }

                mainEditor.RefreshInstallationStatusAndVersion();

                MainEditor.FinishLengthyOperation();
            }
        }

        /// <summary>
        /// Start all instances.
        /// </summary>
        private void OnStartAllVplc()
        {
            MainEditor.StartLengthyOperation();

            MainEditor.NextTask(Resources.Task_Starting_Instances);

            // Collects every instance name from the grid as last rebuilt and starts them with one
            // call, so there is one message for the whole batch instead of one per instance.
            List<string> list = new List<string>();
            for (int i = 0; i < dgv_vplc.Rows.Count; i++)
            {
                list.Add(dgv_vplc.Rows[i].Cells["vplc_col_instance"].Value.ToString());
            }

            if (VPLCPool.Start(list))
            {
                UpdateMessage.ShowMessage(Resources.Info_SuccessStartAllInstances, Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_ErrorStartAllInstances, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Stop all Instances.
        /// </summary>
        private void OnStopAllVplc()
        {
            MainEditor.StartLengthyOperation();

            MainEditor.NextTask(Resources.Task_Stopping_Instances);

            // StopAll takes no names, so it does not depend on the grid's rows.
            if (VPLCPool.StopAll())
            {
                UpdateMessage.ShowMessage(Resources.Info_SuccessStopAllInstances, Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_ErrorStopAllInstances, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Same guard pattern as the other toolbar handlers, wrapping OnAddInstanceClick.
        /// </summary>
        private void bt_add_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnAddInstanceClick();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Add a new instance.
        /// </summary>
        private void OnAddInstanceClick()
        {
            // Only products that are VirtualControl and installable are offered to the form,
            // together with the names already used in the pool.
            var packageVirtualControl = mainEditor.AllProducts.Where(prod => (prod is VirtualControl) && prod.IsInstallable).Select(prod => prod as VirtualControl).ToList();
            List<string> instanceNames = new List<string>();
            instanceNames.AddRange(VPLCPool.DictInstances.Keys);
            AddNewInstanceForm form = new AddNewInstanceForm(packageVirtualControl, instanceNames);

            // Cancelling returns before StartLengthyOperation, so no Start/Finish pair is left
            // open.
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            MainEditor.StartLengthyOperation();

            // The form's InstanceName, Image and ProductType are passed straight to AddInstance.
            if (VPLCPool.AddInstance(form.InstanceName, form.Image, form.ProductType))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessAddInstance, form.InstanceName), Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorAddInstance, form.InstanceName), Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Same guard pattern, wrapping the single-instance delete.
        /// </summary>
        private void bt_delete_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnDeleteSelectedInstances();
            MainEditor.AsyncInProgress = false;
        }
        
        /// <summary>
        /// Delete the selected instance.
        /// </summary>
        private void OnDeleteSelectedInstances()
        {
            // Nothing selected means nothing to delete and no prompt is shown.
            if (dgv_vplc.SelectedRows.Count == 0)
            {
                return;
            }

            string instanceName = dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString();

            string dependee;
            // If another instance depends on this one, a warning names that instance and the
            // delete stops before the confirmation prompt.
            if (VPLCPool.InstanceIsDependency(instanceName, out dependee))
            {
                GeneralUtils.ShowWarningMessage(Resources.Warning_IsDependencyTitle, string.Format(Resources.Warning_IsDependencyMessage, dependee), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only an explicit Yes continues; No or closing the box leaves the instance alone.
            if (MessageBox.Show(string.Format(Resources.Remove_Instance_Confirm_User, instanceName), Resources.Remove_Instance_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            MainEditor.StartLengthyOperation();

            // The single name is wrapped in an array because DeleteInstances works on a set of
            // names.
            if (VPLCPool.DeleteInstances(new string[] { instanceName }))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessDelete, instanceName), Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorDeleteInstance, instanceName), Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }
        

        /// <summary>
        /// Same guard pattern, wrapping the duplicate action.
        /// </summary>
        private void bt_duplicate_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnDuplicateSelectedInstance();
            MainEditor.AsyncInProgress = false;
        }
        
        /// <summary>
        /// Duplicate the selected instance.
        /// </summary>
        private void OnDuplicateSelectedInstance()
        {
            // Needs exactly one selected row; with none the click does nothing.
            if (dgv_vplc.SelectedRows.Count != 1)
            {
                return;
            }

            string instanceName = dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString();
            List<string> instanceNames = new List<string>();
            instanceNames.AddRange(VPLCPool.DictInstances.Keys);
            // The dialog starts from the source name and receives the existing names; its
            // InstanceName becomes the copy's name.
            InstanceNameForm nameForm = new InstanceNameForm(instanceName, instanceNames);

            if (nameForm.ShowDialog() == DialogResult.OK)
            {
                MainEditor.StartLengthyOperation();

                if (VPLCPool.DuplicateInstance(instanceName, nameForm.InstanceName))
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Duplicating_Successful, instanceName, nameForm.InstanceName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Error_Duplicating_Failed, instanceName), Severity.Error);
                }

                mainEditor.RefreshInstallationStatusAndVersion();

                MainEditor.FinishLengthyOperation();
            }
        }

        /// <summary>
        /// Same guard pattern, wrapping the export action.
        /// </summary>
        private void bt_export_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnExportSelectedInstance();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Export the selected instance to a compressed zip.
        /// </summary>
        private void OnExportSelectedInstance()
        {
            // Needs exactly one selected row, as duplicate does.
            if (dgv_vplc.SelectedRows.Count != 1)
            {
                return;
            }

            var instanceName = dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString();

            // The lengthy operation is already open while the file dialog is shown, and
            // FinishLengthyOperation and the refresh also run when the dialog is cancelled.
            MainEditor.StartLengthyOperation();

            var saveFileDialog = new OpenFileDialog();
            saveFileDialog.Title = string.Format(Resources.Instance_Export_Filedialog_Title, instanceName);
            saveFileDialog.Filter = "vplc archive (*.zip)|*.zip";
            saveFileDialog.FileName = instanceName + ".zip";
            // With CheckFileExists off, the file dialog accepts a name that does not exist yet, so
            // it can pick the target zip; the default name is the instance name plus ".zip".
            saveFileDialog.CheckFileExists = false;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (VPLCPool.ExportInstance(instanceName, saveFileDialog.FileName))
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Exporting_Successful, instanceName), Severity.Information);
                }
                else
                {
                    UpdateMessage.ShowMessage(string.Format(Resources.Instance_Exporting_Failed, instanceName), Severity.Error);
                }
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Same guard pattern, wrapping the import action.
        /// </summary>
        private void bt_import_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnImportSelectedInstance();
            MainEditor.AsyncInProgress = false;
        }


        /// <summary>
        /// Import a compressed zip as a new instance.
        /// </summary>
        private void OnImportSelectedInstance()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Resources.Instance_Import_Filedialog_Title;
            openFileDialog.Filter = "vplc archive (*.zip)|*.zip";
            // Here the file must exist, since it is read as the archive to import.
            openFileDialog.CheckFileExists = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The suggested name is the file name with every ".zip" removed, e.g. "line1.zip"
                // gives "line1" and "a.zip.zip" gives "a".
                var defaultName = Path.GetFileName(openFileDialog.FileName).Replace(".zip", "");
                List<string> instanceNames = new List<string>();
                instanceNames.AddRange(VPLCPool.DictInstances.Keys);
                var nameForm = new InstanceNameForm(defaultName, instanceNames);

                // Both dialogs must end with OK; cancelling either returns before any lengthy
                // operation starts.
                if (nameForm.ShowDialog() == DialogResult.OK)
                {
                    MainEditor.StartLengthyOperation();

                    // The name chosen in the dialog, not the file name, becomes the new instance's
                    // name.
                    if (VPLCPool.ImportInstance(nameForm.InstanceName, openFileDialog.FileName))
                    {
                        UpdateMessage.ShowMessage(string.Format(Resources.Instance_Importing_Successful, nameForm.InstanceName), Severity.Information);
                    }
                    else
                    {
                        UpdateMessage.ShowMessage(string.Format(Resources.Instance_Importing_Failed, nameForm.InstanceName), Severity.Error);
                    }

                    mainEditor.RefreshInstallationStatusAndVersion();

                    MainEditor.FinishLengthyOperation();
                }
            }
        }

        /// <summary>
        /// Delete all instances.
        /// </summary>
        private void OnDeleteAllInstances()
        {
            // One confirmation covers all instances; unlike the single delete, no dependency check
            // is made.
            if (MessageBox.Show(Resources.Remove_All_Instances_Confirm_User, Resources.Remove_All_Instances_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            MainEditor.StartLengthyOperation();

            // Names come from the grid rows as last rebuilt and are deleted with one call and one
            // message.
            List<string> list = new List<string>();
            for (int i = 0; i < dgv_vplc.Rows.Count; i++)
            {
                list.Add(dgv_vplc.Rows[i].Cells["vplc_col_instance"].Value.ToString());
            }

            if (VPLCPool.DeleteInstances(list.ToArray()))
            {
                UpdateMessage.ShowMessage(Resources.Info_SuccessDeleteAllInstances, Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_DeleteAllInstances, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Same guard pattern, wrapping the delete-all action.
        /// </summary>
        private void bt_deleteallinstances_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnDeleteAllInstances();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Purge all instances.
        /// </summary>
        private void OnPurge()
        {
            // Purge needs its own confirmation and uses no grid data; success or failure is
            // reported as one message.
            if (MessageBox.Show(Resources.Purge_Confirm_User, Resources.Purge_Confirm_User_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            MainEditor.StartLengthyOperation();

            MainEditor.NextTask(Resources.Task_Purge);

            if (VPLCPool.Purge())
            {
                UpdateMessage.ShowMessage(Resources.Info_SuccessPurgeAllInstances, Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_ErrorPurgeAllInstances, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Same guard pattern, wrapping the purge.
        /// </summary>
        private void bt_purge_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnPurge();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Refresh the instances list.
        /// </summary>
        private void bt_refresh_vplc_Click(object sender, EventArgs e)
        {
            // Same guard pattern as the packages refresh, rebuilding the instance grid instead.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            UpdateVplcList();
            MainEditor.AsyncInProgress = false;
        }

        #endregion
        #region DataGridView EventHandlers

        private void dgv_packages_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // While busy, clicks are ignored entirely and neither buttons nor settings change.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            // Mono raises CellClick before it selects the clicked row.
            if (e.RowIndex >= 0)
            {
                dgv_packages.Rows[e.RowIndex].Selected = true;
            }

            // Held while the settings logic runs, so other guarded handlers return early
            // meanwhile.
            MainEditor.AsyncInProgress = true;
            if (dgv_packages.SelectedRows.Count > 0)
            {
                // The action buttons follow the selected product; a header click with no selected
                // row leaves them as they were.
                HandleButtonsLogic(dgv_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString());
            }
            HandlePackageSettingsLogic();
            // Runs after the package logic has cleared the instance selection, so it takes its
            // no-selection branch and disables the instance start, stop, export and duplicate
            // buttons.
            HandleVplcSettingsLogic();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Hides all the action buttons, they will show when a product is selected if this product has the interface enabled.
        /// </summary>
        private void HideActionButtons()
        {
            // Called before each product lookup and on every instance click, because these actions
            // exist only for products.
            bt_remove_bootapp.Visible = false;
            bt_open_wbm.Visible = false;
        }

        /// <summary>
        /// Handles the showing of the action button for the currently selected product.
        /// </summary>
        /// <param name="productName"></param>
        private void HandleButtonsLogic(string productName)
        {
            // A product not found by name leaves both buttons hidden.
            HideActionButtons();

            var selectedProduct = mainEditor.GetProductByName(productName);

            if (selectedProduct == null)
            {
                return;
            }

            // Each button appears only if the product implements the matching interface; a product
            // may implement both, one or neither.
            var isRemoveBootApp = (selectedProduct as IRemoveBootApp);
            if (isRemoveBootApp != null)
            {
                bt_remove_bootapp.Visible = true;
                // Removing the old delegate first keeps exactly one handler attached; removing
                // null on the first pass has no effect.
                bt_remove_bootapp.Click -= RemoveBootAppHandler;
                RemoveBootAppHandler = new EventHandler(isRemoveBootApp.RemoveBootApp);
                bt_remove_bootapp.Click += RemoveBootAppHandler;
            }

            var isOpenWbm = (selectedProduct as IOpenWbm);
            if (isOpenWbm != null)
            {
                bt_open_wbm.Visible = true;
                bt_open_wbm.Click -= OpenWbmHandler;
                OpenWbmHandler = new EventHandler(isOpenWbm.OpenWbm);
                bt_open_wbm.Click += OpenWbmHandler;
            }
        }

        #region Settings

        /// <summary>
        /// Not dirty means false with no prompt; dirty shows the warning, and only Cancel keeps the
        /// edits, while OK lets the caller discard them.
        /// </summary>
        private bool KeepSettings()
        {
            return SettingsAreDirty() && ShowUnsavedChangesWarning() == DialogResult.Cancel;
        }

        /// <summary>
        /// Handles enabling/disabling of the ability to start/stop the selected product.
        /// </summary>
        private void HandlePackageSettingsLogic()
        {
            // With no product selected, the product start and stop buttons are disabled and the
            // settings are left alone.
            if (dgv_packages.SelectedRows.Count == 0)
            {
                ts_pckg_start_selected.Enabled = false;
                ts_pckg_stop_selected.Enabled = false;
                return;
            }

            // When the user keeps unsaved edits, the click is undone by reselecting the row that
            // owns them, which may sit in the instance grid.
            if (KeepSettings())
            {
                dgv_packages.ClearSelection();
                prevSelectedDgv.Rows[prevSelectedRowIndex].Selected = true;
                return;
            }

            // From here the products grid owns the settings, which is what later rebuilds use to
            // restore this row.
            prevSelectedDgv = dgv_packages;
            prevSelectedRowIndex = dgv_packages.SelectedRows[0].Index;

            // Clearing the other grid keeps a single selection across both grids, which ShowLogs
            // and the rebuild logic rely on.
            dgv_vplc.ClearSelection(); //Assume package gets selected, deselect vplc tab.

            // Delete works only on instances, so it is turned off whenever a product is selected.
            bt_delete.Enabled = false;
            ts_pckg_start_selected.Enabled = true;
            ts_pckg_stop_selected.Enabled = true;

            ts_vplc_start_selected.Enabled = false;
            ts_vplc_stop_selected.Enabled = false;

            // Only products implementing IGetEditableProperties have settings; SetSaveEnabled is
            // handed over as the callback through which their property object toggles the Save
            // button.
            IGetEditableProperties editableProductConfig = this.mainEditor.GetProductByName(dgv_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString()) as IGetEditableProperties;
            if (editableProductConfig != null)
            {
                MainEditor.StartLengthyOperation();
                //Only enable the ability to change the settings if the selected product is offline.
                pg_settings.Enabled = dgv_packages.SelectedRows[0].Cells["pckg_col_state"].Value.ToString() == STATE_STOPPED;
                // The product computes its properties here inside the lengthy operation; a null
                // result returns before SelectedObject and the Save state are touched.
                object editableProps = editableProductConfig.GetEditableProperties(SetSaveEnabled);

                if (editableProps == null)
                {
                    MainEditor.FinishLengthyOperation();
                    return;
                }

                pg_settings.SelectedObject = editableProps;
                MainEditor.FinishLengthyOperation();
            }
            else
            {
                // A product without editable settings empties and disables the property grid.
                DiscardSettings();
            }
            // A freshly loaded object starts with Save disabled until its callback reports a
            // change.
            SetSaveEnabled(false);
        }

        /// <summary>
        /// Only the property grid is reset; the Save button and its error marker are left for
        /// SetSaveEnabled to handle.
        /// </summary>
        private void DiscardSettings()
        {
            pg_settings.SelectedObject = null;
            pg_settings.Enabled = false;
        }

        #endregion

        private void dgv_vplc_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The product action buttons are hidden even when the click is then ignored because
            // another operation is busy.
            HideActionButtons();

            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            // Mono raises CellClick before it selects the clicked row.
            if (e.RowIndex >= 0)
            {
                dgv_vplc.Rows[e.RowIndex].Selected = true;
            }

            // A click that selects no row, such as one on an empty grid, changes nothing else.
            if (dgv_vplc.SelectedRows.Count == 0)
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            HandleVplcSettingsLogic();
            // Runs after the instance logic has cleared the product selection, so it disables the
            // product start and stop buttons.
            HandlePackageSettingsLogic();
            MainEditor.AsyncInProgress = false;
        }

        #endregion
        #region Settings tab

        private bool SettingsAreDirty()
        {
            // Only an IEditableProperties object can be dirty; an empty grid or any other object
            // counts as clean.
            if (pg_settings.SelectedObject == null || !(pg_settings.SelectedObject is IEditableProperties))
            {
                return false;
            }
            return (pg_settings.SelectedObject as IEditableProperties).IsDirty();
        }

        /// <summary>
        /// Handles enabling/disabling of the ability to start/stop/export/delete the selected instance.
        /// </summary>
        private void HandleVplcSettingsLogic()
        {
            // With no instance selected, the four per-instance buttons are disabled and the
            // settings are left alone.
            if (dgv_vplc.SelectedRows.Count == 0)
            {
                ts_vplc_start_selected.Enabled = false;
                ts_vplc_stop_selected.Enabled = false;
                ts_vplc_export.Enabled = false;
                ts_vplc_duplicate.Enabled = false;
                return;
            }

            // Keeping unsaved edits undoes the click by reselecting the row that owns them.
            if (KeepSettings())
            {
                dgv_vplc.ClearSelection();
                prevSelectedDgv.Rows[prevSelectedRowIndex].Selected = true;
                return;
            }

            // From here the instance grid owns the settings, so rebuilds restore this row.
            prevSelectedDgv = dgv_vplc;
            prevSelectedRowIndex = dgv_vplc.SelectedRows[0].Index;

            dgv_packages.ClearSelection(); //Assume instance was selected, deselect for package tab.

            bt_delete.Enabled = true;
            ts_vplc_start_selected.Enabled = true;
            ts_vplc_stop_selected.Enabled = true;
            ts_vplc_export.Enabled = true;
            ts_vplc_duplicate.Enabled = true;

            ts_pckg_start_selected.Enabled = false;
            ts_pckg_stop_selected.Enabled = false;
            // If the pool no longer has the shown name, a warning appears and the method returns
            // with the buttons already enabled and the property grid unchanged.
            string instanceName = dgv_vplc.SelectedRows[0].Cells["vplc_col_instance"].Value.ToString();
            if (!VPLCPool.DictInstances.ContainsKey(instanceName))
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Warning_NoInstanceFound, instanceName), Severity.Warning);
                return;
            }

            MainEditor.StartLengthyOperation();

            // The pool builds the editable object and receives SetSaveEnabled as the callback for
            // later changes.
            object editableProps = VPLCPool.GetEditableProperties(instanceName, SetSaveEnabled);
            pg_settings.SelectedObject = editableProps;

            //Only enable the ability to change the settings if the selected instance is offline.
            pg_settings.Enabled = dgv_vplc.SelectedRows[0].Cells["vplc_col_state"].Value.ToString() == STATE_STOPPED;

            // A freshly loaded object starts with Save disabled, as for products.
            SetSaveEnabled(false);

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Handles the enabling/disabling of the ability to save configuration settings.
        /// </summary>
        /// <param name="buttonEnabled"></param>
        private void SetSaveEnabled(bool buttonEnabled)
        {
            // Called by the code here and by editable objects through the callback; true means an
            // unsaved valid change exists.
            bt_save_config.Enabled = buttonEnabled;

            if (buttonEnabled) //Configuration was changed, save should be possible, so don't show any errors and return.
            {
                ep_save_config.Clear();
                return;
            }

            // With Save disabled, a dirty object gets its error text shown next to the Save
            // button, while a clean or missing object clears any marker, e.g. an edit that fails
            // validation leaves the object dirty and shows its text.
            if (pg_settings.SelectedObject == null || !(pg_settings.SelectedObject is IEditableProperties) || !(pg_settings.SelectedObject as IEditableProperties).IsDirty())
            {
                //No object is selected, or the selected object is not editable so clear the errors.
                ep_save_config.Clear();
            }
            else
            {
                //Error provider wants the Label or Button control instantiated under it, doesn't do anything with it, other than as a check to permit showing of the errors.
                ep_save_config.SetError(bt_save_config, (pg_settings.SelectedObject as IEditableProperties).GetErrorProviderText());
            }
        }

        #endregion
        #region Event Handling

        private void MainEditorTab_Operation_Load(object sender, EventArgs e)
        {
            // Any row the grids selected on their own before first display is cleared so no
            // settings appear owned.
            dgv_vplc.ClearSelection();
            dgv_packages.ClearSelection();

            AutoResizeColumns(dgv_vplc);
            AutoResizeColumns(dgv_packages);

            // Delete stays off until an instance row is selected by HandleVplcSettingsLogic.
            bt_delete.Enabled = false;

            // Widths are computed from the initial panel sizes and again each time the splitter
            // moves.
            SetLeftWidth();
            SetRightWidth();
        }

        private void SetRightWidth()
        {
            //Suspend layout while making changes to prevent blinking
            panel_right.SuspendLayout();

            // Group boxes are sized to the panel width minus the splitter width, e.g. a 400 pixel
            // panel with a 4 pixel splitter gives 396.
            gb_settings.Width = panel_right.Width - split_container.SplitterWidth;
            gb_actions.Width = panel_right.Width - split_container.SplitterWidth;

            panel_right.ResumeLayout();
        }

        private void SetLeftWidth()
        {
            //Suspend layout while making changes to prevent blinking
            panel_left.SuspendLayout();

            // Same rule as the right side, applied to the products and instances group boxes.
            gb_services.Width = panel_left.Width - split_container.SplitterWidth;
            gb_vplc.Width = panel_left.Width - split_container.SplitterWidth;

            panel_left.ResumeLayout();
        }

        /// <summary>
        /// Save the configuration settings.
        /// </summary>
        private void bt_save_config_Click(object sender, EventArgs e)
        {
            // Saving uses only the busy guard; there is no unsaved-changes prompt because saving
            // is what the prompt would ask for.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }
            MainEditor.AsyncInProgress = true;

            // Only IEditableProperties objects can be saved; anything else makes the click do
            // nothing but toggle the busy flag.
            IEditableProperties props = pg_settings.SelectedObject as IEditableProperties;
            if (props != null)
            {
                MainEditor.StartLengthyOperation();

                // Only failure is reported; success shows no message here.
                if (!props.Save())
                {
                    UpdateMessage.ShowMessage(Resources.Error_ErrorSavingConfig, Severity.Error);
                }
                MainEditor.FinishLengthyOperation();
                // The refresh runs after FinishLengthyOperation, unlike the actions that refresh
                // inside it.
                mainEditor.RefreshInstallationStatusAndVersion();
            }
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Same guard pattern, wrapping start of all instances.
        /// </summary>
        private void bt_start_all_vplc_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnStartAllVplc();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Same guard pattern, wrapping stop of all instances.
        /// </summary>
        private void bt_stop_all_vplc_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnStopAllVplc();
            MainEditor.AsyncInProgress = false;
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Both sides are resized because moving the splitter changes both panel widths.
            SetLeftWidth();
            SetRightWidth();
        }

        /// <summary>
        /// Same guard pattern, wrapping stop of all products.
        /// </summary>
        private void ts_stop_all_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            stopAllProducts();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Same guard pattern, wrapping start of all products.
        /// </summary>
        private void ts_start_all_Click(object sender, EventArgs e)
        {
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            startAllProducts();
            MainEditor.AsyncInProgress = false;
        }

        private void bt_open_runtimelog_Click(object sender, EventArgs e)
        {
            // Showing logs checks only the busy flag and does not discard settings, so pending
            // edits stay in the property grid.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            ShowLogs();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Handles the event when start instance(s) button is clicked in miniview.
        /// </summary>
        private void ts_vplc_start_selected_Click(object sender, EventArgs e)
        {
            // Same guard pattern, wrapping start of the selected instance.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnStartSelectedInstances();
            MainEditor.AsyncInProgress = false;
        }

        private DialogResult ShowUnsavedChangesWarning()
        {
            // The OK/Cancel result is compared against Cancel by KeepSettings.
            return GeneralUtils.ShowWarningMessage(Resources.Warning_UnsavedChangesTitle, Resources.Warning_UnsavedChangesMessage, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Handles the event when stop instance(s) button is clicked in miniview.
        /// </summary>
        private void ts_vplc_stop_selected_Click(object sender, EventArgs e)
        {
            // Same guard pattern, wrapping stop of the selected instances.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            OnStopSelectedInstances();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Handles the event when start product button is clicked in miniview.
        /// </summary>
        private void ts_pckg_start_selected_Click(object sender, EventArgs e)
        {
            // Same guard pattern, wrapping start of the selected product.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            StartSelectedProduct();
            MainEditor.AsyncInProgress = false;
        }

        /// <summary>
        /// Handles the event when stop product button is clicked in miniview.
        /// </summary>
        private void ts_pckg_stop_selected_Click(object sender, EventArgs e)
        {
            // Same guard pattern, wrapping stop of the selected product.
            if (MainEditor.AsyncInProgress)
            {
                return;
            }

            if (KeepSettings())
            {
                return;
            }

            MainEditor.AsyncInProgress = true;
            DiscardSettings();
            StopSelectedProduct();
            MainEditor.AsyncInProgress = false;
        }

        #endregion
    }
}
