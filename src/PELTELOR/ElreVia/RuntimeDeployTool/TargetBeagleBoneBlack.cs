/*
 * Describes one deployment target by overriding TargetBase members with fixed values: a display
 * name, a product name, a list of MAC address prefixes, a GUID-shaped subkey string, a default
 * package folder and a package manager. Nearly every member is a constant returned from a getter.
 * The only state is the single DPKGPackageMgmt created in the constructor and handed out by
 * PackageMgmt. Package_Directory_Default is the one value computed at call time, from the
 * component manager's root folder.
 */
using System.IO;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{76E44E99-C41C-4BEC-8160-F46D6873B0CA}")]
    public class TargetBeagleBoneBlack : TargetBase
    {
        /// <summary>
        /// Created once per instance in the constructor and never reassigned, so every PackageMgmt
        /// get on the same target returns this same object and shares whatever it holds.
        /// </summary>
        DPKGPackageMgmt dpkgMgmt;

        public TargetBeagleBoneBlack()
        {
            dpkgMgmt = new DPKGPackageMgmt();
        }

        public override string TargetName { get { return "BeagleBone Black"; } }

        public override string ProductName { get { return "ELREVIA Control for BeagleBone SL"; } }

        /// <summary>
        /// Each get builds a new array, so a caller that edits the returned array cannot change
        /// what later callers see. Every entry is three colon-separated uppercase hex octets, the
        /// first half of a MAC address.
        /// </summary>
        public override string[] MacFilters
        {
            get 
            {
                //Beagle Bone Black MAC addresses
                return new string[]{
                    "00:12:37",
                    "00:12:4B",
                    "00:12:D1",
                    "00:12:D2",
                    "00:17:83",
                    "00:17:E3",
                    "00:17:E4",
                    "00:17:E5",
                    "00:17:E6",
                    "00:17:E7",
                    "00:17:E8",
                    "00:17:E9",
                    "00:17:EA",
                    "00:17:EB",
                    "00:17:EC",
                    "00:18:2F",
                    "00:18:30",
                    "00:18:31",
                    "00:18:32",
                    "00:18:33",
                    "00:18:34",
                    "00:1A:B6",
                    "00:21:BA",
                    "00:22:A5",
                    "00:23:D4",
                    "00:24:BA",
                    "04:E4:51",
                    "08:00:28",
                    "10:2E:AF",
                    "1C:45:93",
                    "1C:BA:8C",
                    "1C:E2:CC",
                    "20:91:48",
                    "20:C3:8F",
                    "20:CD:39",
                    "24:71:89",
                    "34:B1:F7",
                    "3C:2D:B7",
                    "3C:7D:B1",
                    "40:5F:C2",
                    "40:98:4E",
                    "44:C1:5C",
                    "50:56:63",
                    "50:72:24",
                    "54:4A:16",
                    "5C:31:3E",
                    "5C:6B:32",
                    "64:7B:D4",
                    "64:9C:8E",
                    "68:9E:19",
                    "68:C9:0B",
                    "6C:EC:EB",
                    "70:FF:76",
                    "74:D6:EA",
                    "78:A5:04",
                    "78:C5:E5",
                    "78:DE:E4",
                    "7C:66:9D",
                    "7C:8E:E4",
                    "7C:EC:79",
                    "84:7E:40",
                    "84:DD:20",
                    "84:EB:18",
                    "88:33:14",
                    "8C:8B:83",
                    "90:59:AF",
                    "90:D7:EB",
                    "94:88:54",
                    "98:59:45",
                    "98:7B:F3",
                    "A0:E6:F8",
                    "A0:F6:FD",
                    "A8:63:F2",
                    "B0:B4:48",
                    "B4:99:4C",
                    "B4:EE:D4",
                    "B8:FF:FE",
                    "BC:0D:A5",
                    "BC:6A:29",
                    "C0:E4:22",
                    "C4:BE:84",
                    "C4:ED:BA",
                    "C8:3E:99",
                    "C8:A0:30",
                    "CC:8C:E3",
                    "D0:07:90",
                    "D0:37:61",
                    "D0:39:72",
                    "D0:5F:B8",
                    "D0:8C:B5",
                    "D0:B5:C2",
                    "D0:FF:50",
                    "D4:94:A1",
                    "D4:F5:13",
                    "D8:54:3A",
                    "D8:95:2F",
                    "D8:DD:FD",
                    "E0:C7:9D",
                    "E0:D7:BA",
                    "E0:E5:CF",
                    "EC:11:27",
                    "EC:24:B8",
                    "F4:B8:5E",
                    "F4:FC:32",
                };
            }
        }

        public override string OptionHelperSubkey
        {
            // Returned as a literal in braced GUID form; each target class in this set returns its
            // own distinct value.
            get { return "{B7314C22-CD29-4C89-9934-99B7448E3D0C}"; }
        }

        public override string Package_Directory_Default
        {
            // Built on every get from ComponentManager.Singleton.RootFolder, so it follows any
            // change to that root; for a root of C:\Data it gives C:\Data\ELREVIA Control for
            // BeagleBone SL. The folder name is its own literal and is not read from ProductName,
            // although the two texts match.
            get
            {
                return Path.Combine(ComponentManager.Singleton.RootFolder, "ELREVIA Control for BeagleBone SL");
            }
        }

        public override IPackageMgmt PackageMgmt
        {
            get
            {
                return dpkgMgmt;
            }
        }
    }
}
