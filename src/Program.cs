using System;
using UnityEngine;

/// <summary>
/// The start. The first scene is not part of the source, so its root objects are built here in
/// code, wired as the scene wires them, and handed to the engine's loop, which reads the player's
/// typed commands. Arguments: --server URL (the account web service, GameStart.baseUrl),
/// --data DIR (Application.persistentDataPath) and --editor (Application.isEditor, as running in
/// the editor).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		// Standard output is the screen; what the game's own code prints goes beside the log.
		System.IO.TextWriter screen = Console.Out;
		Console.SetOut(Console.Error);
		Start(args);
		GameLoop.Run(Console.In, screen);
	}

	/// <summary>
	/// Takes the settings from the arguments and builds the scene; the loop is the caller's.
	/// </summary>
	public static void Start(string[] args)
	{
		Application.isEditor = Array.IndexOf(args, "--editor") >= 0;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--server")
			{
				GameStart.baseUrl = args[i + 1].TrimEnd('/');
			}
			else if (args[i] == "--data")
			{
				Application.persistentDataPath = args[i + 1];
			}
		}
		BuildScene();
	}

	/// <summary>
	/// Each object is built inactive and wired before it is switched on, so that its Awake sees
	/// its fields set, as a loaded scene does.
	/// </summary>
	public static void BuildScene()
	{
		// WorldHost makes the WorldProxy that GameStart.Start hands the channel client to, so it
		// starts first.
		new GameObject("WorldHost").AddComponent<WorldHost>();

		GameObject goRes = new GameObject("ResMgr");
		goRes.SetActive(false);
		goRes.AddComponent<AudioSource>();
		goRes.AddComponent<ResMgr>();

		GameObject goUiRoot = new GameObject("UI Root");
		new GameObject("Camera_Default").transform.parent = goUiRoot.transform;
		GameObject goLogo = new GameObject("TextureLogo");
		goLogo.AddComponent<UITexture>();
		goLogo.transform.parent = goUiRoot.transform;
		GameObject goMap = BuildMap(goUiRoot, goLogo);
		GameObject goUiMap = BuildUIMap(goUiRoot);
		GameObject goDlg = new GameObject("Dlg");
		goDlg.transform.parent = goUiRoot.transform;
		goDlg.AddComponent<DlgUtil>();
		Child(goUiRoot, "fightSeParent");
		GameObject goKeys = new GameObject("KeyInputMgr");
		goKeys.AddComponent<KeyInputMgr>();

		GameObject goStart = new GameObject("GameStart");
		goStart.SetActive(false);
		GameObject goVer = new GameObject("labVer");
		goVer.transform.parent = goStart.transform;
		goStart.AddComponent<GameStart>().labVer = goVer.AddComponent<UILabel>();

		goRes.SetActive(true);
		goMap.SetActive(true);
		goUiMap.SetActive(true);
		goStart.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// The map view: MapMonitor moves its own object as the map root (MainRoleCtrl takes the main
	/// role's grandparent as the root); the map and the main role hang under mapParent.
	/// </summary>
	static GameObject BuildMap(GameObject goUiRoot, GameObject goLogo)
	{
		GameObject goMap = Child(goUiRoot, "MapMonitor");
		goMap.SetActive(false);
		MapMonitor mm = goMap.AddComponent<MapMonitor>();
		mm.goLogo = goLogo;
		mm.mapParent = Child(goMap, "mapParent");
		mm.goUILayer = Child(goMap, "goUILayer");
		mm.goViewMask = Child(goMap, "goViewMask");
		return goMap;
	}

	/// <summary>
	/// The map's overlay: goContainer is the whole-screen tap catcher (tap to walk) and holds the
	/// main ball, the notice line, the move stick, the action buttons for what the role faces,
	/// the dark-map button and the NPC-challenge and PvP-wait buttons; UIMap hides it all while
	/// no map is shown.
	/// </summary>
	static GameObject BuildUIMap(GameObject goUiRoot)
	{
		GameObject goUiMap = Child(goUiRoot, "UIMap");
		goUiMap.SetActive(false);
		UIMap uiMap = goUiMap.AddComponent<UIMap>();
		GameObject goCont = Child(goUiMap, "goContainer");
		goCont.AddComponent<UIWidget>();
		goCont.AddComponent<UIButton>();
		goCont.AddComponent<MapTapAt>();
		uiMap.goContainer = goCont;

		GameObject goBall = Child(goCont, "mainBall");
		goBall.AddComponent<UISprite>().spriteName = "mainball";
		goBall.AddComponent<UIButton>();
		goBall.AddComponent<UIMainBall>();
		uiMap.mainBall = goBall;

		GameObject goNotice = Child(goCont, "notice");
		UINotice notice = goNotice.AddComponent<UINotice>();
		notice.sprBg = Child(goNotice, "sprBg").AddComponent<UISprite>();
		notice.labNotice = Child(goNotice, "labNotice").AddComponent<UILabel>();
		notice.btnChat = Child(goNotice, "btnChat").AddComponent<UIButton>();
		uiMap.notice = goNotice;

		// The stick: direction buttons named by their number first (0 up, 1 right, 2 down,
		// 3 left), pressed and released through their event triggers.
		GameObject goMove = Child(goCont, "PanelMoveCtrl");
		goMove.AddComponent<UIPanel>();
		UIMoveCtrl moveCtrl = goMove.AddComponent<UIMoveCtrl>();
		GameObject goStick = Child(goMove, "container");
		moveCtrl.container = goStick.AddComponent<UIWidget>();
		moveCtrl.ta = goStick.AddComponent<TweenAlpha>();
		string[] dirNames = { "0Up", "1Right", "2Down", "3Left" };
		moveCtrl.btnDir = new UISprite[dirNames.Length];
		for (int i = 0; i < dirNames.Length; i++)
		{
			GameObject goDir = Child(goStick, dirNames[i]);
			moveCtrl.btnDir[i] = goDir.AddComponent<UISprite>();
			UIEventTrigger trigger = goDir.AddComponent<UIEventTrigger>();
			trigger.onPress.Add(new EventDelegate(moveCtrl.OnPressDir));
			trigger.onRelease.Add(new EventDelegate(moveCtrl.OnReleaseDir));
		}
		moveCtrl.btnCenter = Child(goStick, "btnCenter").AddComponent<UIButton>();
		uiMap.goMoveCtrl = goMove;

		// Buttons for what the main role faces (talk, pick, fish...), shown by UIMapInteractive.
		GameObject goOp = Child(goCont, "goNpcOperation");
		UIMapInteractive interactive = goOp.AddComponent<UIMapInteractive>();
		interactive.sprBg = Child(goOp, "sprBg").AddComponent<UISprite>();
		interactive.tp = goOp.AddComponent<TweenPosition>();
		interactive.btns = new UIButton[3];
		for (int i = 0; i < interactive.btns.Length; i++)
		{
			GameObject goBtn = Child(goOp, "btn" + i);
			goBtn.AddComponent<UISprite>();
			interactive.btns[i] = goBtn.AddComponent<UIButton>();
			Child(goBtn, "lab").AddComponent<UILabel>();
		}
		uiMap.goNpcOperation = goOp;

		GameObject goRight = Child(goCont, "goRightTop");
		UIMapDark dark = goRight.AddComponent<UIMapDark>();
		dark.btnDark = Child(goRight, "btnDark").AddComponent<UIButton>();
		uiMap.goRightTop = goRight;

		// The scene's two buttons for UIMap's public jobs: challenge an NPC by id, wait for PvP.
		Child(goCont, "btnChallengeNpc").AddComponent<UIButton>().onClick.Add(new EventDelegate(uiMap.ChallengeNpc));
		Child(goCont, "btnWaitPvp").AddComponent<UIButton>().onClick.Add(new EventDelegate(uiMap.StartWaitPvp));
		return goUiMap;
	}
}
