// Stand-in for the game's servers: the account web service (the .php pages GameStart and DlgChannel post to), accounts kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    public class Account
    {
        public string acc;
        public string pwd;
        public int serial;
        public string token;      // issued by login.php, checked by check_login.php / enter_game.php
        public string game_key;   // issued by enter_game.php, sent back in EnterGame
        public int server = 1;    // last server entered
        public string trade;      // trade code, null until set
        public string pn;         // phone number given at registration
        public string ac;         // activation code given at registration
    }

    public class AccountFile
    {
        public int nextSerial = 10001;
        public List<Account> accounts = new List<Account>();
    }

    class Accounts
    {
        // Texts shown to the player as they are (DlgMsg.Show(res)).
        public const string ErrAccountExists = "账号已存在！";
        public const string ErrNoAccount = "账号不存在！";
        public const string ErrWrongPassword = "密码错误！";
        public const string ErrLoginExpired = "登录已失效，请重新登录！";
        public const string ErrNoServer = "服务器不存在！";

        readonly Server server;
        readonly string file;
        AccountFile data;

        public Accounts(Server server, string dataDir)
        {
            this.server = server;
            Directory.CreateDirectory(dataDir);
            file = Path.Combine(dataDir, "accounts.json");
            data = File.Exists(file) ? JsonMapper.ToObject<AccountFile>(File.ReadAllText(file)) : new AccountFile();
        }

        void Save()
        {
            JsonWriter w = new JsonWriter();
            w.PrettyPrint = true;
            JsonMapper.ToJson(data, w);
            File.WriteAllText(file, w.ToString());
        }

        /// <summary>
        /// Changes the password ("ModifyPassword") or trade code ("ModifyTradeCode") of the role's
        /// account; the old value must match (an unset trade code takes any old value).
        /// </summary>
        public bool ChangeSecret(int serial, bool trade, string oldVal, string newVal)
        {
            lock (this)
            {
                Account a = data.accounts.Find(x => x.serial == serial);
                if (a == null)
                {
                    return false;
                }
                string cur = trade ? a.trade : a.pwd;
                if (cur != null && cur != oldVal)
                {
                    return false;
                }
                if (trade)
                {
                    a.trade = newVal;
                }
                else
                {
                    a.pwd = newVal;
                }
                Save();
                return true;
            }
        }

        /// <summary>The answer to one .php page, or null for a page the game does not call.</summary>
        public string Page(string page, Dictionary<string, string> form)
        {
            lock (this)
            {
                switch (page)
                {
                    case "login.php": return Login(form);
                    case "check_login.php": return CheckLogin(form);
                    case "server_list.php": return ServerList(form);
                    case "enter_game.php": return EnterGame(form);
                    case "list_channel.php": return ListChannel(form);
                }
                return null;
            }
        }

        static string Get(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : string.Empty;
        }

        static int GetInt(Dictionary<string, string> form, string key)
        {
            int v;
            return int.TryParse(Get(form, key), out v) ? v : 0;
        }

        static string Res(string res)
        {
            JsonData jd = new JsonData();
            jd["res"] = res;
            return jd.ToJson();
        }

        // GameStart.DoLogin: acc, pwd, reg (1 = register), ac, pn, ver, dev, pt -> LoginReturnData {res, data, uid}
        string Login(Dictionary<string, string> form)
        {
            string acc = Get(form, "acc");
            string pwd = Get(form, "pwd");
            Account a = data.accounts.Find(x => x.acc == acc);
            if (Get(form, "reg") == "1")
            {
                if (a != null)
                {
                    return Res(ErrAccountExists);
                }
                a = new Account();
                a.acc = acc;
                a.pwd = pwd;
                a.serial = data.nextSerial++;
                a.pn = Get(form, "pn");
                a.ac = Get(form, "ac");
                data.accounts.Add(a);
            }
            else if (a == null)
            {
                return Res(ErrNoAccount);
            }
            else if (a.pwd != pwd)
            {
                return Res(ErrWrongPassword);
            }
            a.token = Guid.NewGuid().ToString("N");
            Save();
            JsonData jd = new JsonData();
            jd["res"] = "OK";
            jd["data"] = a.token;
            jd["uid"] = a.serial.ToString();
            return jd.ToJson();
        }

        Account ByToken(string serial, string token)
        {
            return data.accounts.Find(x => x.serial.ToString() == serial && x.token == token && !string.IsNullOrEmpty(token));
        }

        // GameStart.DoCheckLogin: token, uid, param1, param2, os, pt -> UserBaseInfo
        string CheckLogin(Dictionary<string, string> form)
        {
            Account a = ByToken(Get(form, "uid"), Get(form, "token"));
            if (a == null)
            {
                return Res(ErrLoginExpired);
            }
            JsonData jd = new JsonData();
            jd["res"] = "OK";
            jd["user_serial"] = a.serial.ToString();
            jd["user_token"] = a.token;
            jd["sel_server"] = a.server;
            jd["last_server"] = a.server.ToString();
            jd["account"] = a.acc;
            jd["pt"] = Get(form, "pt");
            jd["ptData"] = string.Empty;
            return jd.ToJson();
        }

        /// <summary>Servers 1..ServerCount in the list; each is served by this program's one game channel.</summary>
        public const int ServerCount = 2;

        // GameStart.DoGetServerList: user_serial, pt, os -> ServerListMgr
        string ServerList(Dictionary<string, string> form)
        {
            JsonData jd = new JsonData();
            jd["res"] = "OK";
            jd["game_ver"] = server.GameVer;
            jd["res_ver"] = server.ResVer;
            jd["data_ver"] = server.DataVer;
            jd["news"] = string.Empty;
            jd["update_url"] = server.UpdateUrl;
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            for (int id = ServerCount; id >= 1; id--)    // newest first
            {
                JsonData one = new JsonData();
                one["name"] = id + "服";
                one["id"] = id.ToString();
                one["state"] = "正常";
                list.Add(one);
            }
            jd["server_list"] = list;
            return jd.ToJson();
        }

        /// <summary>
        /// Channel service string "host:port" (MMOClient.SetServerConnectString); the game reads the
        /// channel number from its last two digits, so channel n listens on TcpPort+n-1.
        /// </summary>
        string Service(int channelNo)
        {
            return "127.0.0.1:" + (server.TcpPort + channelNo - 1);
        }

        // GameStart.DoConnectGameServer: user_serial, user_token, user_server -> {res, game_key, service}
        string EnterGame(Dictionary<string, string> form)
        {
            Account a = ByToken(Get(form, "user_serial"), Get(form, "user_token"));
            if (a == null)
            {
                return Res(ErrLoginExpired);
            }
            int serverId = GetInt(form, "user_server");
            if (serverId < 1 || serverId > ServerCount)
            {
                return Res(ErrNoServer);
            }
            a.server = serverId;
            a.game_key = Guid.NewGuid().ToString("N");
            Save();
            JsonData jd = new JsonData();
            jd["res"] = "OK";
            jd["game_key"] = a.game_key;
            jd["service"] = Service(1);
            return jd.ToJson();
        }

        // DlgChannel.LoadChannelList: sid -> [{channel, service}]
        string ListChannel(Dictionary<string, string> form)
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            for (int ch = 1; ch <= Channel.ChannelCount; ch++)
            {
                JsonData one = new JsonData();
                one["channel"] = (server.TcpPort + ch - 1) % 100;
                one["service"] = Service(ch);
                list.Add(one);
            }
            return list.ToJson();
        }
    }
}
