/*
 * Decides whether the machine has internet access from local interface data only. The network must
 * be available, and some interface that is up and is neither loopback nor tunnel must have both
 * sent and received IPv4 bytes.
 */
using System.Net.NetworkInformation;

namespace GenericMessagingPlugin.Services.Network
{
    public static class NetworkAgent
    {
        public static bool connection;

        public static bool CheckInternetConnectivity()
        {
            connection = false;
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface n in networkInterfaces)
                {
                    if ((n.OperationalStatus == OperationalStatus.Up) && ((n.NetworkInterfaceType != NetworkInterfaceType.Tunnel) && (n.NetworkInterfaceType != NetworkInterfaceType.Loopback)))
                    {
                        IPv4InterfaceStatistics statistics = n.GetIPv4Statistics();
                        // Both counters must be above zero, so an interface that has only received
                        // data does not count.
                        if ((statistics.BytesReceived > 0) && (statistics.BytesSent > 0))
                        {
                            connection = true;
                        }
                    }
                }
            }
            return connection;
        }
    }
}
