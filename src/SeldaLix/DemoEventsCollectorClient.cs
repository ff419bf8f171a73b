/*
 * Sends demo events to a SOAP collector in the background, building a new client for each event on
 * the thread pool. Any failure, whether reported to the completion callback or thrown while
 * sending, sets DisableAnonymousFeedback; after that, SendEvent returns without sending. syncRoot
 * is locked around the flag's uses here.
 */
using System;
using System.Threading;
using System.Windows;
using System.Net.NetworkInformation;
using System.ServiceModel;
using SeldaLix.DemoEventsCollectorService;

namespace SeldaLix
{
    public static class DemoEventsCollectorClient
    {
        static object syncRoot = new object();

        /// <summary>
        /// Where the events collector's service answers.
        /// </summary>
        public static string CollectorAddress { get; set; } = "http://events.example/Services/DemoEventsCollector.asmx";

        public static bool DisableAnonymousFeedback
        {
            get;
            set;
        }

        public static void SendEvent(string eventType, string eventTypeData)
        {
            // Nothing is queued while the availability checker reports the server as unavailable
            // or while feedback is disabled.
            if (!SeldaLixServerAvailabilityChecker.IsAvailable)
                return;
            lock (syncRoot)
            {
                if (DisableAnonymousFeedback)
                    return;
            }

            // Returns at once; the call and its outcome run on a pool thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    var dClient = new DemoEventsCollectorSoapClient(new BasicHttpBinding(), new EndpointAddress(CollectorAddress));
                    dClient.InsertEventCompleted += (s, e) =>
                    {
                        // A failed call is aborted instead of closed, and sending stays off until
                        // something clears the flag.
                        if (e.Error != null)
                        {
                            dClient.Abort();
                            HandleException(e.Error);
                            lock (syncRoot)
                                DisableAnonymousFeedback = true;
                        }
                        else
                            dClient.CloseAsync();
                    };
                    dClient.InsertEventAsync(new DemoEvent {Id = Guid.NewGuid(), SessionId = SnapshotCollectorClient.sessionId, EventType = eventType, EventData = eventTypeData, DemoType = "FaceDetection", EventTime = DateTime.UtcNow }, null);
                }
                catch(Exception exc)
                {
                    HandleException(exc);
                }
                                     
            }, null);
        }

        /// <summary>
        /// The exception's contents are not used; any failure only turns off further events.
        /// </summary>
        private static void HandleException(Exception exc)
        {
            lock (syncRoot)
                DisableAnonymousFeedback = true;
        }
    }
}
