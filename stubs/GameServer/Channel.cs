// Stand-in for the game's servers: the game channel (TCP; each packet a 4-byte little-endian length, then that many bytes of gzip'd UTF-8 JSON, as MMONetworkFrame.Connection reads and writes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using LitJson;

namespace GameServer
{
    class Channel
    {
        class Client
        {
            public TcpClient tcp;
            public NetworkStream stream;
            public int serial;
            public List<string> enterMap = new List<string>();   // the role's EnterMap, sent once the map is loaded
        }

        class Role
        {
            public string name;
            public int sex;
        }

        readonly Server server;
        readonly List<Client> clients = new List<Client>();
        readonly List<TcpListener> listeners = new List<TcpListener>();
        public const int ChannelCount = 2;

        readonly Dictionary<int, Role> roles;

        public Channel(Server server)
        {
            this.server = server;
            roles = LoadRoles();
        }

        string RolesFile
        {
            get { return Path.Combine(server.DataDir, "roles.json"); }
        }

        /// <summary>The roles made so far (InitRole), by account serial, kept in DataDir/roles.json.</summary>
        Dictionary<int, Role> LoadRoles()
        {
            Dictionary<int, Role> all = new Dictionary<int, Role>();
            if (File.Exists(RolesFile))
            {
                JsonData jd = JsonMapper.ToObject(File.ReadAllText(RolesFile));
                foreach (string key in jd.Keys)
                {
                    Role r = new Role();
                    r.name = (string)jd[key]["name"];
                    r.sex = (int)jd[key]["sex"];
                    all[int.Parse(key)] = r;
                }
            }
            return all;
        }

        void SaveRoles()
        {
            JsonData jd = new JsonData();
            jd.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<int, Role> kv in roles)
            {
                JsonData one = new JsonData();
                one["name"] = kv.Value.name;
                one["sex"] = kv.Value.sex;
                jd[kv.Key.ToString()] = one;
            }
            Directory.CreateDirectory(server.DataDir);
            File.WriteAllText(RolesFile, jd.ToJson());
        }

