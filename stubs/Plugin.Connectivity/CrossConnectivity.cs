// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): IsConnected is true while an
// interface of this machine other than loopback is up.
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        private class ConnectivityImplementation : IConnectivity
        {
            public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
