// Stand-in for Xamarin.Essentials.Connectivity: the network access of this machine (an
// interface other than loopback that is up), and an event when it changes.
using System;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static EventHandler<ConnectivityChangedEventArgs> connectivityChanged;
        private static NetworkAccess lastAccess;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                // This stub only ever gives Internet or None: any network interface that is up
                // counts as Internet. Xamarin.Essentials can also report Local,
                // ConstrainedInternet or Unknown.
                return NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (connectivityChanged == null)
                {
                    lastAccess = NetworkAccess;
                    NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
                }
                connectivityChanged += value;
            }
            remove
            {
                connectivityChanged -= value;
                if (connectivityChanged == null)
                {
                    NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
                }
            }
        }

        private static void OnNetworkChanged(object sender, EventArgs e)
        {
            var access = NetworkAccess;
            if (access == lastAccess)
            {
                return;
            }
            lastAccess = access;
            connectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
