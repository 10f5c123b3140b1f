/*
 * A deploy tab that lists what is installed on a connected device and lets the user install a
 * product version or remove packages and images. Non-VirtualControl products fill the packages
 * grid, and each installed image of a VirtualControl fills a row of the images grid.
 * MessageService events drive the view: connection changes toggle enablement and rebuild the
 * product dropdown, product updates rebuild both grids and the dropdown, and device info decides
 * whether the image UI can be used. Each action wraps its device call in
 * MainEditor.StartLengthyOperation and FinishLengthyOperation, then asks mainEditor to refresh
 * installation status and versions.
 */
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    [AssociatedOnlineHelpTopic("elrevia_control_sl.chm::/_rtsl_dlg_deploy_deployment.html")]
    public partial class MainEditorTab_Deploy : UserControl
    {
        /// <summary>
        /// Source of the product list, installed products and lookup by name; every refresh and
        /// action in this tab reads product data through it.
        /// </summary>
        private readonly MainEditor mainEditor;

        /// <summary>
        /// Constructs new instance of the Dialog
        /// </summary>
        public MainEditorTab_Deploy(MainEditor mainEditor)
        {
            InitializeComponent();

            // initialized with data
            this.mainEditor = mainEditor;

            // Handlers are registered only after InitializeComponent, because each one reads or
            // writes controls created there.
            MessageService.OnConnectedChanged(OnConnectedChanged);
            MessageService.OnProductsUpdated(OnProductsUpdated);
            MessageService.OnDeviceInfoUpdated(OnDeviceInfoUpdated);
        }


        #region MessageService event handling methods
        /// <summary>
        /// The image grid and its toolbar are enabled only when the device reports Python and a
        /// container engine other than None; the packages grid is not affected.
        /// </summary>
        private void OnDeviceInfoUpdated(DeviceInfo deviceInfo)
        {
            //if no python, cannot deploy containers => disable their UI
            dgv_installed_images.Enabled = (deviceInfo.HasPython) && (deviceInfo.ContainerEngine != ContainerEngine.None);
            ts_images.Enabled = (deviceInfo.HasPython) && (deviceInfo.ContainerEngine != ContainerEngine.None);
        }

        /// <summary>
        /// RefreshListLocalProducts empties both dropdowns, so any product or version the user had
        /// picked is dropped on every products update.
        /// </summary>
        private void OnProductsUpdated()
        {
            RefreshListBoxInstalledPackages();
            RefreshListBoxInstalledImages();
            RefreshListLocalProducts();
        }

        /// <summary>
        /// On disconnect the whole control is disabled and the disconnected label is shown; the
        /// calls below recompute each control's state for the new connection.
        /// </summary>
        private void OnConnectedChanged(bool isConnected)
        {
            lb_disconnected.Visible = !isConnected;
            this.Enabled = isConnected;
            UpdateDropdownsEnabled(isConnected);
            // Passing null always disables the install button, which matches the dropdowns being
            // emptied by RefreshListLocalProducts a few lines later.
            UpdateInstallButtonEnabled(null);
            UpdateDeleteButtonsEnabled();

            UpdateRefreshButton(isConnected);
            RefreshListLocalProducts();

            // Runs after the dropdowns are cleared, so no version is selected and this only
            // removes any earlier warning.
            UpdateVersionErrorProvider();
        }
        #endregion

        #region GUi-methods to update GUI
        /// <summary>
        /// Install is enabled only with a connected device, a non-null product and a chosen
        /// version. A product that is not installable also locks the version dropdown and shows its
        /// NonInstallableReasons, joined with newlines, as an error icon next to the button. The
        /// icon is cleared first so a reason from a previously selected product does not linger.
        /// The version dropdown is re-enabled here whatever the connection state.
        /// </summary>
        private void UpdateInstallButtonEnabled(ProductBase selectedProduct)
        {
            ep_install.Clear();

            btn_install.Enabled = DeviceManager.IsConnected && selectedProduct != null && cb_versions.SelectedItem != null;
            cb_versions.Enabled = true;

            if (selectedProduct != null && !selectedProduct.IsInstallable)
            {
                btn_install.Enabled = false;
                cb_versions.Enabled = false;
                ep_install.SetError(btn_install, string.Join("\n", selectedProduct.NonInstallableReasons.ToArray()).ToString());
            }
        }

        private void UpdateDropdownsEnabled(bool isConnected)
        {
            cb_products.Enabled = isConnected;
            cb_versions.Enabled = isConnected;
        }

        /// <summary>
        /// The package delete button needs a connection and a selected row. The selected-image item
        /// starts enabled and is disabled only when exactly one image row is selected and its
        /// used-by cell is non-empty; the tooltip then names the containers from that cell. With no
        /// image selected it stays enabled, and OnDeleteSelectedImage reports the missing selection
        /// itself.
        /// </summary>
        private void UpdateDeleteButtonsEnabled()
        {
            bt_remove_package.Enabled = DeviceManager.IsConnected && dgv_installed_packages.SelectedRows.Count > 0;

            bt_delete_selected_image.Enabled = true;
            bt_delete_selected_image.ToolTipText = "";
            if (dgv_installed_images.SelectedRows != null && dgv_installed_images.SelectedRows.Count == 1)
            {
                // Convert.ToString turns a null cell value into an empty string, so an empty cell
                // counts as unused.
                string usedBy = Convert.ToString(dgv_installed_images.SelectedRows[0].Cells["vplc_col_usedby"].Value);
                if (usedBy != "")
                {
                    bt_delete_selected_image.Enabled = false;
                    bt_delete_selected_image.ToolTipText = string.Format(Resources.ToolTip_SelectedImageInUse, usedBy);
                }
            }
        }

        private void UpdateRefreshButton(bool isConnected)
        {
            bt_refresh_packages.Enabled = isConnected;
            bt_refresh_images.Enabled = isConnected;
        }

        /// <summary>
        /// Both dropdowns are emptied first, so they stay empty when disconnected or when
        /// MatchingProducts is null. Names are sorted with the default string comparer before being
        /// added, so the dropdown order does not follow the order of MatchingProducts.
        /// </summary>
        private void RefreshListLocalProducts()
        {
            cb_products.Items.Clear();
            cb_versions.Items.Clear();

            if (!DeviceManager.IsConnected)
                return;

            if (mainEditor.MatchingProducts == null)
                return;

            List<string> namesOfLocalProducts = new List<string>();

            foreach (ProductBase product in mainEditor.MatchingProducts)
            {
                namesOfLocalProducts.Add(product.ProductName);
            }

            namesOfLocalProducts.Sort();
            cb_products.Items.AddRange(namesOfLocalProducts.ToArray());
        }

        /// <summary>
        /// Returns the index of the first selected row, or -1 when nothing is selected; both grids
        /// use MultiSelect = false, so at most one row is selected.
        /// </summary>
        private int GetSelectedIndex(DataGridView dgv)
        {
            int indexSelected = -1;

            //get selected item index
            if (dgv.SelectedRows.Count > 0)
                indexSelected = dgv.SelectedRows[0].Index;

            return indexSelected;
        }

        /// <summary>
        /// Re-selects the row at a saved index after a rebuild, clamped to the last row if the grid
        /// shrank: a saved index 5 with 3 rows selects row 2. With -1 the selection is cleared, and
        /// an empty grid selects nothing.
        /// </summary>
        private void RestoreSelectedIndex(int selectedIndex, DataGridView dgv)
        {
            //restore selected item index
            if (selectedIndex == -1)
            {
                dgv.ClearSelection();
                return;
            }

            if (dgv.Rows.Count <= selectedIndex)
                selectedIndex = dgv.Rows.Count - 1;

            if (dgv.Rows.Count > 0)
                dgv.Rows[selectedIndex].Selected = true;
        }

        /// <summary>
        /// Refreshes the listbox with the images installed on the device
        /// </summary>
        private void RefreshListBoxInstalledImages()
        {
            // The selection is captured before Rows.Clear, because clearing the rows drops it.
            int indexSelected = GetSelectedIndex(dgv_installed_images);
            dgv_installed_images.Rows.Clear();

            if (!DeviceManager.IsConnected)
                return;

            //get info about installed product from device
            foreach (VirtualControl vplc in mainEditor.GetInstalledProducts().Where(product => product is VirtualControl).ToList())
            {
                
                foreach (Image img in vplc.InstalledImages)
                {
                    string version = img.Version;
                    string arch = DeviceUtils.ArchToString(img.Architecture);
                    // Names of containers using the image are joined with ", "; when none use it
                    // the cell holds an empty string, which UpdateDeleteButtonsEnabled treats as
                    // free to delete.
                    string usedBy = String.Join(", ", VPLCPool.ContainersWithImage(img));

                    List<string> items = new List<string> { vplc.ProductName, version, arch, usedBy };
                    dgv_installed_images.Rows.Add(items.ToArray());
                }
            }

            RestoreSelectedIndex(indexSelected, dgv_installed_images);

            AutoResizeColumns(dgv_installed_images);
        }

        /// <summary>
        /// Measures each column's content width in AllCells mode, then switches to None and writes
        /// those widths back as fixed widths, so later row changes do not resize the columns on
        /// their own and wide content scrolls instead. The last loop re-enables the grid's child
        /// controls, such as its scroll bars.
        /// </summary>
        private void AutoResizeColumns(DataGridView dgv)
        {
            dgv.ScrollBars = ScrollBars.None;

            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dgv.AutoResizeColumns();

            List<int> columnWidths = new List<int>();
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                columnWidths.Add(column.Width);
            }

            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            for (int i = 0; i < columnWidths.Count; i++)
            {
                dgv.Columns[i].Width = columnWidths[i];
            }

            dgv.ScrollBars = ScrollBars.Both;
            foreach (Control control in dgv.Controls)
                control.Enabled = true;
        }

        /// <summary>
        /// Refreshes the listbox with the packages installed on the device
        /// </summary>
        private void RefreshListBoxInstalledPackages()
        {
            // Captured before Rows.Clear for the same reason as in RefreshListBoxInstalledImages.
            int indexSelected = GetSelectedIndex(dgv_installed_packages);
            dgv_installed_packages.Rows.Clear();

            if (!DeviceManager.IsConnected)
                return;

            //get info about installed product from device
            foreach (var product in mainEditor.GetInstalledProducts())
            {
                // VirtualControl products are listed per image in the images grid, so they are
                // skipped here.
                if (product is VirtualControl)
                    continue;

                // Only the first entry of InstalledVersions is shown; indexing [0] throws if a
                // listed product has an empty list.
                List<string> items = new List<string> { product.ProductName, product.InstalledVersions[0] };
                dgv_installed_packages.Rows.Add(items.ToArray());
            }

            RestoreSelectedIndex(indexSelected, dgv_installed_packages);

            AutoResizeColumns(dgv_installed_packages);
        }
        #endregion

        #region Button clicks
        /// <summary>
        /// Nothing happens unless both a product and a version are selected. The version text is
        /// split into architecture and bare version before Install, so for a VirtualControl the
        /// "version (arch)" text built in onSelectedProductChanged is the input. On success and on
        /// failure alike a message is shown and the editor refreshes installation status; the
        /// version warning is then re-evaluated.
        /// </summary>
        private void button_install_Click(object sender, EventArgs e)
        {
            if (cb_products.SelectedItem == null || cb_versions.SelectedItem == null)
                return;

            MainEditor.StartLengthyOperation();

            MainEditor.NextTask($"Installing {cb_products.SelectedItem.ToString()}");

            ProductBase selectedProduct = mainEditor.GetProductByName(cb_products.SelectedItem.ToString());
            string   item                = cb_versions.SelectedItem.ToString();

            string arch                       = GeneralUtils.GetArchFromVersion(item);
            string selectedProductVersion     = GeneralUtils.VersionWithoutArch(item);

            bool  success                     = selectedProduct.Install(selectedProductVersion, arch);

            if (success == true)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessInstall, selectedProduct.Package_Name), Severity.Information);
                mainEditor.RefreshInstallationStatusAndVersion();
            }
            else
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_InstallProduct, selectedProduct.Package_Name), Severity.Error);
                mainEditor.RefreshInstallationStatusAndVersion();
            }

            UpdateVersionErrorProvider();

            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Reads SelectedRows[0] for both the confirmation text and the product name, so a selected
        /// package row is required; UpdateDeleteButtonsEnabled enables the toolbar button only
        /// while one is selected. The product is looked up by name through mainEditor, and the
        /// editor refresh runs whether removal succeeded or not.
        /// </summary>
        private void OnDeleteSelectedPackage()
        {
            if (GeneralUtils.ShowWarningMessage(Resources.Warning_DeletePackageTitle, string.Format(Resources.Warning_DeletePackageMessage, dgv_installed_packages.SelectedRows[0].Cells["pckg_col_product"].Value),
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            MainEditor.StartLengthyOperation();
            MainEditor.NextTask(Resources.Info_StartDeleteProduct);

            string product = dgv_installed_packages.SelectedRows[0].Cells["pckg_col_product"].Value.ToString();
            ProductBase selectedProduct = mainEditor.GetProductByName(product);

            bool success = selectedProduct.Remove();
            
            if (success == true)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessDelete, product), Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_ErrorDeleteProduct, selectedProduct.ProductName), Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }

        private void bt_delete_package(object sender, EventArgs e)
        {
            OnDeleteSelectedPackage();
        }

        /// <summary>
        /// Returns without a message when VPLCPool.CanExecuteVplc is false, and asks for
        /// confirmation before removing anything. This is the handler behind the
        /// bt_delete_all_images menu item.
        /// </summary>
        private void OnDeleteUnusedImages()
        {
            if (!VPLCPool.CanExecuteVplc())
                return;

            if (GeneralUtils.ShowWarningMessage(Resources.Deploy_Remove_Unused_Images_Confirm_User_Title, Resources.Deploy_Remove_Unused_Images_Confirm_User,
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            MainEditor.StartLengthyOperation();
            MainEditor.NextTask(Resources.Deploy_Remove_Unused_Images_State_Deleting);

            bool success = VPLCPool.RemoveUnusedImages();

            if (success == true)
            {
                UpdateMessage.ShowMessage(Resources.Success_DeleteUnusedImages, Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_ErrorDeleteUnusedImages, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }

        /// <summary>
        /// Packages refresh: unlike the images refresh, it runs without checking CanExecuteVplc.
        /// </summary>
        private void bt_refresh_Click_1(object sender, EventArgs e)
        {
            MainEditor.StartLengthyOperation();
            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }
        #endregion


        #region Other events
        /// <summary>
        /// Both selection handlers call the same method because UpdateDeleteButtonsEnabled
        /// recomputes the buttons of both grids together.
        /// </summary>
        private void dgv_products_SelectionChanged(object sender, EventArgs e)
        {
            UpdateDeleteButtonsEnabled();
        }

        private void dgv_images_SelectionChanged(object sender, EventArgs e)
        {
            UpdateDeleteButtonsEnabled();
        }

        private void cb_products_SelectedIndexChanged(object sender, EventArgs e)
        {
            onSelectedProductChanged();
        }

        /// <summary>
        /// With no product chosen, only the install state and warning are reset, and the version
        /// list is left as it is. Otherwise the versions are cleared before the button state is
        /// set, so no version is selected and install stays disabled until the user picks one. A
        /// non-installable product leaves the version list empty.
        /// </summary>
        private void onSelectedProductChanged()
        {
            if (cb_products.SelectedItem == null)
            {
                UpdateInstallButtonEnabled(null);
                UpdateVersionErrorProvider();

                return;
            }

            ProductBase selectedProduct = mainEditor.GetProductByName(cb_products.SelectedItem.ToString());
            cb_versions.Items.Clear();

            UpdateInstallButtonEnabled(selectedProduct);
            UpdateVersionErrorProvider();

            if (!selectedProduct.IsInstallable)
                return;

            if (selectedProduct is VirtualControl)
            {
                // VirtualControl entries combine image version and architecture text, e.g. version
                // "1.2" with architecture text "arm64" gives "1.2 (arm64)", which
                // button_install_Click later hands to GeneralUtils.GetArchFromVersion and
                // VersionWithoutArch.
                cb_versions.Items.AddRange((selectedProduct as VirtualControl).InstallableImages.Select(img => img.Version +
                    " (" + DeviceUtils.ArchToString(img.Architecture) + ")").ToArray());

                return;
            }

            cb_versions.Items.AddRange(selectedProduct.AvailableVersions.ToArray());
        }

        private void cb_versions_SelectedIndexChanged(object sender, EventArgs e)
        {
            onSelectedVersionChanged();
        }

        /// <summary>
        /// Recomputes the install button and the already-installed warning for the current product
        /// each time the version choice changes.
        /// </summary>
        private void onSelectedVersionChanged()
        {
            ProductBase selectedProduct = mainEditor.GetProductByName(cb_products.SelectedItem.ToString());
            UpdateInstallButtonEnabled(selectedProduct);
            UpdateVersionErrorProvider();
        }

        /// <summary>
        /// Warns next to the version dropdown when the chosen product already has a row in either
        /// grid, checking packages first and then images by exact ProductName, and its
        /// InstalledVersions contains the chosen version with the architecture part removed. With
        /// no version selected it only clears the icon.
        /// </summary>
        private void UpdateVersionErrorProvider()
        {
            ep_version.Clear();

            if (cb_versions.SelectedItem == null)
                return;

            string   selectedVersion = GeneralUtils.VersionWithoutArch(cb_versions.SelectedItem.ToString());
            ProductBase selectedProduct = mainEditor.GetProductByName(cb_products.SelectedItem.ToString());

            bool found = false;
            for (int i = 0; i < dgv_installed_packages.Rows.Count; i++)
            {
                if (dgv_installed_packages.Rows[i].Cells["pckg_col_product"].Value.ToString() == selectedProduct.ProductName)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                for (int i = 0; i < dgv_installed_images.Rows.Count; i++)
                {
                    if (dgv_installed_images.Rows[i].Cells["vplc_col_product"].Value.ToString() == selectedProduct.ProductName)
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (found && selectedProduct.InstalledVersions.Contains(selectedVersion))
            {
                ep_version.SetError(cb_versions, Resources.Warning_VersionAlreadyInstalled);
            }
        }
        #endregion

        #region Image specific methods
        private void bt_delete_selected_image_Click(object sender, EventArgs e)
        {
            OnDeleteSelectedImage();
        }

        /// <summary>
        /// Requires CanExecuteVplc and a selected image row, showing an error when no row is
        /// selected. The confirmation names product and version from that row. The image is removed
        /// by the product's InstalledImageIdentifier plus the version text from the grid, so the
        /// name in the row must resolve to a VirtualControl.
        /// </summary>
        private void OnDeleteSelectedImage()
        {
            if (!VPLCPool.CanExecuteVplc())
                return;

            if (dgv_installed_images.SelectedRows == null || dgv_installed_images.SelectedRows.Count == 0)
            {
                UpdateMessage.ShowMessage(Resources.Deploy_Remove_Image_No_Selected, Severity.Error);
                return;
            }

            if (GeneralUtils.ShowWarningMessage(Resources.Deploy_Remove_Image_Confirm_User_Title,
                string.Format(Resources.Deploy_Remove_Image_Confirm_User, dgv_installed_images.SelectedRows[0].Cells["vplc_col_product"].Value + " " + dgv_installed_images.SelectedRows[0].Cells["vplc_col_imageversion"].Value), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            MainEditor.StartLengthyOperation();
            MainEditor.NextTask(Resources.Info_StartDeleteImage);

            string product = dgv_installed_images.SelectedRows[0].Cells["vplc_col_product"].Value.ToString();
            VirtualControl vc = mainEditor.GetProductByName(product) as VirtualControl;
            string version = dgv_installed_images.SelectedRows[0].Cells["vplc_col_imageversion"].Value.ToString();
            bool success = VPLCPool.RemoveImage(vc.InstalledImageIdentifier, version);

            if (success == true)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Info_SuccessDelete, product), Severity.Information);
            }
            else
            {
                UpdateMessage.ShowMessage(Resources.Error_ErrorDeleteImage, Severity.Error);
            }

            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }

        private void bt_delete_unused_images_Click(object sender, EventArgs e)
        {
            OnDeleteUnusedImages();
        }

        /// <summary>
        /// Unlike the packages refresh, this refresh does nothing when CanExecuteVplc is false.
        /// </summary>
        private void bt_refresh_images_Click(object sender, EventArgs e)
        {
            if (!VPLCPool.CanExecuteVplc())
                return;

            MainEditor.StartLengthyOperation();
            mainEditor.RefreshInstallationStatusAndVersion();
            MainEditor.FinishLengthyOperation();
        }
        #endregion

        /// <summary>
        /// Columns are sized on load, so the header widths are fixed before any rows arrive.
        /// </summary>
        private void MainEditorTab_Deploy_Load(object sender, EventArgs e)
        {
            AutoResizeColumns(dgv_installed_packages);
            AutoResizeColumns(dgv_installed_images);
        }

        /// <summary>
        /// Double-clicking the product label makes the editor reload its available products, inside
        /// a lengthy-operation bracket.
        /// </summary>
        private void label_product_DoubleClick(object sender, EventArgs e)
        {
            MainEditor.StartLengthyOperation();

            mainEditor.ReloadAvailableProducts();

            MainEditor.FinishLengthyOperation();
        }
    }
}
