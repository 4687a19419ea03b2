/*
 * Downloads, caches and loads asset bundles, and plays music and sounds from them. Start sets the
 * singleton cs, the platform folder name os, resPath and the saved version strings. LoadListFile
 * must then read filelist.json (the server list that DownloadListFile fetches) and
 * filelistlocal.json before AssetBundleNeedPrepare or PrepareAssetBundle can compare entries.
 * Callers check AssetBundleNeedPrepare, yield PrepareAssetBundle to download a bundle whose md5
 * differs from the local record, then call LoadAssetBundle. Bundles loaded with auto-unload are
 * cached in abTable, and Update unloads any that have gone unused for over half a second.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using PokeMon;
using SLua;
[CustomLuaClassAttribute]
public class ResMgr : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Start; static helpers such as PlaySnd, PlaySndForCond and DoPlayMusic reach
    /// everything through it, so Start must have run before they are called.
    /// </summary>
    public static ResMgr cs;
    public static string ver_game = "0.1.3";
    /// <summary>
    /// Default only: Start replaces it with the contents of ver_data.txt if that file exists, and
    /// SetVerDataLocal changes it.
    /// </summary>
    public static string ver_data = "20181024";
    /// <summary>
    /// Default only: Start replaces it with the contents of ver_res.txt if that file exists, and
    /// SetVerResLocal changes it.
    /// </summary>
    public static string ver_res = "20161102";
    /// <summary>
    /// Persistent data folder, given a trailing "/" in Start; every local path is built by
    /// appending a relative name to it.
    /// </summary>
    private static string resPath = string.Empty;
    /// <summary>
    /// Base URL for bundle downloads, with the bundle name appended. The other downloads cut it
    /// before its last occurrence of os to reach the parent folder, so it is expected to contain
    /// os.
    /// </summary>
    public string remotePath = string.Empty;

    /// <summary>
    /// Also the name of the bundle that holds the AssetBundleManifest in LoadABManifest.
    /// </summary>
    public string os = "win";
    public static UIAtlas atlasNameTag;
    public static UIAtlas atlasBubble;

    /// <summary>
    /// Set by LoadABManifest; GetAllDependencies needs it loaded first.
    /// </summary>
    AssetBundleManifest abManifest;
    public LuaSvr luaSvr;
    /// <summary>
    /// Server list read by LoadListFile; a bundle not listed here is treated as having nothing to
    /// download.
    /// </summary>
    private JsonFileList fileListRemote = null;
    /// <summary>
    /// Entries of bundles downloaded so far, saved back to filelistlocal.json after each successful
    /// download.
    /// </summary>
    private JsonFileList fileListLocal = null;

    /// <summary>
    /// Lowercased names of bundles whose download is in progress, so a second coroutine for the
    /// same bundle waits instead of downloading it again.
    /// </summary>
    private List<string> assetsInDownloading = new List<string>();

    /// <summary>
    /// Cache keyed by lowercased bundle name; it holds only bundles loaded with bAutoUnload true.
    /// </summary>
    Dictionary<string, AssetBundleInfo> abTable = new Dictionary<string, AssetBundleInfo>();
    private class AssetBundleInfo
    {
        public string abName;
        public AssetBundle ab;
        /// <summary>
        /// realtimeSinceStartup at load or at the latest cache hit; UnloadAssetBundles measures
        /// idle time from it.
        /// </summary>
        public float loadTime;
    }

    /// <summary>
    /// Returns false when no SndInfo exists for cond or it names no resource; otherwise plays it
    /// through the singleton and returns true.
    /// </summary>
    public static bool PlaySndForCond(string cond)
    {
        SndInfo info = SndInfo.GetInfo(cond);
        if (info != null && !string.IsNullOrEmpty(info.res))
        {
            cs.PlaySndInfo(info);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when sound is off. With pause_bgm 2, music is muted and ResumeMusic runs about
    /// two seconds later through Invoke.
    /// </summary>
    public void PlaySndInfo(SndInfo sndIf)
    {
        if (GameSetting.snd)
        {
            PlaySnd(sndIf.res);
            if (sndIf.pause_bgm > 0)
            {
                PauseMusic();
                Invoke("ResumeMusic", sndIf.pause_bgm);
            }
        }
    }

    /// <summary>
    /// Mutes rather than stops, so the track keeps its position while silent.
    /// </summary>
    public void PauseMusic()
    {
        audioMusic.mute = true;
    }

    /// <summary>
    /// Unmutes only when the music setting is on, so a sound that pauses music cannot turn it back
    /// on against the setting.
    /// </summary>
    public void ResumeMusic()
    {
        if (GameSetting.music)
        {
            audioMusic.mute = false;
        }
    }

    void Start()
    {
        Debug.Log(SystemInfo.deviceName);
        // Keeps the screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        cs = this;

        resPath = Application.persistentDataPath;
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
        {
            os = "win";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            os = "mac";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            os = "ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            os = "and";
        }

        // Settings must be loaded before the music setting is read below.
        GameSetting.Load();

        // audioMusic is static, so a source found by an earlier instance is kept.
        if (audioMusic == null)
        {
            audioMusic = cs.gameObject.GetComponent<AudioSource>();
        }
        if (!GameSetting.music)
        {
            PauseMusic();
        }

        StrInfo.language = 0;
        // UI strings come from the built-in Resources, so they are available before any download.
        InfoMgr<StrInfo>.Parse(Resources.Load<TextAsset>("wz_ui").text, false);

        // Ensures a trailing slash, so "…/data" becomes "…/data/" and later concatenations form
        // proper paths.
        if (resPath.Substring(resPath.Length-1)!="/")
        {
            resPath += "/";
        }
        // Saved version files override the defaults above.
        if (File.Exists(resPath + "ver_res.txt"))
        {
            ver_res = File.ReadAllText(resPath + "ver_res.txt");
        }
        if (File.Exists(resPath + "ver_data.txt"))
        {
            ver_data = File.ReadAllText(resPath + "ver_data.txt");
        }
    }

    /// <summary>
    /// Updates memory and ver_res.txt together, so the next Start reads the same value.
    /// </summary>
    public void SetVerResLocal(string resVer)
    {
        ver_res = resVer;
        File.WriteAllText(resPath + "ver_res.txt", ver_res);
    }

    public void SetVerDataLocal(string dataVer)
    {
        ver_data = dataVer;
        File.WriteAllText(resPath + "ver_data.txt", ver_data);
    }

    /// <summary>
    /// Creates the Lua server only once; later calls do nothing.
    /// </summary>
    public void InitLuaSvr()
    {
        if (luaSvr == null)
        {
            luaSvr = new SLua.LuaSvr();
            luaSvr.init(null, () =>
            {
            }, SLua.LuaSvrFlag.LSF_DEBUG);
            Debug.Log("LuaSvr init ok");
        }
    }

    public string [] GetAllDependencies(string prefabName)
    {
        return abManifest.GetAllDependencies(prefabName);
    }

    /// <summary>
    /// Loads the platform bundle without caching, reads its manifest, waits one frame, then unloads
    /// it with false so the manifest object stays usable.
    /// </summary>
    public IEnumerator LoadABManifest()
    {
        Debug.Log(resPath+os);
        if (cs.AssetBundleNeedPrepare(os))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(os));
        }

        AssetBundle ab = LoadAssetBundle(os, false);
        Debug.Log("ab=" + ab);
        abManifest = ab.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
        yield return null;
        ab.Unload(false);
    }

    /// <summary>
    /// Loads two atlas bundles in turn; either one is skipped when its file is missing.
    /// Unload(false) keeps the loaded atlas objects alive.
    /// </summary>
    public IEnumerator LoadNameTagAndBubble()
    {
        string abName = "nametag";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abNameTag = LoadAssetBundle(abName, false);
        if (abNameTag != null)
        {
            atlasNameTag = abNameTag.LoadAsset<GameObject>(abName+"atlas").GetComponent<UIAtlas>();
            Debug.Log("atlasNameTag loaded "+ atlasNameTag.spriteList.Count);
            abNameTag.Unload(false);
        }

        abName = "bubble";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abBubble = LoadAssetBundle(abName, false);
        if (abBubble != null)
        {
            atlasBubble = abBubble.LoadAsset<GameObject>("BubbleNoArrowAtlas").GetComponent<UIAtlas>();
            Debug.Log("atlasbubble loaded " + atlasBubble.spriteList.Count);
            abBubble.Unload(false);
        }
    }

    public IEnumerator LoadMapDataFromFile(MapInfo info)
    {
        // Map files are read straight from resPath/mapdata/ instead of a bundle.
        info.LoadMapData((string mapFile) => { return File.ReadAllText(resPath + "mapdata/" + mapFile); }, false);
        yield return null;
    }

    public IEnumerator LoadMapDataFromAssetBundle(MapInfo info)
    {
        string abName = "gamedata/mapdata";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(PrepareAssetBundle(abName));
        }
        
        // Loaded with auto-unload, so the bundle stays cached while the LoadMapData callback reads
        // from it, and Update unloads it later.
        AssetBundle ab = LoadAssetBundle(abName);
        info.LoadMapData((string mapFile) =>
        {
            TextAsset ta = ab.LoadAsset<TextAsset>(mapFile);
            string ret = ta.text;
            Debug.Log("MapData:" + ret);
            return ret;
        }, false);


        yield return null;
    }
    /// <summary>
    /// Checks only the server list, so LoadListFile must have run.
    /// </summary>
    public bool AssetBundleExist(string abName)
    {
        abName = abName.ToLower();
        JsonFileInList jf = fileListRemote.Find(abName);
        return jf != null;    
    }

    /// <summary>
    /// No server list: true. Name not in the server list: false. Local entry with the same md5:
    /// false. Anything else, including no local entry, returns true. Names are lowercased first to
    /// match the list entries.
    /// </summary>
    public bool AssetBundleNeedPrepare(string abName)
    {
        abName = abName.ToLower();
        if (fileListRemote == null)
        {
            return true;
        }

        JsonFileInList jfServer = fileListRemote.Find(abName);
        if (jfServer == null)
        {
            return false;
        }
        JsonFileInList jfLocal = fileListLocal.Find(abName);
        if (jfLocal != null && jfLocal.md5 == jfServer.md5)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Downloads remotePath+name into resPath+name. On success it adds the server entry to the
    /// local list and rewrites filelistlocal.json, so the next AssetBundleNeedPrepare returns
    /// false. A failed request is only logged, and the bundle still counts as needing preparation.
    /// </summary>
    public IEnumerator PrepareAssetBundle(string abName)
    {
        abName = abName.ToLower();
        if (fileListRemote == null)
        {
            Debug.LogError("AssetBundleLoad before file list load " + abName);
        }
        JsonFileInList jf = fileListRemote.Find(abName);
        if (jf != null)
        {
            JsonFileInList jfLocal = fileListLocal.Find(abName);
            if (jfLocal != null && jfLocal.md5 == jf.md5)
            {
                //file exist skip
            }
            else
            {
                //not exist or need update

                if(assetsInDownloading.Contains(abName))
                {
                    // Another coroutine is already downloading this bundle: wait until its name
                    // leaves the list, then return without a second request.
                    yield return new WaitUntil(()=> {return !assetsInDownloading.Contains(abName); });
                    yield break;
                }
                // Marked before the first yield so a concurrent call sees it.
                assetsInDownloading.Add(abName);
                try
                {
                    UnityWebRequest uwr = new UnityWebRequest(remotePath + abName);
                    uwr.method = UnityWebRequest.kHttpVerbGET;

                    string resultFile = resPath + abName;
                    try
                    {
                        // Creates the parent folder for nested names such as "music/bgm000"; a
                        // failure is only logged.
                        string dirName = resultFile.Substring(0, resultFile.LastIndexOf('/'));
                        Directory.CreateDirectory(dirName);
                    }
                    catch (Exception e1)
                    {
                        Debug.Log(e1.Message);
                    }
                    DownloadHandlerFile dh = new DownloadHandlerFile(resultFile);
                    // A download that is aborted leaves no partial file behind.
                    dh.removeFileOnAbort = true;
                    uwr.downloadHandler = dh;

                    yield return uwr.SendWebRequest();

                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        Debug.Log(uwr.error);
                    }
                    else
                    {
                        fileListLocal.Add(jf);
                        try
                        {
                            File.WriteAllText(resPath + "filelistlocal.json", LitJson.JsonMapper.ToJson(fileListLocal));
                        }
                        catch (Exception e)
                        {
                            Debug.Log("WriteAllText " + resPath + "filelistlocal.json");
                            Debug.Log(e.Message);
                        }
                    }
                }
                finally
                {

                }
                // Runs after success or failure alike, which releases any coroutines waiting
                // above.
                assetsInDownloading.Remove(abName);
            }
        }
    }

    /// <summary>
    /// Copies the values first because entries are removed inside the loop. A bundle last touched
    /// at 10.0 s is unloaded on the first frame after 10.5 s. Unload(false) keeps assets already
    /// taken from it.
    /// </summary>
    void UnloadAssetBundles(float timeNow)
    {
        List<AssetBundleInfo> abiList = new List<AssetBundleInfo>(abTable.Values);
        foreach(var abi in abiList)
        {
            if(timeNow - abi.loadTime > 0.5f)
            {
                abi.ab.Unload(false);
                abTable.Remove(abi.abName);
            }
        }
    }

    /// <summary>
    /// A cache hit with bAutoUnload false removes the entry, so the caller owns the bundle and
    /// unloads it; with true it refreshes loadTime. On a miss the bundle is loaded from resPath and
    /// is cached only when bAutoUnload is true. Returns null when the file is missing or loading
    /// throws.
    /// </summary>
    public AssetBundle LoadAssetBundle(string abName, bool bAutoUnload = true)
    {
        abName = abName.ToLower();
        if (abTable.ContainsKey(abName))
        {
            var abi = abTable[abName];
            if (!bAutoUnload)
            {
                abTable.Remove(abName);
            }
            else
            {
                abi.loadTime = Time.realtimeSinceStartup;
            }
            return abi.ab;
        }
        bool bExist = false;
        try
        {
            bExist = File.Exists(resPath + abName);
        }
        catch (Exception e)
        {
            Debug.LogError(abName + " exception:" + e.Message);
        }
        if (bExist)
        {
            Debug.Log("loadassetbundle from file [" + resPath + abName + "]");
            try
            {
                AssetBundle ab = AssetBundle.LoadFromFile(resPath + abName);
                if (ab != null && bAutoUnload)
                {
                    var abi = new AssetBundleInfo();
                    abi.ab = ab;
                    abi.abName = abName;
                    abi.loadTime = Time.realtimeSinceStartup;
                    abTable.Add(abName, abi);
                }
                return ab;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.ToString());
                return null;
            }
        }
        else
        {

            Debug.Log("not exist file " + resPath + abName);
        }
        return null;
    }

	/// <summary>
	/// Downloads the background and the two platform bundles of the fight field one after another;
	/// it does not load them.
	/// </summary>
	public IEnumerator PrepareFightBg(FightProxy fight)
	{
		string abName = "fight_bg/" + fight.field.GetBg();
		if (cs.AssetBundleNeedPrepare(abName))
		{
			yield return StartCoroutine(cs.PrepareAssetBundle(abName));
		}
		abName = "fight_bg/" + fight.field.GetPt0();
		if (cs.AssetBundleNeedPrepare(abName))
		{
			yield return StartCoroutine(cs.PrepareAssetBundle(abName));
		}
		abName = "fight_bg/" + fight.field.GetPt1();
		if (cs.AssetBundleNeedPrepare(abName))
		{
			yield return StartCoroutine(cs.PrepareAssetBundle(abName));
		}
	}

    void Update()
    {
        // Runs every frame, so auto-unload bundles live about half a second after their last use.
        UnloadAssetBundles(Time.realtimeSinceStartup);
    }

    public static bool bDebugDevice = false;
    public void PlayMusicLoop()
    {
        PlayMusic(GetCurLoopMusic());
    }

    /// <summary>
    /// Name requested most recently; PlayMusic ignores a repeated request for the same name.
    /// </summary>
    static string lastMusic = null;
    static AudioSource audioMusic;
    static Action hf = null;
    public void PlayMusic(string music)
    {
        Debug.Log("PlayMusic "+music);
        if (lastMusic == music)
        {
            return;
        }
        lastMusic = music;
        StartCoroutine(DoPlayMusic(music));
    }

	/// <summary>
	/// "bgm000" comes from Resources; every other name comes from the "music/" bundle of the same
	/// name, loaded uncached and unloaded after one frame with false so the clip keeps playing.
	/// </summary>
	static IEnumerator DoPlayMusic(string music)
	{
		if (music == "bgm000")
		{
			audioMusic.clip = Resources.Load(music) as AudioClip;
			audioMusic.Play ();
			audioMusic.loop = true;
		}
		else
		{
			string abName = "music/" + music;
			if (cs.AssetBundleNeedPrepare(abName))
			{
				yield return cs.StartCoroutine(cs.PrepareAssetBundle(abName));
			}
			AssetBundle ab = cs.LoadAssetBundle(abName, false);
			if (ab != null)
			{
				audioMusic.clip = ab.LoadAsset<AudioClip>(music);
				audioMusic.Play();
				audioMusic.loop = true;
				yield return null;
				ab.Unload(false);
			}
		}
	}

    /// <summary>
    /// Priority: the current fight's music; then bgm701 while DlgPetEvo is open, bgm801 while
    /// DlgPvp is open, or the current map's music; "bgm000" if all of these are empty.
    /// </summary>
    public string GetCurLoopMusic()
    {
        string music = null;
        if (WorldProxy.instance.curFight != null)
        {
            music = WorldProxy.instance.curFight.music;
        }
        if (string.IsNullOrEmpty(music))
        {
            if (DlgPetEvo.cs != null)
            {
                music = "bgm701";
            }
            else if (DlgPvp.cs != null)
            {
                music = "bgm801";
            }
            else if (WorldProxy.instance.curMap != null)
            {
                music = WorldProxy.instance.curMap.info.music;
            }
        }
        if (string.IsNullOrEmpty(music))
        {
            music = "bgm000";
        }
        return music;
    }

	/// <summary>
	/// A bare name gets the "sound/" folder, so "click" becomes "sound/click"; names that contain
	/// "/" are used as given.
	/// </summary>
	public static void PlaySnd(string snd)
	{
		string sndAssetPath = snd;
		if (!snd.Contains("/"))
		{
			sndAssetPath = "sound/" + snd;
		}
		cs.StartCoroutine(cs.PlaySound(sndAssetPath));
	}

    public IEnumerator PlaySound(string abName)
    {
        if (GameSetting.snd)
        {
            if (cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(PrepareAssetBundle(abName));
            }
            AssetBundle ab = cs.LoadAssetBundle(abName);
            if (ab != null)
            {
                // The asset name is the text after the first '/', so "sound/click" loads asset
                // "click".
                string assetName = abName.Substring(abName.IndexOf('/') + 1);
                AudioClip ac = ab.LoadAsset<AudioClip>(assetName);
                if (ac != null)
                {
                    AudioSource.PlayClipAtPoint(ac, Vector3.zero);
                }
            }
        }
    }

    public IEnumerator PetCry(PetInfo pet)
    {
        if (GameSetting.snd)
        {
            // The id is zero-padded to three digits. With id 25 and idex 1 it tries "025_1", and
            // falls back to "025" when the server list has no "sound_pet/025_1".
            string snd = pet.id.ToString("D3");
            if (pet.idex > 0)
            {
                snd = snd + "_" + pet.idex;
                if (fileListRemote.Find("sound_pet/" + snd) == null)
                {
                    snd = pet.id.ToString("D3");
                }
            }
            string abName = "sound_pet/" + snd;
            if (cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(PrepareAssetBundle(abName));
            }
            AssetBundle ab = cs.LoadAssetBundle(abName);
            if (ab != null)
            {
                AudioClip ac = ab.LoadAsset<AudioClip>(snd);
                
                if (ac != null)
                {
                    AudioSource.PlayClipAtPoint(ac, Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// The manifest is loaded first because GetAllDependencies needs it. preload.txt is fetched
    /// from the parent of remotePath, so a base ending "res/and/" with os "and" gives
    /// "res/preload.txt". Each non-blank line is prepared, then each of its dependencies.
    /// </summary>
    public IEnumerator DownloadFileForFirstRun()
    {
        yield return StartCoroutine(LoadABManifest());
        string fileName = "preload.txt";
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + fileName;
        Debug.Log(uri);
        UnityWebRequest uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;

        string resultFile = resPath + fileName;
        DownloadHandlerFile dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;
        
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Debug.Log("Download saved to: " + resultFile);
            string [] preloadList = File.ReadAllLines(resultFile);
            foreach(string fil in preloadList)
            {
                // Removes spaces and line-end characters so Windows line endings do not become
                // part of the name.
                string abName = fil.Trim(new char[] { ' ', '\n', '\r' });
                if (!string.IsNullOrEmpty(abName))
                {
                    if (cs.AssetBundleNeedPrepare(abName))
                    {
                        yield return StartCoroutine(PrepareAssetBundle(abName));
                    }
                    string[] deps = GetAllDependencies(abName);
                    foreach (string dep in deps)
                    {
                        if (cs.AssetBundleNeedPrepare(dep))
                        {
                            yield return StartCoroutine(PrepareAssetBundle(dep));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With remoteVer "5" it fetches "gamedata5.zip", saves it as gamedata.zip and extracts it into
    /// resPath. The data version is recorded only after a successful download.
    /// </summary>
    public IEnumerator DownloadGameData(string remoteVer)
    {
        Debug.Log("DownloadGamedata");
        string gamedataFileName = "gamedata.zip";
        string remoteGameData = "gamedata"+remoteVer+".zip";
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + remoteGameData;
        Debug.Log(uri);
        UnityWebRequest uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;

        string resultFile = resPath + gamedataFileName;
        DownloadHandlerFile dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Debug.Log("Download saved to: " + resultFile);

            UnzipFile(resultFile, resPath);
            SetVerDataLocal(remoteVer);
        }
    }
    /// <summary>
    /// Only saves filelist.json and records the server's resource version; LoadListFile must be
    /// called afterwards to parse it.
    /// </summary>
    public IEnumerator DownloadListFile()
    {
        UnityWebRequest uwr = new UnityWebRequest(remotePath + "filelist.json");
        uwr.method = UnityWebRequest.kHttpVerbGET;
        
        string resultFile = resPath + "filelist.json";
        DownloadHandlerFile dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Debug.Log("Download saved to: " + resultFile);

            SetVerResLocal(ServerListMgr.instance.res_ver);
        }
    }

    public IEnumerator DownloadActivityFile(string fileName)
    {
        Debug.Log("DownloadActivityFile "+fileName);
        // Activity files sit in an "activity/" folder beside the platform folder on the server and
        // under resPath locally.
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + "activity/"+fileName;
        Debug.Log(uri);
        UnityWebRequest uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;

        string resultFile = resPath + "activity/" + fileName;
        if(!Directory.Exists(Path.GetDirectoryName(resultFile)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(resultFile));
        }
        DownloadHandlerFile dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Debug.Log("Download saved to: " + resultFile);
        }
    }

    public IEnumerator SetActivityTexture(UITexture tex, string texFile)
    {
        if(!File.Exists(resPath + "activity/" + texFile))
        {
            yield return StartCoroutine(DownloadActivityFile(texFile));
        }

        {
            string url = "file://" + resPath + "activity/" + texFile;
            url = url.Replace("\\", "/");
            Debug.Log(url);
            WWW www = new WWW(url);

            yield return www;

            Debug.Log(www.error);

            tex.mainTexture = www.texture;
        }
    }

    /// <summary>
    /// Any exception is only logged and leaves both lists as they were, so a caller cannot tell a
    /// failed read from a successful one.
    /// </summary>
    public void LoadListFile()
    {
        try
        {
            fileListRemote = LitJson.JsonMapper.ToObject<JsonFileList>(File.ReadAllText(resPath + "filelist.json"));
            if (File.Exists(resPath + "filelistlocal.json"))
            {
                fileListLocal = LitJson.JsonMapper.ToObject<JsonFileList>(File.ReadAllText(resPath + "filelistlocal.json"));
            }
            else
            {
                fileListLocal = new JsonFileList();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Returns null and logs an error when the table file cannot be read.
    /// </summary>
    public static string LoadStaticTableContent(string tableName)
    {
        try
        {
            return File.ReadAllText(resPath + "/static_table/" + tableName);
        }
        catch (Exception)
        {
            Debug.LogError("file error. " + resPath + "/static_table/" + tableName);
        }
        return null;
    }

    public static void UnzipFile(string filePath, string directoryName)
    {
        UnzipData(File.OpenRead(filePath), directoryName);
    }
    static void CreateDirectoryRecursion(string directoryName)
    {
        if (!Directory.Exists(directoryName))
        {
            if (!Directory.Exists(Path.GetDirectoryName(directoryName)))
            {
                CreateDirectoryRecursion(Path.GetDirectoryName(directoryName));
            }
            else
            {
                Directory.CreateDirectory(directoryName);
            }
        }
    }
    /// <summary>
    /// Uses the same md5 rule as AssetBundleNeedPrepare: every server entry with no local entry or
    /// a different md5 is returned.
    /// </summary>
    public List <JsonFileInList> AllResNeedDownload()
    {
        List<JsonFileInList> Files = new List<JsonFileInList>();
        foreach(var f in fileListRemote.files)
        {
            var local = fileListLocal.Find(f.name);
            if(local==null || local.md5!= f.md5)
            {
                Files.Add(f);
            }
        }
        return Files;
    }
    public static void UnzipData(Stream zipDataStream, string directoryName)
    {
        // The code page is set before any entry name is read.
        ICSharpCode.SharpZipLib.Zip.ZipStrings.CodePage = 0;
        ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(zipDataStream);
        CreateDirectoryRecursion(directoryName);
        // The trailing separator stops "data" from matching entries that resolve into a sibling
        // such as "data2".
        string baseFullPath = Path.GetFullPath(directoryName);
        if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
            !baseFullPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            baseFullPath += Path.DirectorySeparatorChar;
        }
        ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry;
        while ((zipEntry = zipInputStream.GetNextEntry()) != null)
        {
            // Entry names are lowercased, matching the lowercased names used by LoadAssetBundle.
            string fileName = zipEntry.Name.ToLower();
            
            Debug.Log("file in zip "+fileName);
            if (directoryName.EndsWith("/"))
            {
                fileName = directoryName + fileName;
            }
            else
            {
                fileName = directoryName + "/" + fileName;
            }
            // Entries whose resolved path falls outside the target folder are logged and skipped.
            if (!Path.GetFullPath(fileName).StartsWith(baseFullPath, StringComparison.Ordinal))
            {
                Debug.LogError("skip file in zip outside target directory " + zipEntry.Name);
                continue;
            }
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            }
            // Directory entries only create their folder.
            if (zipEntry.IsDirectory)
            {
                continue;
            }

            Debug.Log("unzip file " + fileName);
            using (FileStream stream = File.Create(fileName))
            {
                int size = 4096;
                byte[] data = new byte[size];
                // Copies in 4096-byte chunks until Read returns 0.
                while (true)
                {
                    size = zipInputStream.Read(data, 0, data.Length);
                    if (size > 0)
                        stream.Write(data, 0, size);
                    else
                        break;
                }
                stream.Close();
            }
        }
        zipInputStream.Close();
    }
}
