using BPTestServer.Helper;
using BPTestServer.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace BPTestServer {
    /// <summary>
    /// Replays a recording in real time to TCP clients and triggers the events typed on the console.
    /// </summary>
    public static class Program {
        public static int Main(string[] args) {
            if (args.Length == 0) {
                Console.WriteLine("Usage: dotnet run --project src -- <recording.csv> [port]");
                return 1;
            }
            List<Unit> units = PreComLoader.LoadData(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 5000;
            Server server = new Server(units, port);
            string[] events = Enum.GetNames<EventType>();
            Console.WriteLine($"Replaying {units.Count} units on port {port}. Events: {string.Join(", ", events)}");

            new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) {
                    string name = events.FirstOrDefault(x => x.Equals(line.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (name != null) {
                        server.Trigger(Enum.Parse<EventType>(name));
                    }
                    else {
                        Console.WriteLine($"Unknown event: {line}");
                    }
                }
            }) { IsBackground = true }.Start();

            double start = units.Min(x => x.Timestamp);
            Stopwatch clock = Stopwatch.StartNew();
            while (units.OfType<StaticUnit>().Any(x => x.Updates.Count > 0)) {
                server.Tick(start + clock.Elapsed.TotalSeconds);
                Thread.Sleep(100);
            }
            Console.WriteLine("Replay finished.");
            return 0;
        }
    }
}
