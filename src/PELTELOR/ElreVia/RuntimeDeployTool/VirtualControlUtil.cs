/*
 * Maps each product type to display text and to its container image identifier, and validates a
 * comma-separated NIC list. Each entry must match NicRegex: an adapter name, then an optional /ip,
 * then an optional /mask from 0 to 32. No entry may name the single device adapter whose IP equals
 * the host IP of VPLCPool.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;
    using ELREVIA.VirtualPlcCommunicator;

    public static class VirtualControlUtil
    {
        // Format: {adapter}/{ip}/{mask}
        public static readonly string NicRegex = @"^(?<adapter>[a-zA-Z0-9\-.]+)(\/(?<ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}))?(\/(?<mask>[1-2][0-9]|3[0-2]|[0-9]))?$";

        public static string ProductTypeToString(ProductType type)
        {
            switch (type)
            {
                case ProductType.Runtime: return Resources.ProductType_Runtime;
                case ProductType.Gateway: return Resources.ProductType_Gateway;
                case ProductType.SafetyRuntime: return Resources.ProductType_SafetyRuntime;
                case ProductType.SafetyTimeprovider: return Resources.ProductType_SafetyTimeprovider;
                default: return Resources.ProductType_Unknown;
            }
        }

        public static string ProductTypeToImageIdentifier(ProductType type)
        {
            switch (type)
            {
                case ProductType.Runtime: return StringConstants.VirtualRuntimeImageIdentifier;
                case ProductType.Gateway: return StringConstants.VirtualEdgeImageIdentifier;
                case ProductType.SafetyRuntime: return StringConstants.VirtualSafetyImageIdentifier;
                case ProductType.SafetyTimeprovider: return StringConstants.VirtualTimeproviderImageIdentifier;
                // Unmapped types give the literal "invalid" rather than null.
                default: return "invalid";
            }
        }

        /// <summary>
        /// Validates the Nic property against the NicRegex and against identity with the device.
        /// </summary>
        /// <param name="nicString">The contents of the nic property as string</param>
        /// <param name="adaptersOnDevice">List of adapters on the device</param>
        /// <param name="errorString">If successful, contains a detail message, otherwise the error message</param>
        public static bool ValidateNic(string nicString, List<NetworkAdapter> adaptersOnDevice, out string errorString)
        {
            if (string.IsNullOrEmpty(nicString))
            {
                errorString = "";
                return true; // no nics are also valid
            }

            // Every entry is checked against the pattern before any host lookup, so a format error
            // is reported first and causes no DNS traffic.
            string[] nicParts = nicString.Split(',');
            foreach (var nic in nicParts)
            {
                if (!Regex.IsMatch(nic, NicRegex))
                {
                    errorString = string.Format(Resources.Error_InvalidNicFormat, nic);
                    return false;
                }
            }

            // lookup the host ip in case we need it
            foreach (var nic in nicParts)
            {
                var hostIP = VPLCPool.Host;
                var parts = nic.Split('/');

                IPAddress tmp;
                // A host that is not an IP literal is resolved by DNS and its first IPv4 address
                // used; First throws if the name has no IPv4 address, and the lookup repeats for
                // each entry.
                if (!IPAddress.TryParse(VPLCPool.Host, out tmp))
                {
                    // Take the first IPv4 address for the check
                    hostIP = Dns.GetHostEntry(VPLCPool.Host).AddressList.First(addr => addr.AddressFamily == AddressFamily.InterNetwork).ToString();
                }

                var relevant = adaptersOnDevice.Where(adapter => adapter.Ifname == parts[0]).ToList();
                // Rejects only when exactly one device adapter has the entry's adapter name and
                // its IP equals the host IP; for example, entry eth0 is refused if the device's
                // eth0 carries the host address, while an unknown adapter name passes.
                if (relevant.Count == 1 && relevant.First().Ip == hostIP)
                {
                    errorString = string.Format(Resources.Error_NicIsHostDetail, nic);
                    return false;
                }
            }

            errorString = "";
            return true;
        }
    }
}
