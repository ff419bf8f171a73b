/*
 * Checks the anonymous event client against a local EventsCollectorServer on a free loopback port.
 * Each event the server receives is queued in a BlockingCollection, so the test thread can wait
 * for it with a timeout. The client's address and its DisableAnonymousFeedback flag are static.
 * The constructor and Dispose reset them, so one test's error answer does not stop another test
 * from sending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EventsCollector;
using Xunit;

namespace SeldaLix.Tests
{
    public class EventsTests : IDisposable
    {
        readonly string serverAddress = "http://127.0.0.1:" + FreePort() + "/";
        /// <summary>
        /// Captured before any test changes it, so Dispose can restore it.
        /// </summary>
        readonly string defaultAddress = DemoEventsCollectorClient.CollectorAddress;
        readonly BlockingCollection<Dictionary<string, string>> received = new BlockingCollection<Dictionary<string, string>>();

        public EventsTests()
        {
            DemoEventsCollectorClient.DisableAnonymousFeedback = false;
        }

        public void Dispose()
        {
            DemoEventsCollectorClient.CollectorAddress = defaultAddress;
            DemoEventsCollectorClient.DisableAnonymousFeedback = false;
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose an unused port, which is read back
        /// and released.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        EventsCollectorServer StartServer()
        {
            var server = new EventsCollectorServer(serverAddress);
            // Each received event's fields go onto the queue that the tests take from.
            server.EventReceived += received.Add;
            return server;
        }

        [Fact]
        public void EventReachesTheCollector()
        {
            using var server = StartServer();
            DemoEventsCollectorClient.CollectorAddress = serverAddress + "Services/DemoEventsCollector.asmx";

            DemoEventsCollectorClient.SendEvent("Startup", "1.0");

            // Sending runs asynchronously, so the test waits up to 20 seconds for the event to
            // arrive.
            Assert.True(received.TryTake(out var fields, TimeSpan.FromSeconds(20)));
            Assert.Equal(("Startup", "1.0", "FaceDetection"), (fields["EventType"], fields["EventData"], fields["DemoType"]));
            // The event carries the session id that SnapshotCollectorClient holds.
            Assert.Equal(SnapshotCollectorClient.sessionId, Guid.Parse(fields["SessionId"]));
        }

        [Fact]
        public void ErrorAnswerTurnsLaterSendingOff()
        {
            using var server = StartServer();
            // The server answers this unknown path with an error.
            DemoEventsCollectorClient.CollectorAddress = serverAddress + "Services/Missing.asmx";

            DemoEventsCollectorClient.SendEvent("Startup", "1.0");
            // The flag is set asynchronously; polling 200 times at 100 ms allows up to 20 seconds.
            for (int i = 0; i < 200 && !DemoEventsCollectorClient.DisableAnonymousFeedback; i++)
                Thread.Sleep(100);

            Assert.True(DemoEventsCollectorClient.DisableAnonymousFeedback);
            DemoEventsCollectorClient.CollectorAddress = serverAddress + "Services/DemoEventsCollector.asmx";
            DemoEventsCollectorClient.SendEvent("Startup", "1.0");
            // With feedback disabled, even a valid address yields nothing within 2 seconds.
            Assert.False(received.TryTake(out _, TimeSpan.FromSeconds(2)));
        }

        [Fact]
        public void NothingIsSentWhileTheCollectorIsAway()
        {
            // No server is started here, so the connection fails instead of receiving an error
            // answer.
            DemoEventsCollectorClient.CollectorAddress = serverAddress + "Services/DemoEventsCollector.asmx";

            DemoEventsCollectorClient.SendEvent("Startup", "1.0");
            Thread.Sleep(1000);

            // A failed connection leaves sending on, unlike the error answer in the previous test.
            Assert.False(DemoEventsCollectorClient.DisableAnonymousFeedback);
        }
    }
}
