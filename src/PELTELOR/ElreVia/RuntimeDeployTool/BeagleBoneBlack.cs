/*
 * Describes one deployable product on top of ProductBase. A device matches only when its
 * /proc/cpuinfo reports both an ARMv7 model and the Generic AM33XX hardware string. An installed
 * package counts as this product only if the first setting-file line reads ;beagleboneblack. A
 * successful install emits the gateway check that Edge listens for, and a successful base removal
 * is followed by CodemeterHelper.CheckRemoveWibu.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PELTELOR.ElreVia.Core.Components;

using PELTELOR.ElreVia.RuntimeDeployTool.Device;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class BeagleBoneBlack : ProductBase, IRemoveBootApp
    {
        public BeagleBoneBlack(string APRoot) : base(APRoot)
        {
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for BeagleBone SL";
            }
        }

        public void RemoveBootApp(object sender, EventArgs e)
        {
            RemoveBootAppDefault();
        }

        public override string SysVActiveIdentifier
        {
            get
            {
                return "elreviacontrol running";
            }
        }

        public override string SysVInactiveIdentifier
        {
            get
            {
                return "elreviacontrol not running";
            }
        }

        protected virtual Architecture CodemeterArch
        {
            get
            {
                return Architecture.ARM32; 
            }
        }

        /// <summary>
        /// The grep keeps only the model name and Hardware lines. Both substrings must appear in
        /// the cleaned output, so an ARMv7 board without the Generic AM33XX hardware line is not
        /// matched. The exit value and error output are not used.
        /// </summary>
        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {            
            // Query the CPU mode on the target device
            RemoteCommand grepcpuinfo = new RemoteCommand()
            {
                CmdType = ConnectionType.SSH,
                SSHCommand = DeviceManager.Login_Sudo + " cat /proc/cpuinfo | grep '^model name\\|^Hardware'",
                bSuppressStdOutput = true,
                bCancelOnErrorOutput = true,
                bNoExpectedExitValue = true,
                bSuppressErrOutput = true,
                Description = Resources.Info_ReadProcCpuinfo
            };

            List<RemoteCommand> cmds = new List<RemoteCommand> { grepcpuinfo };

            DeviceManager.ExecuteCommands(cmds);

            if (grepcpuinfo.stdOutputClean.Contains("ARMv7") && grepcpuinfo.stdOutputClean.Contains("Generic AM33XX"))
            {
                return true;
            }
            return false;
        }

        public override bool Install(string version, string arch)
        {
            // Set filepath to package
            if (!SetPackageFilepathDefault(version))
            {
                return false;
            }

            if (!PrepareInstallDefault())
            {
                return false;
            }

            // Install package
            bool ret = PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + System.IO.Path.GetFileName(Package_Filepath), 3 * 10000);

            if (ret)
            {
                // Raised only after a successful install; Edge registers CheckInstallEdgeGateway
                // for this check in its constructor.
                MessageService.EmitCheckGateway();
            }

            return ret;
        }

        public override bool Remove()
        {
            if (!base.Remove())
            {
                return false;
            }

            // Reached only when base.Remove succeeded; its result becomes the result of Remove.
            return CodemeterHelper.CheckRemoveWibu();
            
        }

        public override bool IsInstalled(out List<string> installedVersions)
        {
            // The package list is refreshed first so base.IsInstalled sees the device's current
            // packages.
            PackageMgmt.RefreshPackageList();
            bool installed = base.IsInstalled(out installedVersions);

            if (installed)
            {
                // An installed package alone is not enough: the setting file must also name this
                // board, otherwise false is returned while installedVersions keeps what base
                // filled in.
                return isBbb();
            }
            else
            {
                return installed;
            }

        }

        private bool isBbb()
        {
            // Reads the first line of this product's setting file; only an exact, case-sensitive
            // match with ';beagleboneblack' gives true.
            string branch = DeviceUtils.ReadSettingFileLines(this, 1);
            if (string.Compare(";beagleboneblack", branch) == 0)
            {
                return true;
            } else
            {
                return false;
            }
        }

        public override string Package_Directory_Default
        {
            get
            {
                return System.IO.Path.Combine(ComponentManager.Singleton.RootFolder, "ELREVIA Control for BeagleBone SL");
            }
        }

    }
}
