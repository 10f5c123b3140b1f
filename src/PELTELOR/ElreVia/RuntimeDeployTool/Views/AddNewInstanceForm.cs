/*
 * Lets the user pick an installed image from a grid and name a new instance, returning the choice
 * through InstanceName, ProductType and Image once the dialog closes with OK. The constructor
 * fills the filter combo with each distinct product type plus a no-filter entry, then lists every
 * image of every control. Changing the filter rebuilds the grid rows. Every text or selection
 * change reruns validateInput, which alone decides whether OK is enabled, and addInstance reruns
 * it before reading the selected row back into a matching image.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ELREVIA.VirtualPlcCommunicator;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;

    public partial class AddNewInstanceForm : Form
    {
        public string InstanceName { get; set; }
        /// <summary>
        /// Set from the selected control in addInstance; it stays Runtime if the dialog is
        /// cancelled.
        /// </summary>
        public ProductType ProductType;
        /// <summary>
        /// Stays null until addInstance finds an image that matches the selected row.
        /// </summary>
        public Image Image;

        private List<ProductType> availableProductTypes = new List<ProductType>();
        private List<VirtualControl> controls;

        /// <summary>
        /// Names already taken, passed to the name validator so that a duplicate can be rejected.
        /// </summary>
        private List<string> instanceNames;

        public AddNewInstanceForm(List<VirtualControl> virtualControls, List<string> existingNames)
        {
            InitializeComponent();
            this.controls = virtualControls;
            InstanceName = ""; //no default value for the instance name
            ProductType = ProductType.Runtime; // default value 
            Image = null;
            instanceNames = existingNames;

            foreach(VirtualControl control in virtualControls)
            {
                availableProductTypes.Add(control.ProductType);
            }
            // Several controls can share a product type, and Distinct keeps one combo entry per
            // type.
            availableProductTypes = availableProductTypes.Distinct().ToList();

            cb_filter.Items.AddRange(availableProductTypes.Select(type => VirtualControlUtil.ProductTypeToString(type)).ToArray());
            // The no-filter entry is added after the type names, and OnFilterChanged recognises it
            // by its text.
            cb_filter.Items.Add(Resources.ProductTypeFilter_None);
            ShowAllImages();
        }
        private void bt_ok_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from addInstance, including the one thrown when no image matches,
                // is shown as an error message and leaves the dialog open.
                addInstance();
            }
            catch (Exception ex)
            {
                UpdateMessage.ShowMessage(string.Format(Resources.Error_AddingInstance, ex.Message), Core.Messages.Severity.Error);
            }
        }
        
        private void addInstance()
        {
            // Re-checks the name and the selection so that the OK state matches the current input
            // before any row is read.
            validateInput();
            if (bt_ok.Enabled)
            {
                // Column 0 of the row holds the product name, and the first control with that name
                // is taken.
                VirtualControl selectedControl = controls.Find(ctrl => ctrl.ProductName == dgv_images.SelectedRows[0].Cells[0].Value.ToString());
                InstanceName = tb_instancename.Text;
                ProductType = selectedControl.ProductType;
                // The image must match both the selected version and the architecture in column 2.
                foreach(Image i in selectedControl.InstalledImages)
                {
                    if(i.Version == dgv_images.SelectedRows[0].Cells[1].Value.ToString()
                        && DeviceUtils.ArchToString(i.Architecture) == dgv_images.SelectedRows[0].Cells[2].Value.ToString())
                    {
                        // If several images match, the last one in InstalledImages wins.
                        Image = i;
                    }
                }
                if(Image == null)
                {
                    throw new Exception("Couldn't find selected image");
                }
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void validateInput()
        {
            if (string.IsNullOrEmpty(tb_instancename.Text))
            {
                errorProvider1.Clear();
                bt_ok.Enabled = false;
                return;
            }

            // InstanceName is updated even when the name later fails validation; addInstance sets
            // it again from the text box on success.
            InstanceName = tb_instancename.Text;

            string error;
            AddNewInstanceFormUtil.ValidateInstanceNameResult validationResult = AddNewInstanceFormUtil.validate_instancename(InstanceName, instanceNames, out error);
            // An error icon appears only when the validator reports a failure and supplies a
            // message; a failure without a message still disables OK below.
            if(validationResult != AddNewInstanceFormUtil.ValidateInstanceNameResult.Success && error != null)
            {
                errorProvider1.SetError(tb_instancename, error);
            }
            else
            {
                errorProvider1.Clear();
            }

            bool imageSelected = (dgv_images.SelectedRows.Count > 0);
            // OK needs both a selected grid row and a name the validator accepts, so a unique name
            // with no row selected still leaves OK disabled.
            if (imageSelected && validationResult == AddNewInstanceFormUtil.ValidateInstanceNameResult.Success)
            {
                bt_ok.Enabled = true;
            }
            else
            {
                bt_ok.Enabled = false;
            }
        }

        private void lb_image_SelectedIndexChanged(object sender, EventArgs e)
        {
            validateInput();
        }

        private void tb_instancename_TextChanged(object sender, EventArgs e)
        {
            validateInput();
        }

        private void lb_image_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            addInstance();
        }

        private void rb_gateway_CheckedChanged(object sender, EventArgs e)
        {
            validateInput();
        }

        private void rb_runtime_CheckedChanged(object sender, EventArgs e)
        {
            validateInput();
        }

        private void cb_filter_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnFilterChanged();
        }

        private void OnFilterChanged()
        {
            // Resetting SelectedIndex to -1 further down raises this event again, and this guard
            // makes that second call do nothing.
            if (cb_filter.SelectedIndex == -1 || cb_filter.SelectedItem == null)
            {
                return;
            }
            dgv_images.Rows.Clear();
            if(cb_filter.SelectedItem.ToString() == Resources.ProductTypeFilter_None)
            {
                ShowAllImages();
                // Leaves the combo empty so that the no-filter entry is not shown as the current
                // filter.
                cb_filter.SelectedIndex = -1;
                return;
            }
            // Takes the first control whose product type converts to the chosen text, so only that
            // control's images are listed even if other controls share the type.
            VirtualControl selectedControl = controls.Find(ctrl => VirtualControlUtil.ProductTypeToString(ctrl.ProductType) == cb_filter.SelectedItem.ToString());
            foreach(Image image in selectedControl.InstalledImages)
            {
                List<string> row = new List<string>();
                row.Add(selectedControl.ProductName);
                row.Add(image.Version);
                row.Add(DeviceUtils.ArchToString(image.Architecture));
                // Cells follow the grid column order of product name, version and architecture
                // text, which addInstance reads back by index.
                dgv_images.Rows.Add(row.ToArray());
            }
        }
        
        private void ShowAllImages()
        {
            // Adds one row per installed image, grouped by control in list order.
            foreach(VirtualControl control in controls)
            {
                foreach (Image image in control.InstalledImages)
                {
                    List<string> row = new List<string>();
                    row.Add(control.ProductName);
                    row.Add(image.Version);
                    row.Add(DeviceUtils.ArchToString(image.Architecture));
                    dgv_images.Rows.Add(row.ToArray());
                }
            }

        }

        private void dgv_images_SelectionChanged(object sender, EventArgs e)
        {
            validateInput();
        }
    }
}
