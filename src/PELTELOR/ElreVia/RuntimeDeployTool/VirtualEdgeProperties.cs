/*
 * Adds a start-in-maintenance-mode switch to the instance settings, loads it from the stored
 * config, and writes it back through the overridden conversion that Save uses.
 */
using ELREVIA.VirtualPlcCommunicator;
using System;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    internal class VirtualEdgeProperties : VirtualControlProperties
    {
        /// <param name="setSave">Function to call when changes to the properties are committed.</param>
        internal VirtualEdgeProperties(String instanceName, Action<Boolean> setSave) 
            : base (instanceName, setSave) 
        {
            this.StartInMaintenanceMode = 
                VPLCPool.GetInstanceConfigByName(instanceName).StartInMaintenanceMode;
            // This class has its own initFinished, separate from the private one in the base. It
            // becomes true only after the stored maintenance flag is copied, so that copy does not
            // mark the object dirty.
            initFinished = true;
        }

        private Boolean initFinished = false;

        #region Edge Properties

        private bool? _startInMaintenanceMode = null;

        [LocalizedDisplayName(nameof(Resources.Edge_StartMaintenanceModeLabel))]
        [CategoryLocalizer(nameof(Resources.ConfigureInstance_PropertyGrid_Category_Instance), typeof(Resources))]
        [DescriptionLocalizer(nameof(Resources.Edge_StartMaintenanceModeDescription), typeof(Resources))]
        public Boolean StartInMaintenanceMode
        {
            get
            {
                if(!_startInMaintenanceMode.HasValue)
                    return false;
                return _startInMaintenanceMode.Value;
            }
            set
            {
                if(initFinished) { this.isDirty = true; }
                _startInMaintenanceMode = value;
                ValidateConfig();
            }
        }

        #endregion

        /// <summary>
        /// Save calls this override, so the maintenance flag is stored along with the base fields.
        /// </summary>
        protected override InstanceConfig PropertiesToInstanceConfig()
        {
            InstanceConfig config = base.PropertiesToInstanceConfig();
            config.StartInMaintenanceMode = StartInMaintenanceMode;
            return config;
        }
    }
}
