/*
 * Describes one package, either as listed on a device, with fields filled by a package manager's
 * refresh, or as a package file built from the result of ParsePackageFileName.
 * ParsePackageFileName splits a file name into name, optional target, version, branch,
 * architecture and extension. The constructor then maps those parts onto the properties, turning
 * the extension into a PackageType and the architecture text into an Architecture through
 * DeviceUtils.
 */
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.RuntimeDeployTool.Device;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class Package
    {

        /// <summary>
        /// A Package built from a file name keeps this NotInstalled default.
        /// </summary>
        InstallationStatus _Status = InstallationStatus.NotInstalled;
        public InstallationStatus Status { 
            get { return _Status; }
            set { _Status = value; }
        }

        public Package()
        { 
        }

        public Package(
            ParsedPackageName parsedPackageName,
            String path
            )
        {
            Architecture = DeviceUtils.StringToArch(parsedPackageName.Arch);

            try
            {
                this.PackageType = Package.StringToPackageType(parsedPackageName.FileExt);
            }
            catch (Exception e)
            {
                UpdateMessage.ShowMessage(e.Message, Severity.Warning);
                // Any exception while mapping the extension is shown as a warning, and PackageType
                // falls back to None instead of construction failing.
                this.PackageType = PackageType.None;
            }
            
            PackageName = parsedPackageName.PackageName;

            Version = parsedPackageName.VersionStr + parsedPackageName.BranchMinus;

            FilePath = path;
        }

        #region Property Definition

        protected Architecture _Architecture;
        public Architecture Architecture
        {
            get { return _Architecture; }
            set { _Architecture = value; }
        }

        protected string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        protected string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        protected string _PackageName = null;
        public string PackageName
        {
            get { return _PackageName; }
            set { _PackageName = value; }
        }

        protected string _Version;
        public string Version 
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// Case-sensitive match on the bare extension without a dot, so 'DEB' or '.deb' give None.
        /// </summary>
        public static PackageType StringToPackageType(string type)
        {
            switch (type)
            {
                case "deb"://DEBIAN
                    return PackageType.DPKG;
                case "rpm"://RPM
                    return PackageType.RPM;
                case "ipk"://IPKG
                    return PackageType.IPKG;
                default:
                    return PackageType.None;
            }
        }

        /// <summary>
        /// Tests whether the given packageFileName string has the format name_version_arch.ext.
        /// Codemeter rpm files are tested against their own format name-version.arch.rpm.
        /// 
        /// 1. The regex pattern won't validate the extension name, so any file with the name_version_arch.* will come to true here.
        /// 2. Package-Names containing an underscore will fail. [RPM format allow underscore in package name but DEB does not]
        /// 
        /// </summary>
        /// <param name="packageFileName"></param>
        /// <param name="pckNameInfo"></param>
        /// <returns></returns>
        public static Boolean ParsePackageFileName(string packageFileName, out ParsedPackageName pckNameInfo)
        {
            // This one object is handed back on every path, so on false the caller gets a freshly
            // created ParsedPackageName.
            ParsedPackageName packageInfo = new ParsedPackageName();

            //codemeter  check
            if (packageFileName.ToLower().Contains("codemeter") && packageFileName.EndsWith(".rpm"))
            {
                //Match fromats:  codemeter-7.31.4122.500-1.x86_64.rpm
                string RegStrCheckPackageCodemeter = @"^(?<package>[a-zA-Z-]+)\-(?<version>[\d.-]+)\.(?<arch>\S+)\.rpm$";

                // The codemeter name test ignores case, but the '.rpm' suffix test does not.
                // 'codemeter-7.31.4122.500-1.x86_64.rpm' gives package codemeter, version
                // 7.31.4122.500-1 with its release number kept, and arch x86_64, while Branch and
                // TargetName are empty.
                if (!Regex.IsMatch(System.IO.Path.GetFileName(packageFileName), RegStrCheckPackageCodemeter))
                {
                    pckNameInfo = packageInfo;
                    return false;
                }
                
                Match matchCodemeter = Regex.Match(System.IO.Path.GetFileName(packageFileName), RegStrCheckPackageCodemeter);

                packageInfo.PackageName = matchCodemeter.Groups["package"].Value.ToString();
                packageInfo.TargetName = "";
                packageInfo.VersionStr = matchCodemeter.Groups["version"].Value.ToString();
                packageInfo.Branch = "";
                packageInfo.Arch = matchCodemeter.Groups["arch"].Value.ToString();
                packageInfo.FileExt = "rpm";

                pckNameInfo = packageInfo;
                return true;

            }

            //Match formats:  elreviaedge-gateway_rpi4_4.17.0.0.deb
            //                elreviacontrol-runtimetoolkit_4.17.0.0_amd64.deb                
                     
            
            string RegStrCheckPackage = @"^(?<package>[^_.:]+)_((?<target>[^0-9][^-_.:]+)_)?(?<version>[0-9]+.[0-9]+.[0-9]+.[0-9]+)(?:-(?<branch>.*))?_(?<arch>[a-zA-Z0-9]+)\.(?<pckext>[a-zA-Z]+)$";

            if (Regex.IsMatch(System.IO.Path.GetFileName(packageFileName), RegStrCheckPackage))
            {
                Match matchPckInfos = Regex.Match(System.IO.Path.GetFileName(packageFileName), RegStrCheckPackage);

                packageInfo.PackageName = matchPckInfos.Groups["package"].Value.ToString();
                packageInfo.TargetName = matchPckInfos.Groups["target"].Value.ToString();
                packageInfo.VersionStr = matchPckInfos.Groups["version"].Value.ToString();

                // Depends on Generation: 
                // 1 Version-Branch;	                                     e.g. elreviacontrol_4.15.0.0-openssl-1.0_amd64.deb;    Branch = openssl-1.0
                // 2 Version-Modification;	                                 e.g. elreviaedge_4.15.0.0-2_amd64.deb;                 Modification = 2
                // 3 Branch is Buildnumber combined with Date for Targets;   e.g. elreviacontrol_4.15.0.0-6-201902061048_amd64.deb; Branch = 6-201902061048
                packageInfo.Branch = matchPckInfos.Groups["branch"].Value.ToString();

                // BranchMinus carries the leading dash so the constructor can append it directly.
                // 'openssl-1.0' becomes '-openssl-1.0', and an empty branch stays empty.
                if (!String.IsNullOrEmpty(packageInfo.Branch))
                {
                    packageInfo.BranchMinus = "-" + packageInfo.Branch;
                }
                else
                {
                    packageInfo.BranchMinus = packageInfo.Branch;
                }

                packageInfo.Arch = matchPckInfos.Groups["arch"].Value.ToString();
                packageInfo.FileExt = matchPckInfos.Groups["pckext"].Value.ToString();

                pckNameInfo = packageInfo;
                return true;
            }

            pckNameInfo = packageInfo;
            return false;
        }


        /// <summary>
        /// Set from the extension by the file-name constructor or by the RPM refresh. Otherwise it
        /// keeps the enum type's default value.
        /// </summary>
        public PackageType PackageType { get; set; }

        #endregion
    }
}
