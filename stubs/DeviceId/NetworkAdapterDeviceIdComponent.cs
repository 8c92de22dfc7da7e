// Stand-in for DeviceId's NetworkAdapterDeviceIdComponent, which the served DeviceId package no longer has.
using System.Linq;
using System.Net.NetworkInformation;

namespace DeviceId.Components
{
    /// <summary>
    /// The MAC addresses of this machine's network adapters, leaving out loopback and empty or all-zero addresses.
    /// </summary>
    public class NetworkAdapterDeviceIdComponent
    {
        private static readonly NetworkInterfaceType[] PhysicalTypes =
        {
            NetworkInterfaceType.Ethernet, NetworkInterfaceType.Ethernet3Megabit, NetworkInterfaceType.FastEthernetT,
            NetworkInterfaceType.FastEthernetFx, NetworkInterfaceType.GigabitEthernet, NetworkInterfaceType.Wireless80211
        };

        private readonly bool _excludeWireless;
        private readonly bool _excludeNonPhysical;

        public NetworkAdapterDeviceIdComponent(bool excludeWireless, bool excludeNonPhysical)
        {
            _excludeWireless = excludeWireless;
            _excludeNonPhysical = excludeNonPhysical;
        }

        /// <summary>
        /// The matching adapters' MAC addresses joined by ',', or an empty string when none match.
        /// </summary>
        public string GetValue()
        {
            var macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Where(n => !_excludeWireless || n.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                .Where(n => !_excludeNonPhysical || PhysicalTypes.Contains(n.NetworkInterfaceType))
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0 && mac.Any(c => c != '0'));

            return string.Join(",", macs);
        }
    }
}
