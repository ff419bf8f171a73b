// Stand-in of the SOAP events collector server: prints one line for each event received.
using System;
using System.Linq;
using System.Threading;
using EventsCollector;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: EventsCollector http://127.0.0.1:PORT/");
    return 2;
}
using var server = new EventsCollectorServer(args[0]);
server.EventReceived += fields => Console.WriteLine("event " + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)));
Console.WriteLine("events collector listening at " + args[0]);
Thread.Sleep(Timeout.Infinite);
return 0;
