using System;
using System.Net.NetworkInformation;

namespace UltData.Helper
{
    /// <summary>
    /// Whether any network connection is up, and a change event.
    /// </summary>
    public static class NetworkStatus
    {
        private static EventHandler<NetworkStatusChangedArgs> _availabilityChanged;

        public static bool IsAvailable => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Raised on a system thread when the network comes up or goes down.
        /// </summary>
        public static event EventHandler<NetworkStatusChangedArgs> AvailabilityChanged
        {
            add
            {
                if (_availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                }
                _availabilityChanged += value;
            }
            remove
            {
                _availabilityChanged -= value;
                if (_availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                }
            }
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            _availabilityChanged?.Invoke(null, new NetworkStatusChangedArgs(e.IsAvailable));
        }
    }
}
