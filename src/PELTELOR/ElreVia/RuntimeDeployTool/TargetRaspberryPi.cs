/*
 * Declares dpkg-based device targets for the deployment tool. The Raspberry Pi target sets its
 * names, login, MAC prefixes, package folder and a version-guarded configuration dialog. PFC200
 * and TP600 build on TargetPFC100 and only override names and helper subkey, and TP600 also skips
 * prerequisite installation. TargetVisuSettings holds four strings.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using System.IO;
using PELTELOR.ElreVia.Core.Messages;
using System.Windows.Forms;
using PELTELOR.ElreVia.RuntimeDeployTool.Views;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Implementation of Raspberry Pi target<br/><see cref="TargetBase"/>
    /// </summary>
    /// <remarks>
    /// To implement/overwrite a target creation on your OWN, you can create your own <see cref="ITarget"/> derivate
    /// </remarks>
    [TypeGuid("{8EC1A957-762A-40F1-A40E-02D497B65DDF}")]
    public class TargetRaspberryPi : TargetBase
    {
        #region fields
        private DPKGPackageMgmt dpkgMgmt;
        #endregion

        public TargetRaspberryPi()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        #region overrides
        public override string TargetName { get { return "Raspberry Pi"; } }
        public override string ProductName { get { return "ELREVIA Control for Raspberry Pi SL"; } }
        /// <summary>
        /// Fixed list of MAC address prefixes exposed through the base class's MacFilters; a new
        /// array is built on each read.
        /// </summary>
        public override string[] MacFilters { get { return new string[] { "B8:27:EB:", "DC:A6:32:", "C8:3E:A7:", "E4:5F:01:", "D8:3A:DD:", "28:CD:C1:", "2C:CF:67:" }; } }
        public override string OptionHelperSubkey
        {
            get
            {
                return "{84ACC4E8-0E12-4318-87B5-A98E5AB55735}";
            }
        }
        public override string Login_NameDefault { get { return "pi"; } }
        /// <summary>
        /// Runtime packages for this target are looked up in a folder of that name under the
        /// component manager's root folder instead of the base default.
        /// </summary>
        public override string Package_Directory_Default { get { return Path.Combine(ComponentManager.Singleton.RootFolder, @"ELREVIA Control for Raspberry PI"); } }

        /// <see cref="ITarget.ConfigureRuntime()"/>
        public override void ConfigureRuntime()
        {
            // The form is built before any check because it is also what reads the current device
            // configuration.
            ConfigureRuntime runtimeForm = new ConfigureRuntime(this);

            System.Version fixedStorageVersion = new Version("0.0.0.0");
            string eth0oldcfg = "";
            string wlan0oldcfg = "";
            bool wlan0dhcp = false;
            bool eth0dhcp = false;
            // Only the fixed storage version is used here; the network settings read into the
            // other out values are discarded.
            runtimeForm.GetRaspiConfiguration(out fixedStorageVersion, out eth0oldcfg, out wlan0oldcfg, out wlan0dhcp, out eth0dhcp);

            if (fixedStorageVersion >= new Version(3, 5, 14, 0))
            {
                runtimeForm.ShowDialog();
            }
        }

        public override IPackageMgmt PackageMgmt { get { return dpkgMgmt; } }

        #endregion
    }

    [TypeGuid("{05D9FFEA-251B-4B3D-9DF5-646CCCBA01D7}")]
    public class TargetPFC200 : TargetPFC100
    {
        public TargetPFC200()
        {

        }

        public override string TargetName { get { return "PFC200"; } }
        public override string ProductName { get { return "ELREVIA Control for PFC200 SL"; } }

        public override string OptionHelperSubkey
        {
            get
            {
                return "{53B3A28A-2432-440C-ABAD-CFDF1C3CB380}";
            }
        }
    }

    [TypeGuid("{2C5C76B1-B3CA-410E-8A09-4F7EEA7B3404}")]
    public class TargetTP600 : TargetPFC100
    {
        public TargetTP600()
        {

        }

        public override string TargetName { get { return "WAGO Touch Panels 600"; } }
        public override string ProductName { get { return "ELREVIA Control for WAGO Touch Panels 600 SL"; } }

        public override string OptionHelperSubkey
        {
            get
            {
                return "{F77D1EC0-C25A-4B92-AA25-2A41C9E4B796}";
            }
        }

        /// <summary>
        /// Overrides the inherited prerequisite step so nothing is installed for this panel and
        /// setup always continues.
        /// </summary>
        public override bool InstallPrerequisites()
        {
            return true;
        }
    }

    public sealed class TargetVisuSettings
    {
        public string ElreviaUser { get; set; }
        public string ElreviaPassword { get; set; }
        public string HostName { get; set; }
        public string ApplicationName { get; set; }
    }
}
