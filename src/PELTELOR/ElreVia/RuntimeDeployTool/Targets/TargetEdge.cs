/*
 * Describes a Linux gateway deployment target as fixed strings: names, help topic, package name,
 * configuration file name and supported architectures. It also holds one package manager, created
 * per instance, which PackageMgmt hands out on every call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CmpDevice = PELTELOR.ElreVia.DeviceObject.Controllers;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Targets
{
    [PELTELOR.ElreVia.Core.Components.TypeGuidAttribute("{E39DF806-FCAC-4A68-843D-6597212E6527}")]
    public class TargetEdge : TargetBase
    {
        /// <summary>
        /// Built once in the constructor with this target passed in, so PackageMgmt always returns
        /// the same instance.
        /// </summary>
        DPKGPackageMgmt dpkgMgmt;


        public TargetEdge()
        {
            dpkgMgmt = new DPKGPackageMgmt(this);
        }

        #region public overrides
        public override string TargetName
        {
            get { return "Edge Gateway"; }
        }

        public override string ProductName
        {
            get { return "ELREVIA Edge Gateway for Linux"; }
        }

        public override string OptionHelperSubkey
        {
            get { return "{E92C7EEF-85D5-47A1-A954-70046E56BC49}"; }
        }
        public override string Package_Directory_Default
        {
            // The user profile folder joined with ProductName, so it follows any change to that
            // name.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ProductName); }
        }

        public override string GetOnlineHelpUrl()
        {
            // A compiled help file and a topic page joined by "::/".
            return $"elrevia_edge_gateway_for_linux.chm::/_eglnx_cmd_update_edge_gateway.htm";
        }

        public override IPackageMgmt PackageMgmt
        {
            get { return dpkgMgmt; }
        }

        public override string[] PackageArchitectures
        {
            get
            {
                // A new array is built on each call, so changing a returned copy does not affect
                // later calls.
                return new string[]{
            "amd64",
            "armhf",
            "i386",
        };
            }
        }

        public override string Package_Name
        {
            get { return "elreviaedge"; }
        }

        public override string Cfg_Filename
        {
            get { return "Gateway"; }
        }

        #endregion

    }
}
