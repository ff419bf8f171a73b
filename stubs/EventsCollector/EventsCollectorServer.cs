// Stand-in of the SOAP events collector server: takes the InsertEvent call at
// /Services/DemoEventsCollector.asmx on a loopback address and answers as the service does;
// anything else gets an HTTP error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace EventsCollector
{
    public class EventsCollectorServer : IDisposable
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace service = "http://tempuri.org/";

        readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Raised with the fields of each event received, by name.
        /// </summary>
        public event Action<Dictionary<string, string>> EventReceived;

        /// <param name="address">A loopback prefix such as http://127.0.0.1:8731/</param>
        public EventsCollectorServer(string address)
        {
            listener.Prefixes.Add(address);
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            var insertEvent = context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/Services/DemoEventsCollector.asmx"
                ? XDocument.Load(context.Request.InputStream).Root.Element(soap + "Body")?.Element(service + "InsertEvent")
                : null;
            if (insertEvent == null)
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                response.Close();
                return;
            }
            EventReceived?.Invoke(insertEvent.Elements().First().Elements().ToDictionary(e => e.Name.LocalName, e => e.Value));
            byte[] answer = Encoding.UTF8.GetBytes(new XElement(soap + "Envelope", new XElement(soap + "Body", new XElement(service + "InsertEventResponse"))).ToString());
            response.ContentType = "text/xml; charset=utf-8";
            response.Close(answer, false);
        }

        public void Dispose() => listener.Close();
    }
}
