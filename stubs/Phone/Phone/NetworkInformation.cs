// Stand-in for Microsoft.Phone.Net.NetworkInformation and Silverlight's System.Net.NetworkInformation
// .NetworkInterface: network facts that the host sets (--offline turns the network off), and
// host-name resolution that answers through a callback.
namespace Microsoft.Phone.Net.NetworkInformation
{
    using System.Net;
    using System.Threading;

    public delegate void NameResolutionCallback(NameResolutionResult result);

    public sealed class NetworkInterfaceInfo
    {
    }

    public sealed class NameResolutionResult
    {
        internal NameResolutionResult(NetworkInterfaceInfo networkInterface, object context)
        {
            NetworkInterface = networkInterface;
            AsyncState = context;
        }

        public NetworkInterfaceInfo NetworkInterface { get; private set; }

        public object AsyncState { get; private set; }
    }

    public static class DeviceNetworkInformation
    {
        static DeviceNetworkInformation()
        {
            IsNetworkAvailable = true;
            IsWiFiEnabled = true;
            CellularMobileOperator = string.Empty;
        }

        public static bool IsNetworkAvailable { get; set; }

        public static bool IsWiFiEnabled { get; set; }

        public static string CellularMobileOperator { get; set; }

        public static void ResolveHostNameAsync(DnsEndPoint endPoint, NameResolutionCallback callback, object context)
        {
            ThreadPool.QueueUserWorkItem(_ => callback(new NameResolutionResult(IsNetworkAvailable ? new NetworkInterfaceInfo() : null, context)));
        }
    }
}

namespace System.Net.NetworkInformation
{
    using Microsoft.Phone.Net.NetworkInformation;

    /// <summary>
    /// Stand-in for Silverlight's System.Net.NetworkInformation.NetworkInterface (the phone's System.Net):
    /// whether any network is available, as the host sets it. Phone.targets makes the app compile
    /// against this one rather than .NET's type of the same name.
    /// </summary>
    public class NetworkInterface
    {
        public static bool GetIsNetworkAvailable()
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
