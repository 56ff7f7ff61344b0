// Stand-in for Plugin.Connectivity (network state): reads the stand-in phone's connection
// (Phone.IsConnected) and raises ConnectivityChanged whenever the phone goes offline or online.
using System;
using Plugin.Connectivity.Abstractions;
using PhoneState;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new PhoneConnectivity();
    }

    internal class PhoneConnectivity : IConnectivity
    {
        public PhoneConnectivity()
        {
            Phone.ConnectivityChanged += (sender, e) => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs());
        }

        public bool IsConnected => Phone.IsConnected;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
