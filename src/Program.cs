using System;
using UnityEngine;

/// <summary>
/// The start. The first scene is not part of the source, so its root objects are built here in
/// code, wired as the scene wires them, and handed to the engine's loop, which reads the player's
/// typed commands. Arguments: --server URL (the account web service, GameStart.baseUrl) and
/// --data DIR (Application.persistentDataPath).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Start(args);
		GameLoop.Run(Console.In, Console.Out);
	}

	/// <summary>
	/// Takes the settings from the arguments and builds the scene; the loop is the caller's.
	/// </summary>
	public static void Start(string[] args)
	{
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
		GameObject goDlg = new GameObject("Dlg");
		goDlg.transform.parent = goUiRoot.transform;
		goDlg.AddComponent<DlgUtil>();

		GameObject goStart = new GameObject("GameStart");
		goStart.SetActive(false);
		GameObject goVer = new GameObject("labVer");
		goVer.transform.parent = goStart.transform;
		goStart.AddComponent<GameStart>().labVer = goVer.AddComponent<UILabel>();

		goRes.SetActive(true);
		goStart.SetActive(true);
	}
}
