/*
 * Describes the target visualization product: its package name, cfg files under
 * /etc/elreviavisualization/, systemd as the only compatible init process, and no need for root. A
 * device matches on its reported architecture alone. SetIsInstallable adds a dependency check to
 * the base checks, and Install prepares the device and installs the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class TargetVisualization : ProductBase, IGetEditableProperties
    {
        /// <summary>
        /// Each entry is looked up as a package-name prefix in SetIsInstallable. A missing package,
        /// or one older than minQtVersion, makes the product not installable.
        /// </summary>
        private readonly List<string> qtDependencies = new List<string>() { 
        "libqt6core6",
        "libqt6gui6",
        "libqt6widgets6",
        "libqt6network6",
        "libqt6svg6",
        "libqt6webenginecore6",
        "libqt6webenginewidgets6",
        "libqt6webenginequick6",
        "libqt6webview6",
        "libqt6webviewquick6",
        "libqt6qmlworkerscript6",
        "libqt6quickshapes6",
        "libqt6quickcontrols2-6",
        "libqt6quickcontrols2impl6",
        "libqt6quicktemplates2-6",
        "qml6-module-qtqml-workerscript",
        "qml6-module-qtquick-controls",
        "qml6-module-qtquick-shapes",
        "qml6-module-qtquick-templates"};

        private readonly string minQtVersion = "6.2.4";

        public TargetVisualization(string APRoot) : base(APRoot) { }

        public object GetEditableProperties(Action<bool> setSaveEnabled)
        {
            TargetVisualizationProperties settings = new TargetVisualizationProperties(cfg_Directory_Target_Specific, setSaveEnabled);
            // Returns null when the settings file could not be read, so no editor is offered.
            if (settings.readSettingsSuccess)
            {
                return settings;
            }
            return null;
        }

        protected override bool RequiresRoot
        {
            get
            {
                return false;
            }
        }
        protected override List<InitProcessType> CompatibleInitProcesses
        {
            get
            {
                return new List<InitProcessType>() { InitProcessType.Systemd };
            }
        }
        public string cfg_Directory_Target_Specific
        {
            // With the overrides below, this gives
            // /etc/elreviavisualization/ELREVIAVisualizationTV.cfg.
            get { return Cfg_Directory_Target + Cfg_Filename + "TV.cfg"; }
        }
        public override string ProductName
        {
            get { return "ELREVIA TargetVisu for Linux SL"; }
        }

        public override string Package_Name
        {
            get
            {
                return "elreviavisualization";
            }
        }

        public override string Cfg_Filename
        {
            get { return "ELREVIAVisualization"; }
        }

        public override string Cfg_Directory_Target
        {
            get
            {
                return "/etc/elreviavisualization/";
            }
        }

        public override bool IsDeviceMatch(DeviceInfo deviceInfo)
        {
            // Any other architecture, including one that was not detected, does not match.
            return deviceInfo.DeviceArch == Architecture.AMD64 || deviceInfo.DeviceArch == Architecture.ARM64 || deviceInfo.DeviceArch == Architecture.ARM32;
        }

        public override void SetIsInstallable(DeviceInfo deviceInfo)
        {
            base.SetIsInstallable(deviceInfo);
            // Without a matching package manager, the dependency queries are skipped and the base
            // result stands.
            if (!HasMatchingPackageManager)
            {
                return;
            }
            PackageMgmt.RefreshPackageList();
            // The loop does not stop at the first failure, so every missing or outdated dependency
            // gets its own reason.
            foreach (string qtDep in qtDependencies)
            {
                string version;
                if (!PackageMgmt.HasInstalledPackageWithPrefix(qtDep, out version))
                {
                    IsInstallable = false;
                    NonInstallableReasons.Add(string.Format(Resources.Info_DependencyMissing, qtDep));
                }
                else if (CompareVersions(version, minQtVersion) < 0)
                {
                    IsInstallable = false;
                    NonInstallableReasons.Add(string.Format(Resources.Info_DependencyWrongVersion, qtDep, minQtVersion, version));
                }
            }
        }

        // compares the numeric part of package versions, falls back to a text compare
        internal static int CompareVersions(string version, string minVersion)
        {
            Version parsed;
            Version parsedMin;
            // Only the leading dotted digits are compared as a Version. For example,
            // "6.4.2+dfsg-1" gives 6.4.2, which is above 6.2.4, so the result is positive. A
            // version with no dot, more than four parts, or null falls back to string.Compare,
            // where null sorts below any text.
            Match match = Regex.Match(version ?? "", @"^\d+(\.\d+)+");
            if (match.Success && Version.TryParse(match.Value, out parsed) && Version.TryParse(minVersion, out parsedMin))
                return parsed.CompareTo(parsedMin);
            return string.Compare(version, minVersion);
        }

        public override bool Install(string version, string arch)
        {
            if (!SetPackageFilepathDefault(version))
                return false;

            if (!PrepareInstallDefault())
                return false;

            return PackageMgmt.DoInstallPackage(DeviceManager.Package_Directory_Device + Path.GetFileName(Package_Filepath), 30000); // 30 sec. timeout
        }

        public override RemoteCommand SystemInformationCommand_RuntimeInfo
        {
            get
            {
                // need to reference all files
                RemoteCommand rc = base.SystemInformationCommand_RuntimeInfo;
                // The base command is reused with only its shell command replaced: the last 1500
                // lines of every log file in that directory. Error output, such as from a glob
                // that matches nothing, is discarded.
                rc.SSHCommand = "tail -n 1500 /var/opt/elreviavisualization/*.log 2>/dev/null";
                return rc;
            }
        }
    }
}
