using BPTestServer.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace BPTestServer {
    /// <summary>
    /// Sends the replayed unit records and triggered events to every connected TCP client.
    /// </summary>
    public class Server {
        private readonly List<Unit> units;
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly object sendLock = new object();
        public Server(List<Unit> units, int port) {
            this.units = units;
            this.listener = new TcpListener(IPAddress.Any, port);
            this.listener.Start();
        }

        public void Tick(double time) {
            lock (sendLock) {
                while (listener.Pending()) {
                    clients.Add(listener.AcceptTcpClient());
                }
            }
            foreach (Unit unit in units) {
                unit.Update(time);
                if (unit.Valid) {
                    Send(0, unit.GetByteRep());
                }
            }
        }

        public void Trigger(EventType type) {
            Send(1, BitConverter.GetBytes((int)type));
        }

        // Each message is its tag byte followed by its bytes; the lock keeps messages whole.
        private void Send(byte tag, byte[] bytes) {
            byte[] message = new byte[bytes.Length + 1];
            message[0] = tag;
            bytes.CopyTo(message, 1);
            lock (sendLock) {
                foreach (TcpClient client in clients.ToArray()) {
                    try {
                        client.GetStream().Write(message);
                    }
                    catch (IOException) {
                        client.Close();
                        clients.Remove(client);
                    }
                }
            }
        }
    }
}
