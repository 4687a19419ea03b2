/*
 * Shows a world map whose layer objects are looked up by name, so that roads, dividing lines and
 * towns can be switched on one by one. Start calls OnWorldMapLoaded, which takes the first child
 * of dragCont as the map, finds the three layer children and hides UIMap and MapMonitor; OnDestroy
 * shows both again. LoadWorldMap is another path: it loads the map prefab and its dependency
 * bundles over several frames before calling OnWorldMapLoaded. Light24 chains a road, a line and a
 * town highlight two seconds apart through Invoke.
 */
using UnityEngine;
using System.Collections;

public class DlgWorldMap : MonoBehaviour {

    GameObject goRoadColor;
    GameObject goSplitLine;
    GameObject goTownColor;
     
    public UIDragObject dragCont;

    GameObject goWorldMap;
    public UIButton btnBack;

	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        OnWorldMapLoaded();
	}

    /// <summary>
    /// Each child whose name contains one of the three markers becomes that layer; a later match
    /// replaces an earlier one, and a layer with no match stays null.
    /// </summary>
    void OnWorldMapLoaded()
    {
        goWorldMap = dragCont.transform.GetChild(0).gameObject;
        for (int i = 0; i < goWorldMap.transform.childCount; i++)
        {
            Transform t = goWorldMap.transform.GetChild(i);
            Debug.Log(t.name);
            if (t.name.Contains("道路着色"))
            {
                goRoadColor = t.gameObject;
            }
            if (t.name.Contains("分割线着色"))
            {
                goSplitLine = t.gameObject;
            }
            if (t.name.Contains("城镇地点亮"))
            {
                goTownColor = t.gameObject;
            }
        }

        UIMap.Show(false);
        MapMonitor.EnableMap(false);
    }
    
    IEnumerator LoadWorldMap()
    {
        string prefabName = "map/prefabs/worldmap";

        if (ResMgr.cs.AssetBundleNeedPrepare(prefabName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(prefabName));
        }

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(prefabName);
        // The yield return null steps spread the loading over several frames.
        yield return null;
        if (ab != null)
        {
            // Dependencies are prepared and loaded before the prefab asset so its references
            // resolve, and each bundle is kept in abs for unloading afterwards.
            string[] deps = ResMgr.cs.GetAllDependencies(prefabName);
            yield return null;
            AssetBundle[] abs = null;
            if (deps != null && deps.Length > 0)
            {
                abs = new AssetBundle[deps.Length];
                int idx = 0;
                foreach (string depAb in deps)
                {
                    if (ResMgr.cs.AssetBundleNeedPrepare(depAb))
                    {
                        yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(depAb));
                    }
                    abs[idx] = ResMgr.cs.LoadAssetBundle(depAb);

                    idx++;
                    yield return null;
                }
            }

            // The asset name is the last path segment plus ".prefab", so "map/prefabs/worldmap"
            // becomes "worldmap.prefab".
            string prefabAsset = prefabName.Substring(prefabName.LastIndexOf('/') + 1);
            Debug.Log(prefabAsset);  
            GameObject prefab = ab.LoadAsset(prefabAsset + ".prefab") as GameObject;
            yield return null;
            goWorldMap = GameObject.Instantiate(prefab) as GameObject;
            goWorldMap.transform.parent = dragCont.transform;
            goWorldMap.transform.localScale = Vector3.one;
            goWorldMap.transform.localPosition = Vector3.zero;
            yield return null;

            // Unload(false) releases the bundles but keeps the assets the instantiated map uses;
            // empty dependency slots are skipped.
            ab.Unload(false);
            if (abs != null)
            {
                foreach (AssetBundle abDep in abs)
                {
                    if (abDep != null)
                    {
                        abDep.Unload(false);
                    }
                }
            }
            yield return null;

            OnWorldMapLoaded();
        }
    }
    
    void OnBtnBack()
    {
        GameObject.Destroy(this.gameObject);

        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnDestroy()
    {
        UIMap.Show(true);
        MapMonitor.EnableMap(true);
    }
    
    /// <summary>
    /// Invoke calls methods by name, so renaming LightLine24 or LightTown1 breaks the chain without
    /// a compile error.
    /// </summary>
    void Light24()
    {
        LightRoad("24号道路");
        Invoke("LightLine24",2f);
    }

    void LightLine24()
    {
        LightSplitLine("24号道路");
        Invoke("LightTown1", 2f);
    }

    void LightTown1()
    {
        LightTown("常磐市");
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Hides every child of the three layers.
    /// </summary>
    public void UnlightAll()
    {
        for (int i = 0; i < goRoadColor.transform.childCount; i++)
        {
            Transform t = goRoadColor.transform.GetChild(i);
            t.gameObject.SetActive(false);
        }
        for (int i = 0; i < goSplitLine.transform.childCount; i++)
        {
            Transform t = goSplitLine.transform.GetChild(i);
            t.gameObject.SetActive(false);
        }
        for (int i = 0; i < goTownColor.transform.childCount; i++)
        {
            Transform t = goTownColor.transform.GetChild(i);
            t.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates each road child whose name equals roadName exactly.
    /// </summary>
    public void LightRoad(string roadName)
    {
        for (int i = 0; i < goRoadColor.transform.childCount; i++)
        {
            Transform t = goRoadColor.transform.GetChild(i);
            if (t.name == roadName)
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Looks up a direct child by name.
    /// </summary>
    public void LightTown(string townName)
    {
          Transform t = goTownColor.transform.Find(townName);
            t.gameObject.SetActive(true);
    }

    /// <summary>
    /// Matches by substring, so one name can light several line children.
    /// </summary>
    public void LightSplitLine(string lineName)
    {
        for (int i = 0; i < goSplitLine.transform.childCount; i++)
        {
            Transform t = goSplitLine.transform.GetChild(i);
            if (t.name.Contains(lineName))
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Opens only when the main role's item manager finds item 231016; otherwise it shows a message
    /// and returns.
    /// </summary>
    public static void Show()
    {
        if (PokeMon.WorldProxy.instance.mainRole.itemMgr.FindItem(231016) == null)
        {
            DlgMsg.Show(PokeMon.StrInfo.GetFormatVal("我还没有获得地图，所以现在还没有办法查看"), 5f);
            return;
        }
        DlgUtil.ShowDlg("Dlg/DlgWorldMap");
    }
}
