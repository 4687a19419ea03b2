// Stand-in for the game's servers: the one program that holds the account web service, the resource download site and the game channel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 only: HTTP for the .php pages and the resource site (under /res/),
    /// TCP for the game channel. Usable in-process: Start, SendJson, Received/WaitForPacket, Stop.
    /// </summary>
    public class Server
    {
        // What the client carries in ResMgr.ver_game; the server list reports it unless GameVer is set.
        public const string ClientGameVer = "0.1.3";

        // Settings, read at Start. Null means the default.
        public string GameVer;
        public string DataVer;   // default: derived from gamedata/ so a fresh client downloads the data once
        public string ResVer;    // default: derived from gamedata/bundles/ so a fresh client fetches the file list once
        public string DataDir;   // accounts.json lives here; default <temp>/GameServer
        public string RoleFile;  // packets sent on EnterGame; default <root>/stubs/GameServer/role.json
        public TextWriter Output = Console.Out;

        public string RootDir { get; private set; }
        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + HttpPort; } }
        public string UpdateUrl { get { return BaseUrl + "/res/"; } }

        internal Accounts accounts;
        internal ResourceSite resources;
        internal Channel channel;

        HttpListener http;
        Thread httpThread;
        readonly List<string> received = new List<string>();

        public void Start(int httpPort, int tcpPort, string rootDir = null)
        {
            RootDir = Path.GetFullPath(rootDir ?? FindRoot());
            if (DataDir == null)
            {
                DataDir = Path.Combine(Path.GetTempPath(), "GameServer");
            }
            if (RoleFile == null)
            {
                RoleFile = Path.Combine(RootDir, "stubs", "GameServer", "role.json");
                if (!File.Exists(RoleFile))
                {
                    RoleFile = Path.Combine(AppContext.BaseDirectory, "role.json");
                }
            }
            accounts = new Accounts(this, DataDir);
            resources = new ResourceSite(Path.Combine(RootDir, "gamedata"));
            if (GameVer == null)
            {
                GameVer = ClientGameVer;
            }
            if (DataVer == null)
            {
                DataVer = resources.DataVersion();
            }
            if (ResVer == null)
            {
                ResVer = resources.ResVersion();
            }

            channel = new Channel(this);
            TcpPort = channel.Start(tcpPort);

            HttpPort = httpPort != 0 ? httpPort : FreePort();
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            http.Start();
            httpThread = new Thread(HttpLoop);
            httpThread.IsBackground = true;
            httpThread.Start();

            Log("root " + RootDir);
            Log("data " + DataDir + ", role file " + RoleFile);
            Log("http " + BaseUrl + "  tcp 127.0.0.1:" + TcpPort + " (channel " + TcpPort % 100 + ") and :" + (TcpPort + 1) + " (channel " + (TcpPort + 1) % 100 + ")");
            Log("game_ver " + GameVer + ", data_ver " + DataVer + ", res_ver " + ResVer);
        }

        public void Stop()
        {
            if (http != null)
            {
                try { http.Stop(); http.Close(); } catch (Exception) { }
                http = null;
            }
            if (channel != null)
            {
                channel.Stop();
            }
        }

        /// <summary>Sends one JSON text as a packet to every connected game client.</summary>
        public void SendJson(string json)
        {
            channel.SendToAll(json);
        }

        /// <summary>Closes the game clients' channel connections, as a server dropping them does.</summary>
        public void CloseConnections()
        {
            channel.CloseClients();
        }

        /// <summary>Every packet received from game clients so far, as JSON text, oldest first.</summary>
        public List<string> Received
        {
            get { lock (received) { return new List<string>(received); } }
        }

        public void ClearReceived()
        {
            lock (received) { received.Clear(); }
        }

        /// <summary>
        /// The first received packet (since start or ClearReceived) whose "proto" is proto, waiting up
        /// to timeoutMs for it; null if none came.
        /// </summary>
        public string WaitForPacket(string proto, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                foreach (string p in Received)
                {
                    JsonData jd = JsonMapper.ToObject(p);
                    if (jd.Keys.Contains("proto") && jd["proto"].IsString && (string)jd["proto"] == proto)
                    {
                        return p;
                    }
                }
                if (DateTime.Now >= end)
                {
                    return null;
                }
                Thread.Sleep(10);
            }
        }

        internal void OnPacket(string json)
        {
            lock (received) { received.Add(json); }
            lock (this)
            {
                if (Output != null)
                {
                    Output.WriteLine(json);
                    Output.Flush();
                }
            }
        }

        internal void Log(string msg)
        {
            lock (this)
            {
                if (Output != null)
                {
                    Output.WriteLine("# " + msg);
                    Output.Flush();
                }
            }
        }

        /// <summary>The folder holding gamedata/ (else stubs/GameServer/), walking up from the current and the program's folder.</summary>
        public static string FindRoot()
        {
            string[] marks = { "gamedata", Path.Combine("stubs", "GameServer") };
            foreach (string mark in marks)
            {
                foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, mark)))
                        {
                            return d.FullName;
                        }
                    }
                }
            }
            return Directory.GetCurrentDirectory();
        }

        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    HttpListener l = http;
                    if (l == null || !l.IsListening)
                    {
                        return;
                    }
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(ctx); });
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            int status = 200;
            string type = "application/json; charset=utf-8";
            byte[] body = null;
            try
            {
                Dictionary<string, string> form = ReadForm(ctx.Request);
                if (path.EndsWith(".php"))
                {
                    Log("http " + path + " " + FormText(form));
                    string json = accounts.Page(Path.GetFileName(path), form);
                    if (json != null)
                    {
                        body = Encoding.UTF8.GetBytes(json);
                        Log("http answer " + json);
                    }
                }
                else if (path.StartsWith("/res/"))
                {
                    Log("http " + path);
                    body = resources.Get(path.Substring(5), out type);
                }
                if (body == null)
                {
                    status = 404;
                    type = "text/plain";
                    body = Encoding.UTF8.GetBytes("not found: " + path);
                    Log("http 404 " + path);
                }
            }
            catch (Exception e)
            {
                status = 500;
                type = "text/plain";
                body = Encoding.UTF8.GetBytes(e.ToString());
                Log("http 500 " + path + " " + e.Message);
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception)
            {
            }
        }

        static string FormText(Dictionary<string, string> form)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in form)
            {
                sb.Append(sb.Length > 0 ? "&" : "").Append(kv.Key).Append('=').Append(kv.Value);
            }
            return sb.ToString();
        }

        /// <summary>Query string plus a posted form, url-encoded (as WWWForm posts) or multipart.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string k in req.QueryString.AllKeys)
            {
                if (k != null)
                {
                    form[k] = req.QueryString[k];
                }
            }
            if (!req.HasEntityBody)
            {
                return form;
            }
            string body;
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = r.ReadToEnd();
            }
            string ct = req.ContentType ?? string.Empty;
            if (ct.StartsWith("multipart/form-data"))
            {
                string boundary = ct.Substring(ct.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
                foreach (string part in body.Split("--" + boundary))
                {
                    int sep = part.IndexOf("\r\n\r\n");
                    int n = part.IndexOf("name=\"");
                    if (sep < 0 || n < 0 || n > sep)
                    {
                        continue;
                    }
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string val = part.Substring(sep + 4);
                    if (val.EndsWith("\r\n"))
                    {
                        val = val.Substring(0, val.Length - 2);
                    }
                    form[name] = val;
                }
            }
            else
            {
                foreach (string pair in body.Split('&'))
                {
                    if (pair.Length == 0)
                    {
                        continue;
                    }
                    int eq = pair.IndexOf('=');
                    string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    form[k] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return form;
        }
    }
}
