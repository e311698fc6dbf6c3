// Stand-in for the Plugin.Connectivity package (not served here): the phone is online unless the
// stand-in screen says `offline`; IsReachable really tries a TCP connection to the host.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsReachable(string host, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current => Phone;
        public static PhoneConnectivity Phone { get; } = new PhoneConnectivity();
    }

    public class PhoneConnectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;

        public async Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;
            var uri = Uri.TryCreate(host, UriKind.Absolute, out var u) ? u : new Uri("http://" + host);
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(uri.Host, uri.Port);
                try { return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected; }
                catch (SocketException) { return false; }
            }
        }
    }
}
