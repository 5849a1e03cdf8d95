// Stand-in for Xam.Plugin.Connectivity, which NuGet does not serve here: raises ConnectivityChanged
// when this machine's network availability changes.
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    /// <summary>
    /// Unlike the plugin, this class has no IsConnected property, so the state reaches callers only
    /// through ConnectivityChanged.
    /// </summary>
    public class ConnectivityImplementation
    {
        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public ConnectivityImplementation()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
        }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }
}
