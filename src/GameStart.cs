/*
 * Runs the client's login chain and then its entry into a game channel. Login or Register starts
 * DoLogin, whose reply feeds CheckLogin and DoCheckLogin; that chain continues to DoGetServerList
 * and DoCheckVersion, which ends by showing the static-data loader. EnterGame later posts to the
 * server, stores the returned game key and channel service, and opens the TCP channel through
 * ConnectGameChannel and WorldProxy. State is shared through the static singletons
 * UserBaseInfo.instance and ServerListMgr.instance, which are replaced wholesale by deserialized
 * replies, and through the static tcpClient created in Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MMONetworkFrame;
using PokeMon;

/// <summary>
/// Shape of the login reply; on success, data is passed on as the token and uid as the uid for the
/// check step.
/// </summary>
public class LoginReturnData {
	public string res;
	public string data;
	public string uid;
}

/// <summary>
/// LitJson builds a fresh object through the constructor, so sel_server and myChannel keep their
/// default of 1 only when the reply omits them.
/// </summary>
public class UserBaseInfo {
	public string res;
	public string user_serial;
	public string user_token;
	public int sel_server = 1;
	public string last_server;
	public string account;
	public string pt;
	public string ptData;
	public string game_key;

	public int myChannel=1;
	public string channelService=string.Empty;

	/// <summary>
	/// Reassigned in DoCheckLogin, so a reference held from before that point goes stale.
	/// </summary>
	public static UserBaseInfo instance = new UserBaseInfo();

	/// <summary>
	/// Convert.ToInt32 returns 0 for a null serial and throws for text that is not a number.
	/// </summary>
	public static int GetUserSerial() {
		return Convert.ToInt32 (UserBaseInfo.instance.user_serial);
	}
}

public class GameServerInfo {
	public string name;
	public string id;
	public string state;
}

public class ServerListMgr {
	public string res;
	public string game_ver;
	public string res_ver;
	public string data_ver;
	public string news;
	public string update_url;
	public List<GameServerInfo> server_list=new List<GameServerInfo>();

	/// <summary>
	/// Linear scan that parses each id as it goes; the first match wins, null means absent, and a
	/// non-numeric id throws.
	/// </summary>
	public GameServerInfo GetServer(int serverId) {
		foreach(GameServerInfo gsi in server_list) {
			if(Convert.ToInt32(gsi.id) == serverId) {
				return gsi;
			}
		}
		return null;
	}

	public static ServerListMgr instance = new ServerListMgr();
}

public class GameStart : MonoBehaviour {
	public static string baseUrl = "https://acc.example";

	public static GameStart cs;
	/// <summary>
	/// Platform tag sent with each login-chain form and used as a path segment of the login URL;
	/// Awake may overwrite it.
	/// </summary>
	public static string pt = "afk3";
	public UILabel labVer;

	public static MMOClient tcpClient;
	public static bool switchChannel = false;
	public static bool switchAccount = false;

	// Use this for initialization
	void Awake () {
		GameStart.cs = this;
		labVer.text = "Ver " + ResMgr.ver_game;

		// In the editor pt comes from the value DoLogin saved; a missing key yields an empty
		// string, which the next check replaces.
		if(Application.isEditor) {
			Debug.Log("ver = " + ResMgr.ver_game);
			// load previous login info if applicable

			pt = PlayerPrefs.GetString("pt");
		}
		if(string.IsNullOrEmpty (GameStart.pt)) {
			if(Application.isEditor) {
				GameStart.pt = "beta";
			} else {
				GameStart.pt = "afk3";
			}
		}
	}

	void Start() {
		DlgLogin.Show();
		// The client is created once here and handed to WorldProxy before its protocols are
		// registered.
		tcpClient = new MMOClient();
		WorldProxy.instance.tcpConn = tcpClient;
		WorldProxy.instance.RegisterProtocols();
	}

	void OnApplicationPause(bool bPause) {
		Debug.Log("ApplicationPause " + bPause);
		// Pausing drops the socket; nothing in the resume branch reopens it.
		if(bPause) {
			if(tcpClient.Alive()) {
				tcpClient.Shutdown();
			}
		} else {
			// on app resume
		}
	}

	void OnDestroy() {
		if(tcpClient.Alive()) {
			Debug.Log("TcpClientShutdown");
			tcpClient.Shutdown();
		}
	}

	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			DlgConfirm.Show(StrInfo.GetFormatVal("确定要退出吗？"), OnConfirmQuit, null);
		}
	}

	void OnConfirmQuit(object param, int resp) {
		if(resp == (int)EnumConfirmResponse.Yes) {
			Debug.Log("Application.Quit");
			Application.Quit();
		}
	}

	public void Login(string acc, string pwd) {
		StartCoroutine(DoLogin(acc, pwd, false));
	}

	public void Register(string acc, string pwd, string activeCode, string phoneNumber) {
		StartCoroutine(DoLogin(acc, pwd, true, activeCode, phoneNumber));
	}

	public void EnterGame() {
		StartCoroutine(DoConnectGameServer(UserBaseInfo.instance.sel_server));
	}

	/// <summary>
	/// The extra yields let the busy dialog draw before the request goes out.
	/// </summary>
	IEnumerator DoConnectGameServer(int selServerId) {
		yield return null;
		DlgBusy.Show();
		yield return null;
		yield return null;
		WWWForm f = new WWWForm();
		f.AddField("user_serial", UserBaseInfo.instance.user_serial);
		f.AddField("user_token", UserBaseInfo.instance.user_token);
		f.AddField("user_server", selServerId);
		
		WWW w = new WWW(baseUrl+"/enter_game.php", f);
		yield return w;
		// A transport error is only logged; the user sees no message, just the busy dialog
		// closing.
		if(!string.IsNullOrEmpty(w.error)) {
			Debug.LogError(w.error);
		} else {
			if(Application.isEditor) {
				Debug.Log(w.text);
			}
			try {
				JsonData ret = JsonMapper.ToObject(w.text);
				if("OK" == (string)ret["res"]) {
					UserBaseInfo.instance.game_key = (string)ret["game_key"];
					UserBaseInfo.instance.channelService = (string)ret["service"];
					// The last two characters of the service string give the channel number, so a
					// service ending in "9007" yields 7.
					UserBaseInfo.instance.myChannel = Convert.ToInt32(UserBaseInfo.instance.channelService.Substring(UserBaseInfo.instance.channelService.Length-2));
					ConnectGameChannel();
				} else {
					DlgMsg.Show((string)ret["res"], 10f, DlgLogin.Show);
				}
			} catch(Exception e) {
				DlgMsg.Show(StrInfo.GetFormatVal("进入游戏失败"), 10f, DlgLogin.Show);
			}
		}

		// Runs on every path, including after ConnectGameChannel has already begun connecting.
		DlgBusy.Hide();
	}

	public void AutoReconnect() {
		// Invoke looks the method up by name, so renaming ConnectGameChannel breaks this delayed
		// reconnect.
		Invoke("ConnectGameChannel", 0.3f);
	}

	public void ConnectGameChannel() {
		switchChannel = false;
		tcpClient.SetServerConnectString(UserBaseInfo.instance.channelService);
		// Connect's boolean result decides the path: on failure the message leads back to the
		// enter-game dialog, not to login.
		if(!tcpClient.Connect()) {
			DlgBusy.Hide();
			DlgMsg.Show(StrInfo.GetFormatVal("连接失败！"), 10f, DlgEnterGame.Show);
		} else {
			// The main role is cleared before the enter request so the new session's role replaces
			// it.
			WorldProxy.instance.mainRoleSerial = UserBaseInfo.GetUserSerial();
			WorldProxy.instance.mainRole = null;
			JsonData req = new JsonData();
			req["serial"] = Convert.ToInt32(UserBaseInfo.instance.user_serial);
			req["game_key"] = UserBaseInfo.instance.game_key;
			WorldProxy.instance.EnterGame(req);
		}
	}

	/// <summary>
	/// Up to three attempts, but only transport errors retry; any received reply, good or bad, ends
	/// the loop through the break.
	/// </summary>
	IEnumerator DoLogin(string acc, string pwd, bool isReg, string activeCode="", string phoneNumber="") {
		DlgBusy.Show();
		WWWForm f = new WWWForm();
		f.AddField("acc", acc);
		f.AddField("pwd", pwd);
		f.AddField("reg", isReg?1:0);
		f.AddField("ac", activeCode);	// 激活码
		f.AddField("pn", phoneNumber);	// 电话号码
		f.AddField("ver", ResMgr.ver_game);
		f.AddField("dev", SystemInfo.deviceUniqueIdentifier);
		f.AddField("pt", pt);
		for(int retry=0; retry<3; retry++) {
			string url = baseUrl + "/" + pt+"/login.php";
			WWW w = new WWW(url, f);
			if(Application.isEditor) {
				Debug.Log(url);
			}
			yield return w;

			if(!string.IsNullOrEmpty(w.error)) {
				Debug.Log(w.error);
				Debug.Log("Try again");
				// Errors on attempts 0 and 1 just loop again; only the third error shows the
				// failure.
				if(retry == 2) {
					ShowLoginFail(StrInfo.GetFormatVal("登录失败"));
				}
			} else {
				if(Application.isEditor) {
					Debug.Log(w.text);
				}
				try {
					LoginReturnData ret = LitJson.JsonMapper.ToObject<LoginReturnData>(w.text);
					if(ret.res == "OK") {
						// Starts the check coroutine and returns at once, so the login details are
						// saved while the check is still running.
						CheckLogin(ret.data, ret.uid);
						// save login info for next login; the password is not kept on the device
						PlayerPrefs.SetString("acc", acc);
						PlayerPrefs.DeleteKey("pwd");
						PlayerPrefs.SetString("pt", pt);
						PlayerPrefs.Save();
					} else {
						ShowLoginFail(ret.res);
					}
				} catch(Exception e) {
					ShowLoginFail(StrInfo.GetFormatVal("登录失败"));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Takes the busy dialog down and shows why the login stopped; the message leads back to the
	/// login screen.
	/// </summary>
	void ShowLoginFail(string msg) {
		DlgBusy.Hide();
		DlgMsg.Show(msg, 10f, DlgLogin.Show);
	}

	void CheckLogin(string token, string uid) {
		StartCoroutine(DoCheckLogin(token, uid, pt, string.Empty, string.Empty));
	}

	/// <summary>
	/// Reached only through CheckLogin, so param1 and param2 are empty.
	/// </summary>
	IEnumerator DoCheckLogin(string token, string uid, string pt, string param1, string param2) {
		WWWForm f = new WWWForm();
		f.AddField("token", token);
		f.AddField("uid", uid);
		f.AddField("param1", param1);
		f.AddField("param2", param2);
		f.AddField("os", Application.platform.ToString());
		f.AddField("pt", pt);

		WWW w = new WWW(baseUrl+"/check_login.php", f);
		yield return w;

		if(!string.IsNullOrEmpty(w.error)) {
			Debug.Log(w.error);
			ShowLoginFail(StrInfo.GetFormatVal("登录失败"));
		} else {
			// The whole singleton is replaced by the reply, including sel_server and the user
			// token used later by DoConnectGameServer.
			UserBaseInfo.instance = JsonMapper.ToObject<UserBaseInfo>(w.text);
			if(UserBaseInfo.instance.res == "OK") {
				StartCoroutine(DoGetServerList(UserBaseInfo.instance));
			} else {
				ShowLoginFail(UserBaseInfo.instance.res);
			}
		}
	}

	IEnumerator DoGetServerList(UserBaseInfo userBaseInfo) {
		DlgBusy.Show();
		WWWForm f = new WWWForm();
		// Reads from the singleton that DoCheckLogin just filled.
		f.AddField("user_serial", UserBaseInfo.instance.user_serial);
		f.AddField("pt", UserBaseInfo.instance.pt);
		f.AddField("os", Application.platform.ToString());

		WWW w = new WWW(baseUrl+"/server_list.php", f);
		yield return w;
		if(!string.IsNullOrEmpty(w.error)) {
			Debug.Log(w.error);
			ShowLoginFail(StrInfo.GetFormatVal("登录失败"));
		}else {
			if(Application.isEditor) {
				Debug.Log(w.text);
			}
			ServerListMgr.instance = JsonMapper.ToObject<ServerListMgr>(w.text);
			// A saved server missing from the list falls back to the first entry; an empty list
			// leaves sel_server unchanged.
			if(ServerListMgr.instance.GetServer(UserBaseInfo.instance.sel_server) == null && ServerListMgr.instance.server_list.Count > 0) {
				UserBaseInfo.instance.sel_server = Convert.ToInt32(ServerListMgr.instance.server_list[0].id);
			}

			// Resource base path is update_url, then res_ver, then the platform folder, each
			// ending in a slash.
			ResMgr.cs.remotePath = ServerListMgr.instance.update_url + ServerListMgr.instance.res_ver + "/" + ResMgr.cs.os + "/";
			StartCoroutine(DoCheckVersion());
		}
	}

	IEnumerator DoCheckVersion() {
		yield return null;
		// Only a server game version newer than the client's blocks entry; any difference in data
		// or resource versions, older or newer, starts a download.
		int compareGameVer = CompareVersion (ServerListMgr.instance.game_ver, ResMgr.ver_game);
		if (compareGameVer > 0) {
			DlgBusy.Hide ();
			Debug.Log ("客户端版本太旧");
			DlgMsg.Show (StrInfo.GetVal ("lab_need_new_client"), 10f, OnMsgBoxNeedUpdateReturn);
		} else {
			// check data version
			if (ServerListMgr.instance.data_ver != ResMgr.ver_data) {
				yield return StartCoroutine(ResMgr.cs.DownloadGameData(ServerListMgr.instance.data_ver));
			}
			if (ServerListMgr.instance.res_ver != ResMgr.ver_res) {
				Debug.Log("资源有更新，需要下载");
				DlgBusy.Show();
				yield return StartCoroutine(ResMgr.cs.DownloadListFile());
				// The list file is loaded after downloading it and before fetching first-run
				// files, which depend on it.
				ResMgr.cs.LoadListFile();
				yield return StartCoroutine(ResMgr.cs.DownloadFileForFirstRun());
				DlgBusy.Hide();
				DlgLoadStaticData.Show();
			} else {
				DlgBusy.Hide();
				Debug.Log("版本相同，无需更新");
				ResMgr.cs.LoadListFile();
				DlgLoadStaticData.Show();
			}
		}
	}

	/// <summary>
	/// Compares dot-separated parts, padding the shorter with "0": "1.2.10" against "1.2.9" gives a
	/// positive result, and "1.2" equals "1.2.0". A part that is not an integer falls back to
	/// string comparison, and null counts as an empty string.
	/// </summary>
	private static int CompareVersion(string a, string b) {
		string[] pa = (a ?? string.Empty).Split('.');
		string[] pb = (b ?? string.Empty).Split('.');
		for(int i=0; i<Math.Max(pa.Length, pb.Length); i++) {
			string sa = i < pa.Length ? pa[i] : "0";
			string sb = i < pb.Length ? pb[i] : "0";
			int na, nb;
			int c = (int.TryParse(sa, out na) && int.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.Compare(sa, sb);
			if(c != 0) return c;
		}
		return 0;
	}

	/// <summary>
	/// Reached when the client is too old; the message's return closes the app.
	/// </summary>
	void OnMsgBoxNeedUpdateReturn() {
		Application.Quit ();
	}
}
