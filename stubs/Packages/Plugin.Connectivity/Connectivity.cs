// Stand-in for the Plugin.Connectivity package (not served by NuGet here): reads this machine's network interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }

    public delegate void ConnectivityTypeChangedEventHandler(object sender, ConnectivityTypeChangedEventArgs e);

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }

        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }

        IEnumerable<ConnectionType> ConnectionTypes { get; }

        event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly StandInConnectivity current = new StandInConnectivity();

        public static IConnectivity Current => current;

        // Stand-in only: from now on report these connection types (none: not connected).
        public static void ChangeConnectionTypes(params ConnectionType[] types)
        {
            current.Change(types);
        }
    }

    class StandInConnectivity : IConnectivity
    {
        ConnectionType[] told;

        public bool IsConnected => ConnectionTypes.Any();

        public IEnumerable<ConnectionType> ConnectionTypes => told ?? NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionType.WiFi
                : n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? ConnectionType.Desktop : ConnectionType.Other)
            .Distinct().ToArray();

        public event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;

        public void Change(ConnectionType[] types)
        {
            told = types;
            ConnectivityTypeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs { IsConnected = IsConnected, ConnectionTypes = types });
        }
    }
}