        /// <summary>
        /// Channel 1 listens on port, channel 2 on port+1. The game takes the channel number from the
        /// last two digits of the service "host:port", so the ports chosen for port 0 end in 01 and 02.
        /// </summary>
        public int Start(int port)
        {
            if (port == 0)
            {
                port = FreePortPair();
            }
            for (int ch = 0; ch < ChannelCount; ch++)
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, port + ch);
                l.Start();
                listeners.Add(l);
                Thread t = new Thread(() => AcceptLoop(l));
                t.IsBackground = true;
                t.Start();
            }
            return port;
        }

        static int FreePortPair()
        {
            Random rnd = new Random();
            while (true)
            {
                int port = rnd.Next(200, 600) * 100 + 1;
                TcpListener a = new TcpListener(IPAddress.Loopback, port);
                TcpListener b = new TcpListener(IPAddress.Loopback, port + 1);
                try
                {
                    a.Start();
                    b.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    a.Stop();
                    b.Stop();
                }
            }
        }

        public void Stop()
        {
            foreach (TcpListener l in listeners)
            {
                try { l.Stop(); } catch (Exception) { }
            }
            lock (clients)
            {
                foreach (Client c in clients)
                {
                    c.tcp.Close();
                }
                clients.Clear();
            }
        }

        /// <summary>Closes every game client's connection; the channels keep listening.</summary>
        public void CloseClients()
        {
            lock (clients)
            {
                foreach (Client c in clients)
                {
                    c.tcp.Close();
                }
            }
        }

        void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Client c = new Client();
                c.tcp = tcp;
                c.stream = tcp.GetStream();
                lock (clients)
                {
                    clients.Add(c);
                }
                server.Log("channel connect " + tcp.Client.RemoteEndPoint + " on port " + ((IPEndPoint)listener.LocalEndpoint).Port);
                Thread t = new Thread(() => ReadLoop(c));
                t.IsBackground = true;
                t.Start();
            }
        }

        static bool ReadFull(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = s.Read(buf, got, buf.Length - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        void ReadLoop(Client c)
        {
            try
            {
                byte[] lenBytes = new byte[4];
                while (ReadFull(c.stream, lenBytes))
                {
                    byte[] data = new byte[BitConverter.ToInt32(lenBytes, 0)];
                    if (!ReadFull(c.stream, data))
                    {
                        break;
                    }
                    MemoryStream outBuf = new MemoryStream();
                    using (GZipInputStream gz = new GZipInputStream(new MemoryStream(data)))
                    {
                        gz.CopyTo(outBuf);
                    }
                    OnPacket(c, Encoding.UTF8.GetString(outBuf.ToArray()));
                }
            }
            catch (Exception e)
            {
                server.Log("channel read error " + e.Message);
            }
            lock (clients)
            {
                clients.Remove(c);
            }
            c.tcp.Close();
            server.Log("channel disconnect");
        }

        public static byte[] Pack(string json)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipOutputStream gz = new GZipOutputStream(ms))
            {
                gz.IsStreamOwner = false;
                byte[] raw = Encoding.UTF8.GetBytes(json);
                gz.Write(raw, 0, raw.Length);
            }
            byte[] zipped = ms.ToArray();
            byte[] buf = new byte[4 + zipped.Length];
            BitConverter.GetBytes(zipped.Length).CopyTo(buf, 0);
            zipped.CopyTo(buf, 4);
            return buf;
        }

        void Send(Client c, string json)
        {
            byte[] buf = Pack(json);
            lock (c)
            {
                try
                {
                    c.stream.Write(buf, 0, buf.Length);
                }
                catch (Exception e)
                {
                    server.Log("channel send error " + e.Message);
                }
            }
        }

        public void SendToAll(string json)
        {
            JsonMapper.ToObject(json);  // only valid JSON goes out
            List<Client> all;
            lock (clients)
            {
                all = new List<Client>(clients);
            }
            foreach (Client c in all)
            {
                Send(c, json);
            }
            server.Log("sent to " + all.Count + " client(s)");
        }

        void Answer(Client c, JsonData jd)
        {
            Send(c, jd.ToJson());
        }

        static JsonData Tips(string tips)
        {
            JsonData jd = new JsonData();
            jd["proto"] = "ShowTips";
            jd["title"] = string.Empty;
            jd["tips"] = tips;
            return jd;
        }

        void OnPacket(Client c, string json)
        {
            server.OnPacket(json);
            JsonData pkt = JsonMapper.ToObject(json);
            string proto = pkt.Keys.Contains("proto") && pkt["proto"].IsString ? (string)pkt["proto"] : string.Empty;
            switch (proto)
            {
                case "EnterGame":
                    c.serial = (int)pkt["serial"];
                    Role made;
                    lock (roles)
                    {
                        roles.TryGetValue(c.serial, out made);
                    }
                    if (made == null)
                    {
                        JsonData init = new JsonData();
                        init["proto"] = "InitRole";
                        Answer(c, init);
                    }
                    else
                    {
                        SendRole(c, made);
                    }
                    break;
                case "InitRole":
                    Role r = new Role();
                    r.name = (string)pkt["name"];
                    r.sex = (int)pkt["sex"];
                    lock (roles)
                    {
                        roles[c.serial] = r;
                        SaveRoles();
                    }
                    SendRole(c, r);
                    break;
                case "MapLoaded":
                    List<string> enter;
                    lock (c)
                    {
                        enter = new List<string>(c.enterMap);
                        c.enterMap.Clear();
                    }
                    foreach (string e in enter)
                    {
                        Send(c, e);
                    }
                    break;
                case "ModifyPassword":
                case "ModifyTradeCode":
                    bool ok = server.accounts.ChangeSecret(c.serial, proto == "ModifyTradeCode", (string)pkt["old"], (string)pkt["new"]);
                    Answer(c, Tips(ok ? "修改成功！" : (proto == "ModifyTradeCode" ? "原交易码错误！" : "原密码错误！")));
                    break;
                case "OnTapIap":
                    // No payment can be made here: every purchase stays unpaid.
                    Answer(c, Tips("未支付"));
                    break;
            }
        }

        /// <summary>
        /// Sends the role file's packets in order, for the role the account made (InitRole); the
        /// role's EnterMap waits for the game's MapLoaded. In the file, the string values "$serial"
        /// (int), "$sex" (int, the role's), "$ticks" (long, DateTime.Now.Ticks), "$now" (int, local
        /// unix time as PokeMon.Timer counts) and "$day" (int, yyyymmdd) become numbers; inside longer
        /// strings they and "$name" (the role's name) are replaced as text.
        /// </summary>
        void SendRole(Client c, Role role)
        {
            string name = role.name;
            JsonData packets = JsonMapper.ToObject(File.ReadAllText(server.RoleFile));
            DateTime now = DateTime.Now;
            Dictionary<string, JsonData> vals = new Dictionary<string, JsonData>();
            vals["$serial"] = new JsonData(c.serial);
            vals["$sex"] = new JsonData(role.sex);
            vals["$ticks"] = new JsonData(now.Ticks);
            vals["$now"] = new JsonData((int)(now - new DateTime(1970, 1, 1)).TotalSeconds);
            vals["$day"] = new JsonData(now.Year * 10000 + now.Month * 100 + now.Day);
            lock (c)
            {
                c.enterMap.Clear();
            }
            for (int i = 0; i < packets.Count; i++)
            {
                packets[i] = Fill(packets[i], vals, name);
                if ((string)packets[i]["proto"] == "EnterMap")
                {
                    lock (c)
                    {
                        c.enterMap.Add(packets[i].ToJson());
                    }
                }
                else
                {
                    Send(c, packets[i].ToJson());
                }
            }
            server.Log("role " + c.serial + " (" + name + "): sent " + packets.Count + " packets");
        }

        static JsonData Fill(JsonData jd, Dictionary<string, JsonData> vals, string name)
        {
            if (jd == null)
            {
                return null;
            }
            if (jd.IsString)
            {
                string s = (string)jd;
                JsonData v;
                if (vals.TryGetValue(s, out v))
                {
                    return v;
                }
                if (s.Contains("$"))
                {
                    s = s.Replace("$name", name);
                    foreach (KeyValuePair<string, JsonData> kv in vals)
                    {
                        s = s.Replace(kv.Key, kv.Value.ToJson());
                    }
                    return new JsonData(s);
                }
                return jd;
            }
            if (jd.IsArray)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    jd[i] = Fill(jd[i], vals, name);
                }
            }
            else if (jd.IsObject)
            {
                foreach (string key in new List<string>(jd.Keys))
                {
                    jd[key] = Fill(jd[key], vals, name);
                }
            }
            return jd;
        }
    }
}
