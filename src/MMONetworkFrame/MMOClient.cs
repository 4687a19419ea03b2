using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LitJson;

namespace MMONetworkFrame
{
    /// <summary>
    /// Handler of one received packet, called on the main thread.
    /// </summary>
    public delegate void ProtocolHandler(JsonData json);

    /// <summary>
    /// The game's TCP client to a channel service. Packets arrive on socket threads and are queued;
    /// ProcessReceivedPackets hands them out on the main thread, first to the handler registered for
    /// the packet's "proto" and then to the handler given. A lost connection is queued as a packet
    /// with proto "Disconnect", so the game sees it in order with the others.
    /// </summary>
    public class MMOClient
    {
        private string serverHost;
        private int serverPort;

        private Connection conn;

        private Dictionary<string, ProtocolHandler> protocols = new Dictionary<string, ProtocolHandler>();

        private Queue<JsonData> recvQueue = new Queue<JsonData>();

        public MMOClient()
        {
        }

        /// <summary>
        /// The service string is "host:port", e.g. "127.0.0.1:7701".
        /// </summary>
        public void SetServerConnectString(string service)
        {
            int idx = service.LastIndexOf(':');
            serverHost = service.Substring(0, idx);
            serverPort = Convert.ToInt32(service.Substring(idx + 1));
        }

        /// <summary>
        /// Connects to the service set by SetServerConnectString. A connection still open is closed
        /// first without reporting a Disconnect. Returns false when the connection fails.
        /// </summary>
        public bool Connect()
        {
            if (conn != null)
            {
                Connection old = conn;
                conn = null;
                old.OnDisconnect = null;
                old.OnJsonIn = null;
                old.Shutdown();
            }

            Socket sock = null;
            try
            {
                IPAddress[] addrs = Dns.GetHostAddresses(serverHost);
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                sock.NoDelay = true;
                IPAddress addr = addrs[0];
                foreach (IPAddress a in addrs)
                {
                    if (a.AddressFamily == AddressFamily.InterNetwork)
                    {
                        addr = a;
                        break;
                    }
                }
                sock.Connect(new IPEndPoint(addr, serverPort));
            }
            catch (Exception e)
            {
                if (Connection.logError != null)
                {
                    Connection.logError("Connect " + serverHost + ":" + serverPort + " fail. " + e.Message);
                }
                if (sock != null)
                {
                    sock.Close();
                }
                return false;
            }

            Connection c = new Connection();
            c.OnJsonIn = OnJsonIn;
            c.OnDisconnect = OnConnectionLost;
            conn = c;
            c.AttachSocket(sock);
            return true;
        }

        public bool Alive()
        {
            return conn != null && conn.socket != null && conn.socket.Connected;
        }

        /// <summary>
        /// Closes the connection; the game then receives a "Disconnect" packet.
        /// </summary>
        public void Shutdown()
        {
            if (conn != null)
            {
                conn.Shutdown();
            }
        }

        /// <summary>
        /// A null handler registers the name without any work for it.
        /// </summary>
        public void RegisterProtocol(string protoName, ProtocolHandler handler)
        {
            protocols[protoName] = handler;
        }

        public void SendJson(JsonData json)
        {
            if (conn != null)
            {
                conn.SendJson(json);
            }
        }

        /// <summary>
        /// Hands every queued packet to its registered handler and then to packetHandler.
        /// </summary>
        public void ProcessReceivedPackets(ProtocolHandler packetHandler)
        {
            while (true)
            {
                JsonData json = null;
                lock (recvQueue)
                {
                    if (recvQueue.Count == 0)
                    {
                        break;
                    }
                    json = recvQueue.Dequeue();
                }

                ProtocolHandler handler = null;
                if (json.IsObject && json.Keys.Contains("proto") && json["proto"] != null && json["proto"].IsString)
                {
                    protocols.TryGetValue((string)json["proto"], out handler);
                }
                if (handler != null)
                {
                    handler(json);
                }
                if (packetHandler != null)
                {
                    packetHandler(json);
                }
            }
        }

        void OnJsonIn(Connection c, JsonData json)
        {
            lock (recvQueue)
            {
                recvQueue.Enqueue(json);
            }
        }

        /// <summary>
        /// The receive thread and a Shutdown can both report the same loss; the game hears it once.
        /// </summary>
        void OnConnectionLost(Connection c)
        {
            JsonData json = new JsonData();
            json["proto"] = "Disconnect";
            lock (recvQueue)
            {
                if (c != conn)
                {
                    return;
                }
                conn = null;
                recvQueue.Enqueue(json);
            }
        }
    }
}
