/*
 * Holds one virtual instance's settings for editing in a property grid, loaded by name from
 * VPLCPool and written back by Save. Every setter marks the object dirty once construction is
 * over, runs any check for that field, and then calls ValidateConfig. ValidateConfig combines four
 * validity flags and passes the result to the setSaveEnabled callback, so invalid input disables
 * saving. The checks for dependencies, NIC and IPC show warning boxes straight away. Lists such as
 * ports and mounts are edited as comma-separated text and split back into lists when saved. Two
 * nested grid helpers read static fields that this class sets: the image dropdown filter and the
 * NIC dialog's starting value.
 */
using ELREVIA.VirtualPlcCommunicator;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    internal class VirtualControlProperties : IEditableProperties
    {
        private readonly String instanceName;
        private readonly Action<Boolean> setSaveEnabled;
        /// <summary>
        /// Stays false while the constructor copies the stored config, so those assignments run
        /// their checks but do not mark the object dirty.
        /// </summary>
        private bool initFinished;
        /// <summary>
        /// Protected so that subclasses can mark their own properties as changed. Only a successful
        /// Save clears it.
        /// </summary>
        protected Boolean isDirty;

        public VirtualControlProperties(String instanceName, Action<Boolean> setSaveEnabled)
        {
            this.setSaveEnabled = setSaveEnabled;
            this.instanceName = instanceName;
            // The config is used without a null test, so the instance name must exist in VPLCPool.
            InstanceConfig config = VPLCPool.GetInstanceConfigByName(instanceName);
            // Must run before Image is assigned, so that the image dropdown lists images of this
            // instance's product. The field is static, so the instance built last decides it for
            // every open grid.
            ImageConverter.CurrentImageIdentifier = VirtualControlUtil.ProductTypeToImageIdentifier(config.ProductType);

            // Producttype is a plain auto property, so setting it neither marks the object dirty
            // nor runs validation.
            this.Producttype = config.ProductType;
            // Each setter below still runs its check and ValidateConfig during construction, so a
            // bad stored value can raise a warning and setSaveEnabled is called while the object
            // is being built.
            this.Technology = config.Technology;
            this.Hostname = config.Hostname;
            this.Ports = GeneralUtils.ConvertListToString(config.Ports);
            this.Nic = config.Nic;
            this.Licenseserver = config.LicenseServer;
            // Assigned before Ipc because checkIpc reads Dependencies to see whether the IPC
            // partner is listed.
            this.Dependencies = GeneralUtils.ConvertListToString(config.Dependencies); 
            this.Autostart = config.Autostart;
            this.Ipc = config.Ipc;
            this.Network = config.Network;
            this.Mounts = GeneralUtils.ConvertListToString(config.Mounts);
            this.Image = config.Image;
            this.Capabilities = GeneralUtils.ConvertListToString(config.Capabilities);
            this.Genericcommands = config.GenericCommands;
            this.initFinished = true;
        }

        /// <summary>
        /// Holds the message of the first failing rule from the last IsValidConfig call. It is not
        /// cleared when the config becomes valid again, so it only means something while saving is
        /// disabled.
        /// </summary>
        public String GetErrorProviderText()
        {
            return _errorProvider;
        }

        public Boolean IsDirty()
        {
            return this.isDirty;
        }

        #region FIELDS

        private string _technology = null;
        private string _hostname = null;
        private string _ports = null;
        private string _nic = null;
        private string _licenseserver = null;
        /// <summary>
        /// Nullable so that the Autostart setter can tell the first assignment from later ones.
        /// </summary>
        private bool? _autostart = null;
        private string _ipc = null;
        private string _network = null;
        private string _mounts = null;
        private string _image = null;
        private string _caps = null;
        private string _genericcommands = null;
        private string _deps = null;
        String _errorProvider = "";
        #endregion

        public Boolean Save()
        {
            // On failure isDirty stays set, so the changes still count as unsaved.
            bool success = VPLCPool.SaveInstanceConfig(this.instanceName, this.PropertiesToInstanceConfig());
            if (success)
            {
                this.isDirty = false;
            }
            return success;
        }

        #region Properties
        /// <summary>
        /// Read-only in the grid and taken from the stored config, so it goes back unchanged on
        /// Save.
        /// </summary>
        [ReadOnly(true)]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_ProductType))]
        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Producttype), typeof(Resources))]
        public ProductType Producttype { get; set; } = ProductType.None;

        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Technology))]
        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Technology), typeof(Resources))]
        public String Technology
        {
            get { return _technology.EmptyIfNull(); }
            set
            {
                // The same pattern holds in every setter: mark dirty only after construction,
                // store the value, run any field check, then push the combined validity to the
                // save callback.
                if(initFinished) { this.isDirty = true; }
                _technology = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Hostname))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Hostname), typeof(Resources))]
        public String Hostname
        {
            get { return _hostname.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _hostname = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Ports))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Ports), typeof(Resources))]
        public String Ports
        {
            get { return _ports.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _ports = value;
                ValidateConfig();
            }
        }

        /// <summary>
        /// Edited through the modal NicEditor.
        /// </summary>
        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Nic), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Nic))]
        [Editor(typeof(NicEditor), typeof(UITypeEditor))]
        public String Nic
        {
            get { return _nic.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                // Stored in the editor's static InitalValue first, so the dialog opens on the
                // current NIC.
                NicEditor.InitalValue = value;
                _nic = value;
                checkNic();
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_LicenseServer))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Licenseserver), typeof(Resources))]
        public String Licenseserver
        {
            get { return _licenseserver.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _licenseserver = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Autostart), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Autostart))]
        [TypeConverter(typeof(LocalizedBooleanConverter))]
        public Boolean Autostart
        {
            get
            {
                // An unset value reads as false.
                if (!_autostart.HasValue)
                    return false;
                return _autostart.Value;
            }
            set
            {
                // Dirty is keyed on _autostart already holding a value rather than on
                // initFinished. The constructor's first assignment finds it null, so only later
                // assignments mark the object dirty, even ones that set the same value.
                if(_autostart != null) { this.isDirty = true; }
                _autostart = value;
                // checkAutostart reads the getter, so the new value must be stored first.
                checkAutostart();
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_IPC))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Ipc), typeof(Resources))]
        public String Ipc
        {
            get { return _ipc.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _ipc = value;
                // checkIpc only shows warnings and sets no flag, so IPC problems never disable
                // saving.
                checkIpc();
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Network), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Network))]
        public String Network
        {
            get { return _network.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _network = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Mounts))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Mounts), typeof(Resources))]
        public String Mounts
        {
            get { return _mounts.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _mounts = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Image), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Image))]
        [TypeConverter(typeof(ImageConverter))]
        public String Image
        {
            get { return _image.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _image = value;
                // Trimmed before the check, so input made only of spaces becomes empty and marks
                // the image invalid.
                _image = _image.Trim();
                checkImage();
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Caps))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Caps), typeof(Resources))]
        public String Capabilities
        {
            get { return _caps.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _caps = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_GenericCommands))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_GenericCommands), typeof(Resources))]
        public String Genericcommands
        {
            get { return _genericcommands.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _genericcommands = value;
                ValidateConfig();
            }
        }

        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Description_Dependencies), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.ConfigureVirtualControl_Dependencies))]
        public String Dependencies
        {
            get { return _deps.EmptyIfNull(); }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _deps = value;
                // An unknown dependency name disables saving through isValidDep.
                checkDependencies();
                ValidateConfig();
            }
        }
        #endregion

        /// <summary>
        /// The flags start true and only their check methods change them; IsValidConfig combines
        /// them.
        /// </summary>
        private Boolean isValidNic = true;
        private Boolean isValidDep = true;
        private Boolean isValidAutostart = true;
        private Boolean isValidImage = true;

        /// <summary>
        /// Returns true only if all four flags hold. Otherwise one message is chosen by priority
        /// (dependencies, NIC, autostart, image), so with bad dependencies and an empty image only
        /// the dependency message is stored.
        /// </summary>
        private Boolean IsValidConfig()
        {
            bool validConfig = isValidDep && isValidNic && isValidAutostart && isValidImage;
            if(validConfig) { return validConfig; }
            if(!isValidDep)
            {
                _errorProvider = Resources.Error_SaveConfigDisabledVplcDep;
            }
            else if(!isValidNic)
            {
                _errorProvider = Resources.Error_SaveConfigDisabledVplcNic;
            }
            else if(!isValidAutostart)
            {
                _errorProvider = Resources.Error_SaveConfigDisabledVplcAutostart;
            }
            else if(!isValidImage)
            {
                _errorProvider = Resources.Error_SaveConfigDisabledVplcImage;
            }
            return validConfig;
        }

        /// <summary>
        /// Virtual so that subclasses can add their own fields on top of this conversion, which
        /// Save calls.
        /// </summary>
        protected virtual InstanceConfig PropertiesToInstanceConfig()
        {
            InstanceConfig config = new InstanceConfig();
            // An empty string gives an empty list. Otherwise every space is removed and the text
            // is split on commas, so "80:80, 443:443" becomes "80:80" and "443:443"; spaces inside
            // an entry are removed as well.
            config.Capabilities = this.Capabilities == "" ? new List<String>() : this.Capabilities.Replace(" ", string.Empty).Split(',').ToList();
            config.Ports = this.Ports == "" ? new List<String>() : this.Ports.Replace(" ", string.Empty).Split(',').ToList();
            config.Mounts = this.Mounts == "" ? new List<String>() : this.Mounts.Replace(" ", string.Empty).Split(',').ToList();
            config.Dependencies = this.Dependencies == "" ? new List<String>() : this.Dependencies.Replace(" ", string.Empty).Split(',').ToList();
            config.ProductType = this.Producttype;
            config.Technology = this.Technology;
            config.Hostname = this.Hostname;
            config.Nic = this.Nic;
            config.LicenseServer = this.Licenseserver;
            config.Autostart = this.Autostart;
            config.Ipc = this.Ipc;
            config.Network = this.Network;
            config.Image = this.Image;
            config.GenericCommands = this.Genericcommands;
            return config;
        }

        private void checkAutostart()
        {
            // Turning autostart off always passes; the cycle test runs only when it is on.
            if(!this.Autostart)
            {
                this.isValidAutostart = true;
                return;
            }
            // The chain starts at this instance, and the lookup passed in reads stored configs
            // from VPLCPool, so unsaved edits to Dependencies are not part of the check.
            List<String> antiPatternOccurrence = new List<string>{ instanceName };
            this.isValidAutostart = !StartInstanceUtils.CheckForCircularDependencies(antiPatternOccurrence, VPLCPool.GetInstanceConfigByName);
        }

        private void checkImage()
        {
            this.isValidImage = !string.IsNullOrEmpty(this.Image);
        }

        private void checkDependencies()
        {
            // Both comparisons test for the empty string; an empty dependency list is valid.
            if(this.Dependencies == string.Empty || this.Dependencies == "")
            {
                this.isValidDep = true;
                return;
            }
            // Names are split as in PropertiesToInstanceConfig, so "a, b" checks "a" and then "b".
            // The first name unknown to VPLCPool shows a warning, sets the flag false and ends the
            // loop.
            foreach(string name in this.Dependencies.Replace(" ", string.Empty).Split(','))
            {
                if(VPLCPool.GetInstanceByName(name) == null)
                {
                    string error = String.Format(Resources.Error_DependencyNotExistMessage, name);
                    GeneralUtils.ShowWarningMessage(Resources.Error_DependencyNotExistTitle, error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.isValidDep = false;
                    return;
                }
            }
            this.isValidDep = true;
        }

        private void checkIpc()
        {
            // Only values containing the IPC container identifier refer to another instance; any
            // other value is left alone.
            if(this.Ipc == string.Empty || this.Ipc == "" || !this.Ipc.Contains(StringConstants.IpcContainerIdentifier))
            {
                return;
            }
            // The text after the identifier's length is taken as the other instance's name, so the
            // identifier followed by "plc1" gives "plc1". This local shadows the field, which the
            // message below reaches as this.instanceName.
            string instanceName = this.Ipc.Substring(StringConstants.IpcContainerIdentifier.Length);
            InstanceConfig container = VPLCPool.GetInstanceConfigByName(instanceName);
            if(container == null)
            {
                string title = Resources.Error_UnknownIpcTitle;
                string message = String.Format(Resources.Error_UnknownIpcCaption, this.instanceName, instanceName);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The referenced instance must have its own IPC set to the shareable value.
            if(container.Ipc != StringConstants.IpcShareable)
            {
                string title = Resources.Error_ReferencedIpcShareableTitle;
                string message = String.Format(Resources.Error_ReferencedIpcShareableCaption, instanceName);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Tested as a substring of the raw Dependencies text, not against the split names.
            if(!this.Dependencies.Contains(instanceName))
            {
                string title = Resources.Error_ReferencedIpcDependencyTitle;
                string message = String.Format(Resources.Error_ReferencedIpcDependencyCaption, instanceName);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
        }

        protected void ValidateConfig()
        {
            // Every setter calls this, so the save button follows the current flags.
            this.setSaveEnabled(IsValidConfig());
        }

        private void checkNic()
        {
            String errorMess;
            // The NIC is checked against the adapters known to VPLCPool, and the validator
            // supplies the text shown in the warning.
            isValidNic = VirtualControlUtil.ValidateNic(this.Nic, VPLCPool.Adapters.Values.ToList(), out errorMess);
            if(!isValidNic)
            {
                GeneralUtils.ShowWarningMessage(Resources.Error_NicIsInvalid, errorMess, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Feeds the Image dropdown with the config names of installed images whose product name
        /// contains CurrentImageIdentifier.
        /// </summary>
        private class ImageConverter : EditableDropdownFormatter
        {
            public static String CurrentImageIdentifier;
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(
                    VPLCPool.InstalledImages
                    .Where(img => img.ProductName.Contains(CurrentImageIdentifier))
                    .Select(img => img.ImageNameInConfig).ToArray());
            }
        }

        private class NicEditor : UITypeEditor
        {
            /// <summary>
            /// Static, so it holds the value last assigned to any Nic property.
            /// </summary>
            public static String InitalValue = "";

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The form's RetVal is returned whatever ShowDialog reports, and the grid takes
                // the returned object as the new Nic.
                var x = new ConfigureNicForm(VirtualControlProperties.NicEditor.InitalValue);
                if(x != null)
                {
                    x.ShowDialog();
                }
                return x.RetVal;
            }
        }
    }
}
