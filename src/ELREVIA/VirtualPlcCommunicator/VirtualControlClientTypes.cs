using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ELREVIA.VirtualPlcCommunicator.JsonSerializerHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Renci.SshNet;

namespace ELREVIA.VirtualPlcCommunicator
{
    /// <summary>
    ///     An instance returned from the VirtualControlclient.
    /// </summary>
    public sealed class Instance : System.IEquatable<Instance>
    {
        /// <summary>
        ///     The status of an instance.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        ///     The image the instance based on.
        /// </summary>
        public string Image { get; set; } = "";

        /// <summary>
        /// The product type
        /// </summary>
        public ProductType ProductType { get; set; }
        /// <summary>
        /// Compares all three fields, so two instances with the same status, image and product type
        /// are equal whatever their names. Throws NullReferenceException when other is null.
        /// </summary>
        public bool Equals(Instance other)
        {
            return Status == other.Status && Image == other.Image && ProductType == other.ProductType;
        }

        public override bool Equals(object obj)
        {
            return obj is Instance other && Equals(other);
        }

        /// <summary>
        /// Combines the same fields Equals compares, so equal instances always hash alike. Image
        /// must not be null, since Image.GetHashCode() is called on it.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying by 397 may overflow int. Unchecked lets it wrap instead of throwing when
            // the project is built with overflow checking.
            unchecked
            {
                var hashCode = (int) Status;
                hashCode = hashCode * 397 ^ Image.GetHashCode();
                hashCode = hashCode * 397 ^ (int) ProductType;
                return hashCode;
            }
        }
    }

    /// <summary>
    ///     An instance config from a VirtualControlClient instance
    /// </summary>
    public class InstanceConfig
    {
        /// <summary>
        ///     -f TECHNOLOGY, --technology TECHNOLOGY
        ///     Technology like SL08, NAND_P or NAND (default: SL08).
        /// </summary>
        public string Technology { get; set; }

        /// <summary>
        ///     -H HOSTNAME, --hostname HOSTNAME
        ///     Instance hostname
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        ///     --cap CAPS
        ///     Add the Linux capabilities that are passed as space separated list.
        /// </summary>
        public List<string> Capabilities { get; set; }

        /// <summary>
        ///     --port PORTS
        ///     Mapping of ports which are passed as space separated list.
        /// </summary>
        public List<string> Ports { get; set; }

        /// <summary>
        ///     --volume MOUNTS
        ///     Mounts file or directory mapping which are passed as space separated list.
        /// </summary>
        public List<string> Mounts { get; set; }

        /// <summary>
        ///     -i IMAGE, --set-image IMAGE
        ///     Set image
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        ///     -n NIC, --set-nic NIC
        ///     Set NIC by interface name
        /// </summary>
        public string Nic { get; set; }

        /// <summary>
        ///     -ni NICSTATICIP And --set-nicnat NICSTATICIP
        ///     Set Hostname of the nic
        /// </summary>
        public string NicIp { get; set; }

        /// <summary>
        ///     -l LICENSESERVER, --set-licenseserver LICENSESERVER
        ///     location (IP), which will installed as custom license server into license table
        /// </summary>
        public string LicenseServer { get; set; }

        /// <summary>
        ///     --autostart
        ///     Enable autostart
        ///     <remarks>On deserialization, the tool will return bool as string</remarks>
        /// </summary>
        public bool Autostart { get; set; }

        /// <summary>
        /// The Digital Control
        /// </summary>
        public ProductType ProductType { get; set; }

        /// <summary>
        /// set-ipc
        /// </summary>
        public string Ipc { get; set; }

        /// <summary>
        /// dependencies
        /// </summary>
        public List<string> Dependencies { get; set; } = new List<string>();

        /// <summary>
        /// set-network
        /// </summary>
        public string Network { get; set; }

        /// <summary>
        /// command
        /// </summary>
        public string GenericCommands { get; set; }
        
        /// <summary>
        /// set-enabled
        /// Whether to start the service in maintenance mode.
        /// Solely applicable when the instance is set to auto-start.
        /// </summary>
        public bool StartInMaintenanceMode { get; set; } = false;
    }

    /// <summary>
    ///     A container image returned by VirtualControlClient.
    /// </summary>
    public class ContainerImage
    {
        /// <summary>
        ///     Tag of the container image, like "latest" or "v2.0".
        /// </summary>
        public string Tag { get; set; } = "";

        /// <summary>
        ///     Container image identifier without the tag (Repository Identifier).
        /// </summary>
        public string Id { get; set; } = "";

        /// <summary>
        ///     Full URI of the container image, registry is optional.
        /// </summary>
        public string Image { get; set; } = "";
    }

    /// <summary>
    ///     The network adapter
    /// </summary>
    public class NetworkAdapter
    {
        /// <summary>
        ///     Address of the adapter
        /// </summary>
        public string Mac { get; set; } = "";

        /// <summary>
        ///     Ip of the network adapter
        /// </summary>
        public string Ip { get; set; } = "";

        /// <summary>
        ///     State of the network adapter
        /// </summary>
        public string State { get; set; } = "";

        /// <summary>
        ///     Bound instance
        /// </summary>
        public string Bind { get; set; } = "";

        /// <summary>
        ///     Name
        /// </summary>
        public string Ifname { get; set; } = "";
    }
}
