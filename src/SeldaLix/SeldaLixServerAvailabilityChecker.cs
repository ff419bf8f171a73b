using System;
using System.Net.Sockets;

namespace SeldaLix
{
    public static class SeldaLixServerAvailabilityChecker
    {
        /// <summary>
        /// True when the collector's server accepts a connection at its address within a second.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                try
                {
                    var address = new Uri(DemoEventsCollectorClient.CollectorAddress);
                    using (var client = new TcpClient())
                        return client.ConnectAsync(address.Host, address.Port).Wait(TimeSpan.FromSeconds(1));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
