namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.IO;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.RuntimeDeployTool.Data;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;
    using ELREVIA.VirtualPlcCommunicator;
    using Microsoft.Win32;

    /// <summary>Main editor.</summary>
    [TypeGuid("{3330ba14-b91a-46be-bd3e-47b357f43de2}")]
    [AssociatedOnlineHelpTopic("elrevia_control_sl.chm::/_rtsl_cmd_deploy_control_sl.html")]
    public partial class MainEditor : UserControl, IView
    {
        private List<UserControl> _allTabs = new List<UserControl>();
        private static IProgressCallback cb;

        /// <summary>Filled initially with all products. Afterwards with matching products.</summary>
        private List<ProductBase> _allProducts;

        private MainEditorTab_Communication _tabCommunication;
        private MainEditorTab_Deploy _tabDeployment;
        private MainEditorTab_Operation _tabOperation;

        private List<ProductBase> _availableProducts;
        private List<ProductBase> _matchingProducts = new List<ProductBase>();

        private Edge _edge;

        public static bool AsyncInProgress = false;

        /// <summary>Create an instance.</summary>
        public MainEditor()
        {
            this.InitializeComponent();

            // Start background task
            DeviceManager.Init();
            VPLCPool.Init();
            CodemeterHelper.Init();

            MessageService.OnDeviceInfoUpdated(this.OnDeviceInfoChanged);

            // Initialize the list of all supported products.
            this.InitializeProductList();

            // At start up, all locally installed products are possible.
            this.InitializeAvailableProducts();

            // Initialize TabPages
            this._tabCommunication = new MainEditorTab_Communication(this);
            this._tabDeployment = new MainEditorTab_Deploy(this);
            this._tabOperation = new MainEditorTab_Operation(this);

            _allTabs.Add((UserControl)_tabCommunication);
            _allTabs.Add((UserControl)_tabDeployment);
            _allTabs.Add((UserControl)_tabOperation);

            this.tabPageCommunication.Controls.Add(this._tabCommunication);
            this.tabPageDeployment.Controls.Add(this._tabDeployment);
            this.tabPageOperation.Controls.Add(this._tabOperation);
        }
        private void InitializeAvailableProducts()
        {
            this._availableProducts = this._allProducts.Where(product => product.IsAvailable()).ToList();
        }

        public ProductBase GetProductByName(string productName)
        {
            return this._allProducts.Find(product => product.ProductName == productName);
        }

        public List<ProductBase> AllProducts
        {
            get { return this._allProducts; }
        }

        /// <summary>Gets the list of products matching the connected device.</summary>
        public List<ProductBase> MatchingProducts
        {
            get { return this._matchingProducts; }
        }

        private void OnDeviceInfoChanged(DeviceInfo deviceInfo)
        {
            if (!DeviceManager.IsConnected)
            {
                return;
            }

            this.UpdateMatchingProducts(deviceInfo);
            this.UpdateIsInstallable(deviceInfo);

            this.RefreshInstallationStatusAndVersion();
        }

        /// <summary>Re-scan available products.</summary>
        public void ReloadAvailableProducts()
        {
            if (!DeviceManager.IsConnected)
            {
                return;
            }

            this.InitializeAvailableProducts();
            this.OnDeviceInfoChanged(DeviceManager.DeviceInfo);
        }

        /// <summary>
        /// Given device info, checks whether a package would be installable for each available product, and update the state.
        /// </summary>
        private void UpdateIsInstallable(DeviceInfo deviceInfo)
        {
            foreach (ProductBase product in this.MatchingProducts)
            {
                product.SetIsInstallable(deviceInfo);
                product.SetInstallablePackages(deviceInfo);
            }
        }

        /// <summary>
        /// Update MatchingProducts by filtering AvailableProducts.
        /// </summary>
        private void UpdateMatchingProducts(DeviceInfo deviceInfo)
        {
            this._matchingProducts = new List<ProductBase>();

            List<ProductBase> productList = new List<ProductBase>();

            foreach (ProductBase product in this._availableProducts)
            {
                if (product.IsDeviceMatch(deviceInfo))
                {
                    productList.Add(product);
                }
            }

            if (productList.Any(prod => prod.IsExclusiveProduct))
            {
                bool edgeIncluded = productList.Contains(this._edge);
                productList.RemoveAll(prod => !prod.IsExclusiveProduct);

                if (edgeIncluded)
                {
                    productList.Add(this._edge);
                }
            }

            this._matchingProducts = productList;
        }

        /// <summary>
        /// Get the list of products that are installed for the device.
        /// </summary>
        public List<ProductBase> GetInstalledProducts()
        {
            return this.MatchingProducts.Where(prod => prod.IsInstalledOnDevice).ToList();
        }

        /// <summary>
        /// Initialize AllProducts with all supported products.
        /// </summary>
        private void InitializeProductList()
        {
            string root = ComponentManager.Singleton.RootFolder;
            this._allProducts = new List<ProductBase>();

            this._allProducts.Add(new LinuxSL(root));
            this._allProducts.Add(new VirtualControl(root));

            this._edge = new Edge(root);
            this._allProducts.Add(this._edge);

            this._allProducts.Add(new VirtualSafeControl(root));
            this._allProducts.Add(new VirtualSafeTimeProvider(root));
            this._allProducts.Add(new TargetVisualization(root));
            this._allProducts.Add(new RaspberryPi(root));
            this._allProducts.Add(new VirtualEdge(root));
            this._allProducts.Add(new PFC100(root));

            this._allProducts.Add(new LicenseServer(root));
            this._allProducts.Add(new PFC200(root));

            this._allProducts.Add(new TP600(root));
            this._allProducts.Add(new emPCAiMX6(root));
            this._allProducts.Add(new emPCAiMX6RTV(this, root));
            this._allProducts.Add(new LinuxARM64(root));

            this._allProducts.Add(new LinuxARM(root));
            this._allProducts.Add(new PLCnext(root));
            this._allProducts.Add(new IOT2000(root));

            this._allProducts.Add(new BeagleBoneBlack(root));
            this._allProducts.Add(new TelsarelUOs(root));

            this._allProducts.Add(new LinuxSafeSL(root));
            this._allProducts.Add(new LinuxSafeTimeproviderSL(root));
        }

        /// <summary>
        /// Begins showing a progress and refreshes products installation status by checking device info & installed packages.
        /// </summary>
        public void RefreshInstallationStatusAndVersion()
        {
            StartLengthyOperation();
            NextTask(Resources.Deploy_UpdateProducts);
            VPLCPool.Update();

            foreach (ProductBase product in this.MatchingProducts)
            {
                if (product.IsInstallable)
                {
                    product.SetInstalledStatusAndVersion();
                }
            }

            MessageService.EmitProductsUpdated();
            FinishLengthyOperation();
        }

        public Control Control
        {
            get { return this; }
        }

        public Control[] Panes
        {
            get { return new Control[] { this.Control }; }
        }

        public string Caption
        {
            get { return Resources.ToolName_TabTitle; }
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return this.SmallIcon; }
        }

        public string Description
        {
            get { return Resources.ToolName_TabTooltip; }
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return null; }
        }

        public DockingPosition DefaultDockingPosition
        {
            get { return DockingPosition.Floating; }
        }

        public DockingPosition PossibleDockingPositions
        {
            get { return DockingPosition.Floating; }
        }

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        #region helper methods

        /// <summary>
        /// Prints the VirtualApiException as log messages.
        /// </summary>
        public static void PrintVirtualApiException(VirtualApiException ex)
        {
            string[] lines = ex.Error.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                if (line.Contains("ERROR"))
                {
                    UpdateMessage.ShowMessage("... " + line, Severity.Error);
                }
                else
                {
                    UpdateMessage.ShowMessage("... " + line, Severity.Information);
                }
            }
        }

        /// <summary>
        /// Start lengthy operation
        /// </summary>
        public static void StartLengthyOperation()
        {
            if (cb == null)
            {
                cb = APEnvironment.Engine.StartLengthyOperation();
                cb.Abortable = false;
                Application.UseWaitCursor = true;
            }
        }

        public static void NextTask(string v)
        {
            // Create instance just in case (ReloadAvailableProducts() automatically updates when connect status changes)
            if (cb == null)
            {
                StartLengthyOperation();
            }

            // In case the operation has not been started
            if (cb != null)
            {
                cb.NextTask(v, -1, "object");
            }
        }

        /// <summary>
        /// Finish lengthy operation
        /// </summary>
        public static void FinishLengthyOperation()
        {
            if (cb != null)
            {
                Application.UseWaitCursor = false;
                cb.Finish();
                cb = null;
            }
        }

        public void RemoteImageInstallFromUrl(string url)
        {
        }
        #endregion helper methods

        #region UI event handlers

        private void MainEditor_Load(object sender, EventArgs e)
        {
            UserControl selectedTab = _allTabs[0];

            using (Graphics g = CreateGraphics())
            {
                wrapper_panel.AutoScrollMinSize = new System.Drawing.Size((int)(((float)g.DpiX) / 96 * (selectedTab.Width + _tabControl.ItemSize.Height)), (int)(((float)g.DpiX) / 96 * selectedTab.Height));
            }
        }

        private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            VerticalTabControl tabControl = sender as VerticalTabControl;
            UserControl selectedTab = _allTabs[tabControl.SelectedIndex];

            wrapper_panel.HorizontalScroll.Value = 0;

            using (Graphics g = CreateGraphics())
            {
                wrapper_panel.AutoScrollMinSize = new System.Drawing.Size((int)(((float)g.DpiX) / 96 * (selectedTab.Width + _tabControl.ItemSize.Height)), (int)(((float)g.DpiX) / 96 * selectedTab.Height));
            }
        }


        #endregion UI event handlers
    }
}
