/*
 * Wraps one instance's configuration as a flat, editable object for a property grid, turning list
 * fields into strings and back again in propertiesToInstanceConfig. The setters of Nic, Ipc,
 * Autostart and Dependencies run checks that may show warning dialogs and record three validity
 * flags. validateConfig then turns the owning form's OK button on or off from IsValidConfig. The
 * checks reach other instances through the form's MainEditor. The Nic check asks the connected
 * client for its network adapters asynchronously, so its result can arrive after the setter has
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ELREVIA.VirtualPlcCommunicator;


namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    class Properties
    {
        #region attributes

        private readonly MainEditor mainEditor;
        private readonly ConfigureInstanceForm configureInstanceForm;

        private ProductType _producttype;
        private string _technology;
        private string _hostname;
        private string _ports;
        private string _nic;
        private string _licenseserver;
        private bool _autostart;
        private string _ipc;
        private string _network;
        private string _mounts;
        private string _image;
        private string _caps;
        private string _genericcommands;
        private string _deps;

        /// <summary>
        /// Each flag starts true, so a config counts as valid until a check fails; IsValidConfig
        /// requires all three to be true.
        /// </summary>
        private bool validNic = true;
        private bool validDep = true;
        private bool isValidAutostart = true;
        #endregion

        /// <summary>
        /// Transforms the instance config into the editable property model
        /// </summary>
        public Properties(InstanceConfig instanceConfig, ConfigureInstanceForm configureInstanceForm)
        {
            // These assignments go through the setters, which fire the checks, but the checks do
            // nothing here because mainEditor and configureInstanceForm are still null.
            this.Producttype = instanceConfig.ProductType;
            this.Technology = instanceConfig.Technology;
            this.Hostname = instanceConfig.Hostname;
            this.Ports = GeneralUtils.ConvertListToString(instanceConfig.Ports);
            this.Nic = instanceConfig.Nic;
            this.Licenseserver = instanceConfig.LicenseServer;
            this.Autostart = instanceConfig.Autostart;
            this.Ipc = instanceConfig.Ipc;
            this.Network = instanceConfig.Network;
            this.Mounts = GeneralUtils.ConvertListToString(instanceConfig.Mounts);
            this.Image = instanceConfig.Image;
            this.Capabilities = GeneralUtils.ConvertListToString(instanceConfig.Capabilities);
            this.Dependencies = GeneralUtils.ConvertListToString(instanceConfig.Dependencies);
            this.Genericcommands = instanceConfig.GenericCommands;

            // These are assigned only after the properties above; assigning them earlier would
            // make the constructor run the real checks and possibly show warning dialogs before
            // the form is displayed.
            this.mainEditor = configureInstanceForm.MainEditor;
            this.configureInstanceForm = configureInstanceForm;
        }

        #region properties

        /// <summary>
        /// ReadOnly(true) lets the grid show the product type without allowing edits. Every
        /// property shares one localized category and takes its description from its own resource
        /// key.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Producttype", typeof(Resources))]
        public ProductType Producttype
        {
            get { return _producttype; }
            set { _producttype = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Technology", typeof(Resources))]
        public string Technology
        {
            get { return _technology; }
            set { _technology = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Hostname", typeof(Resources))]
        public string Hostname
        {
            get { return _hostname; }
            set { _hostname = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Ports", typeof(Resources))]
        public string Ports
        {
            get { return _ports; }
            set { _ports = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Nic", typeof(Resources))]
        public string Nic
        {
            get { return _nic; }
            // checkNic finishes later, after awaiting the adapter list, and refreshes the OK
            // button itself.
            set { _nic = value; checkNic(); }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Licenseserver", typeof(Resources))]
        public string Licenseserver
        {
            get { return _licenseserver; }
            set { _licenseserver = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Autostart", typeof(Resources))]
        public bool Autostart
        {
            get { return _autostart; }
            // checkAutostart must update its flag before validateConfig reads it.
            set { _autostart = value; checkAutostart();  validateConfig(); }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Ipc", typeof(Resources))]
        public string Ipc
        {
            get { return _ipc; }
            // checkIpc only warns; it sets no flag, so an IPC problem does not change
            // IsValidConfig or the OK button.
            set { _ipc = value; checkIpc();}
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Network", typeof(Resources))]
        public string Network
        {
            get { return _network; }
            set { _network = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Mounts", typeof(Resources))]
        public string Mounts
        {
            get { return _mounts; }
            set { _mounts = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Image", typeof(Resources))]
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Caps", typeof(Resources))]
        public string Capabilities
        {
            get { return _caps; }
            set { _caps = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_GenericCommands", typeof(Resources))]
        public string Genericcommands
        {
            get { return _genericcommands; }
            set { _genericcommands = value; }
        }

        [CategoryLocalizer("ConfigureInstance_PropertyGrid_Category_Instance", typeof(Resources))]
        [DescriptionLocalizer("ConfigureInstance_PropertyGrid_Description_Dependencies", typeof(Resources))]
        public string Dependencies
        {
            get { return _deps; }
            // The new list is first checked for unknown names, then the cycle check reruns using
            // it, and only then is the OK button refreshed from both flags.
            set { _deps = value; checkDependencies(); checkAutostart(); validateConfig(); }
        }
        #endregion

        /// <summary>
        /// Checks if the instance configuration is valid
        /// </summary>
        public bool IsValidConfig()
        {
            return validDep && validNic && isValidAutostart;
        }

        /// <summary>
        /// Returns the current config as a config we can save
        /// </summary>
        public InstanceConfig propertiesToInstanceConfig()
        {
            // Each list field is rebuilt by deleting every space and splitting on commas, e.g. "a,
            // b" becomes ["a","b"]. An empty string yields an empty list rather than the single
            // empty entry that Split would return.
            InstanceConfig configToReturn = new InstanceConfig();

            if (Capabilities == "")
            {
                configToReturn.Capabilities = new List<String>();
            }
            else
            {
                configToReturn.Capabilities = Capabilities.Replace(" ", string.Empty).Split(',').ToList();
            }
            if (Ports == "")
            {
                configToReturn.Ports = new List<String>();
            }
            else
            {
                configToReturn.Ports = Ports.Replace(" ", string.Empty).Split(',').ToList();
            }
            if (Mounts == "")
            {
                configToReturn.Mounts = new List<String>();
            }
            else
            {
                configToReturn.Mounts = Mounts.Replace(" ", string.Empty).Split(',').ToList();
            }
            if (Dependencies == "")
            {
                configToReturn.Dependencies = new List<String>();
            }
            else
            {
                configToReturn.Dependencies = Dependencies.Replace(" ", string.Empty).Split(',').ToList();
            }
            configToReturn.ProductType = Producttype;
            configToReturn.Technology = Technology;
            configToReturn.Hostname = Hostname;
            configToReturn.Nic = Nic;
            configToReturn.LicenseServer = Licenseserver;
            configToReturn.Autostart = Autostart;
            configToReturn.Ipc = Ipc;
            configToReturn.Network = Network;
            configToReturn.Image = Image;
            configToReturn.GenericCommands = Genericcommands;

            return configToReturn;
        }


        #region validation functions
        private void checkAutostart()
        {
            // This is null while the constructor runs, so the flag keeps its initial value then.
            if (configureInstanceForm == null)
            {
                return;
            }
            // With autostart off, no start order is involved, so there is nothing to reject.
            if (!Autostart)
            {
                isValidAutostart = true;
                return;
            }
            var startInstancesForCyclicDependencies = new List<String> { configureInstanceForm.InstanceName };
            // The lookup returns the current unsaved edits for this instance's own name and
            // mainEditor's stored config for any other name, so a cycle created by edited
            // dependencies is caught. The flag is the negation of the cycle result.
            isValidAutostart = !StartInstanceUtils.CheckForCircularDependencies(startInstancesForCyclicDependencies.ToArray(), new Func<string, InstanceConfig>(name => name == configureInstanceForm.InstanceName ? propertiesToInstanceConfig() : mainEditor.GetInstanceConfigByName(name)));
        }

        private void checkDependencies()
        {
            // Without an editor or any dependencies there is nothing to look up, so the list is
            // accepted.
            if (mainEditor == null || Dependencies == String.Empty || Dependencies == "")
                {
                validDep = true;
                return;
            }
            // Example: "a, b" gives the names a and b; if b is unknown, one warning naming b is
            // shown, validDep becomes false, and no later names are checked.
            var names = Dependencies.Replace(" ", string.Empty).Split(',');
            foreach (var name in names)
            {
                if (mainEditor.GetInstanceByName(name) == null)
                {
                    string message = string.Format(Resources.Error_DependencyNotExistMessage, name);
                    GeneralUtils.ShowWarningMessage(Resources.Error_DependencyNotExistTitle, message, MessageBoxButtons.OK);
                    validDep = false;
                    return;
                }
            }
            validDep = true;
            return;
        }

        private void checkIpc()
        {
            // Only an IPC value containing the container identifier refers to another instance;
            // any other value is left unchecked.
            if (mainEditor == null || Ipc == String.Empty || Ipc == "" || !Ipc.Contains(StringConstants.IpcContainerIdentifier))
            {
                return;
            }
            // The referenced instance name is the text after the identifier's length in
            // characters, which requires Ipc to start with the identifier.
            String referencedContainer = Ipc.Substring(StringConstants.IpcContainerIdentifier.Length);
            var referencedInstance = mainEditor.GetInstanceConfigByName(referencedContainer);
            // The checks stop at the first failure: the instance must exist, its IPC must equal
            // the shareable value, and its name must appear in Dependencies.
            if (referencedInstance == null)
            {
                string title = Resources.Error_UnknownIpcTitle;
                string message = string.Format(Resources.Error_UnknownIpcCaption, configureInstanceForm.InstanceName, referencedContainer);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK);
                return;
            }
            if (referencedInstance.Ipc != StringConstants.IpcShareable)
            {
                string title = Resources.Error_ReferencedIpcShareableTitle;
                string message = string.Format(Resources.Error_ReferencedIpcShareableCaption, referencedContainer);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK);
                return;
            }
            // This tests the raw Dependencies text with a substring search, not the split name
            // list.
            if (!Dependencies.Contains(referencedContainer))
            {
                string title = Resources.Error_ReferencedIpcDependencyTitle;
                string message = string.Format(Resources.Error_ReferencedIpcDependencyCaption, referencedContainer);
                GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK);
                return;
            }
        }

        /// <summary>
        /// The combined flags are pushed to the form's OK button; this step is skipped while the
        /// constructor runs.
        /// </summary>
        private void validateConfig()
        {
            if (configureInstanceForm == null)
            {
                return;
            }
            configureInstanceForm.SetOkEnabled(IsValidConfig());
        }

        /// <summary>
        /// As async void, this cannot be awaited, so the Nic setter returns before the adapter list
        /// arrives; the flag and the OK button are updated once it does.
        /// </summary>
        private async void checkNic()
        {
            // Without a value or a connected client there is nothing to compare against, so the
            // NIC is accepted.
            if (Nic == "" || Nic == string.Empty || mainEditor == null || mainEditor.vcclient == null || !mainEditor.isConnected)
            {
                validNic = true;
                validateConfig();
                return;
            }
            var nics = await mainEditor.vcclient.ListNetworkAdaptersAsync();
            // Example: Nic "eth0/x,eth1" is checked as eth0 and then eth1, since only the part
            // before any '/' is matched against an adapter's Ifname.
            var nicNames = Nic.Split(',');

            foreach (var name in nicNames)
            {
                var parts = name.Split('/');
                var nic = new List<NetworkAdapter>(nics.Values.Where(adapter => adapter.Ifname == parts[0]));
                if (nic.Count != 1)
                {
                    return;
                }
                // An adapter whose IP equals the host the client connects to is rejected with a
                // warning, which stops the loop; any other IP lets the entry pass.
                if (nic.First().Ip != mainEditor.vcclientcfg.Host)
                {
                    validNic = true;
                    validateConfig();
                }
                else
                {
                    string title = Resources.Error_NicIsHostTitle;
                    string message = string.Format(Resources.Error_NicIsHostDetail, name);
                    GeneralUtils.ShowWarningMessage(title, message, MessageBoxButtons.OK);
                    validNic = false;
                    validateConfig();
                    return;
                }
            }
            validNic = true;
            validateConfig();
        }
        #endregion
    }
}
