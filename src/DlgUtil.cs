/*
 * Root object for all dialogs and a set of static helpers reached through the cs instance set in
 * Awake. Awake derives a uniform UI scale from a 720x1280 reference and a background scale. Start
 * turns the screen edges into UI-unit positions. Dialogs are instantiated from Resources as
 * children of this object and named by their resource path, and the depth helpers shift NGUI panel
 * depths.
 */
using UnityEngine;

public class DlgUtil : MonoBehaviour
{
    static DlgUtil cs = null;

    public static Vector3 dlgScale = Vector3.one;
    public static Vector3 bgScale = Vector3.one;
    public static float screenScale = 1.0f;

    /////////////////////////
    public static Vector3 screenTop;
    public static Vector3 screenLeft;
    public static Vector3 screenBottom;
    public static Vector3 screenLeftTop;
    public static Vector3 screenRight;
    public static Vector3 screenRightTop;
    public static Vector3 screenRightBottom;
    public static Vector3 screenLeftBottom;
    /////////////////////////

    void Awake()
    {
        cs = this;
        // Fits the reference inside the screen, e.g. 1080x1920 gives min(1.5, 1.5) = 1.5 and
        // 1080x1800 gives min(1.5, 1.40625) = 1.40625.
        screenScale = Mathf.Min(Screen.width / 720.0f, Screen.height / 1280.0f);
        dlgScale = new Vector3(screenScale, screenScale, screenScale);

        // Covers the screen using an 800-wide reference, then divides by screenScale because
        // backgrounds sit under the already scaled root. At 1080x1920 this is max(1.35, 1.5) / 1.5
        // = 1.
        float bgX = Mathf.Max(Screen.width / 800.0f, Screen.height / 1280.0f);
        bgX /= screenScale;
        bgScale = new Vector3(bgX, bgX, bgX);

        this.transform.localScale = dlgScale;

        if (Application.isEditor)
        {
            Debug.Log("dlgScale=" + dlgScale);
        }
    }

    void Start()
    {
        // Half the screen in UI units: at 1080x1920 with scale 1.5, top is 640 and right is 360.
        float uiTopHeight = Screen.height / (2 * screenScale);
        float uiBottomHeight = -uiTopHeight;
        float uiRightWidth = Screen.width / (2 * screenScale);
        float uiLeftWidth = -uiRightWidth;

        screenTop = new Vector3(0, uiTopHeight);
        screenBottom = new Vector3(0, uiBottomHeight);
        screenLeft = new Vector3(uiLeftWidth, 0);
        screenRight = new Vector3(uiRightWidth, 0);
        screenRightBottom = new Vector3(uiRightWidth, uiBottomHeight);
        screenRightTop = new Vector3(uiRightWidth, uiTopHeight);
        screenLeftTop = new Vector3(uiLeftWidth, uiTopHeight);
        screenLeftBottom = new Vector3(uiLeftWidth, uiBottomHeight);
    }

    void Update()
    {

    }

    GameObject ShowDlgPrefab(string strRes, bool bPlayOpenDlgSnd)
    {
        GameObject prefab = Resources.Load(strRes) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("resources.load [" + strRes + "] failed");
        }

        GameObject instantiateObj = Instantiate(prefab) as GameObject;
        instantiateObj.transform.parent = this.transform;
        instantiateObj.transform.localScale = Vector3.one;
        instantiateObj.transform.localPosition = Vector3.zero;
        // Named by resource path so the Find-based helpers can look dialogs up by the same string.
        instantiateObj.name = strRes;

        //界面声音
        if (bPlayOpenDlgSnd) ResMgr.PlaySndForCond("打开界面");
        return instantiateObj;
    }

    public static void RefreshDlg(string strRes)
    {
        GameObject go = GameObject.Find(strRes);
        if (go != null)
        {
            // Dialogs without a Refresh method are skipped without error.
            go.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 删除子对象
    /// </summary>
    void DestroyAllChildren()
    {
        // Destroy takes effect at the end of the frame, so the child count and indices stay stable
        // during this loop.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Destroy(this.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Uses cs, so the DlgUtil object must have run Awake first.
    /// </summary>
    static public GameObject ShowDlg(string strRes, bool playOpenDlgSnd = true)
    {
        return cs.ShowDlgPrefab(strRes, playOpenDlgSnd);
    }

    static public void HideDlg(string dlgName)
    {
        GameObject go = GameObject.Find(dlgName);
        if (go != null)
        {
            Destroy(go);
        }
    }

    static public void HideAllDlg()
    {
        cs.DestroyAllChildren();
    }

    static public void SetWidthToScreenWidth(UIWidget spr)
    {
        // Converts screen pixels to UI units, e.g. 1080 px at scale 1.5 gives width 720.
        spr.width = System.Convert.ToInt32(Screen.width / dlgScale.x);
    }

    static public int DlgCount()
    {
        return cs.transform.childCount;
    }

    static public void OnDlgChatShow(bool bShow)
    {
        for (int i = 0; i < cs.transform.childCount; i++)
        {
            Transform trans = cs.transform.GetChild(i);
            UIPanel panel = trans.GetComponent<UIPanel>();
            if (panel != null && panel.depth < 230/*role_name depth*/ && panel.depth != 31 /*bgtouch*/)
                panel.gameObject.SetActive(!bShow);
        }
    }

    static public void DeltaPanelDepth(GameObject go, int delta)
    {
        var panels = go.GetComponentsInChildren<UIPanel>();
        foreach (var panel in panels)
        {
            panel.depth += delta;
        }
    }

    /// <summary>
    /// Walks up from go to the nearest ancestor with a UIPanel and returns its depth.
    /// </summary>
    static public int GetGameObjectDepth(GameObject go)
    {
        var trans = go.transform;
        var panel = trans.GetComponent<UIPanel>();
        while (panel == null)
        {
            trans = trans.parent;
            panel = trans.GetComponent<UIPanel>();
        }

        return panel.depth;
    }

    /// <summary>
    /// Lifts every panel in dlg so its root panel ends delta above go's panel. With go at 50, dlg
    /// at 20 and delta 10, 40 is added, the dlg panel becomes 60, and inner panels keep their
    /// offsets.
    /// </summary>
    static public void SetDlgDepthOnGameObject(GameObject dlg, GameObject go, int delta = 10)
    {
        var depth = GetGameObjectDepth(go);
        var dlgDepth = GetGameObjectDepth(dlg);

        delta += depth - dlgDepth;

        var panels = dlg.GetComponentsInChildren<UIPanel>();
        foreach (var panel in panels)
        {
            panel.depth += delta;
        }
    }
}
