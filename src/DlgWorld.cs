/*
 * Shows a pannable, zoomable world map that camMap renders into a RenderTexture shown on texMap.
 * Start wires the buttons, turns MapMonitor off and runs ShowWorldMap. ShowWorldMap loads the map
 * prefab from an asset bundle or from Resources, sizes the drag area and the texture, sets the pan
 * limits and places the player marker. Dragging and both zoom buttons go through RecalcMaxPos,
 * which rebuilds the limits from curScale and clamps the map position with FixedX and FixedY. A
 * tap is converted to Tiled map coordinates, and the rectangles under it, plus those overlapping
 * them, are passed to DlgWorldMapIntro.Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tiled2Unity;
using PokeMon;
using System;

public class DlgWorld : MonoBehaviour {

    public UIButton btnBack;

    GameObject goWorldMap;

    public UITexture texMap;
    public Camera camMap;

    public UIEventTrigger dragObj;
    
    int mapWidth = 0;
    int mapHeight = 0;

    /// <summary>
    /// Pan limits for the map's local position, rebuilt by RecalcMaxPos and applied through FixedX
    /// and FixedY.
    /// </summary>
    int maxX = 0;
    int minX = 0;

    int maxY = 0;
    int minY = 0;

    public UIButton btnMyPos;
    public UIButton btnBig;
    public UIButton btnSmall;
    public GameObject objSelf;

    public GameObject goLocation;

    float curScale = 1f;
    /// <summary>
    /// Rectangle name to point at; Show stores it through SetLocation, and ShowWorldMap reads it
    /// once the map is built.
    /// </summary>
    string location;
    /// <summary>
    /// Render texture size relative to the 720 by 1280 reference size, never below 1.
    /// </summary>
    float camRate = 1f;
    RenderTexture rt;
    // Use this for initialization
    void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        goLocation.SetActive(false);

        StartCoroutine(ShowWorldMap());

        MapMonitor.EnableMap(false);

        btnMyPos.onClick.Add(new EventDelegate(OnBtnMyPos));
        btnBig.onClick.Add(new EventDelegate(OnBtnBig));
        btnSmall.onClick.Add(new EventDelegate(OnBtnSmall));

        dragObj.onClick.Add(new EventDelegate(OnTap));
        dragObj.onDrag.Add(new EventDelegate(OnMapDrag));
    }

    /// <summary>
    /// Moves objSelf to the centre of the rectangle whose GameObject name is the current map's
    /// wname, then centres the view there; Tiled y grows downward, so y is negated. A rectangle at
    /// (100, 200) sized (40, 60) gives centre (120, -230), so at scale 1 the map goes to (-120,
    /// 230), which the limits for a large map clamp to (-360, 640).
    /// </summary>
    void OnBtnMyPos() {
        if (goWorldMap == null) {
            return;
        }
        string loc = WorldProxy.instance.curMap.info.wname;
        GameObject target = GameObject.Find(loc);
        if (target != null) {
            RectangleObject rect = target.GetComponent<RectangleObject>();
            objSelf.transform.localPosition = new Vector3(rect.TmxPosition.x + rect.TmxSize.x / 2f, -rect.TmxPosition.y - rect.TmxSize.y / 2f);
            goWorldMap.transform.localPosition = new Vector3(FixedX(-objSelf.transform.localPosition.x * curScale), FixedY(-objSelf.transform.localPosition.y * curScale));
        }
    }

    float FixedX(float x) {
        if (x > maxX) {
            return maxX;
        }
        if (x < minX) {
            return minX;
        }
        return x;
    }

    float FixedY(float y) {
        if (y > maxY) {
            return maxY;
        }
        if (y < minY) {
            return minY;
        }
        return y;
    }

    /// <summary>
    /// Zooms in by 0.2, up to 2. Multiplying by the scale ratio keeps the map point at the parent's
    /// origin fixed: going from 1.0 to 1.2, (-500, 800) becomes (-600, 960) before RecalcMaxPos
    /// clamps it.
    /// </summary>
    void OnBtnBig() {
        float lastScale= curScale;
        curScale += 0.2f;
        if (curScale > 2f) {
            curScale = 2f;
        }
        goWorldMap.transform.localPosition *= curScale/lastScale;
        RecalcMaxPos(Vector2.zero);
    }

    /// <summary>
    /// Rebuilds the limits, then adds move to the position, clamps it and applies curScale. x runs
    /// from -(scaled width - 360) to -360 and y from 640 to scaled height - 640; a 2000-pixel-wide
    /// map at scale 1.2 gives minX -2040.
    /// </summary>
    void RecalcMaxPos(Vector2 move) {
        minX = -Convert.ToInt32(mapWidth * curScale - 720 / 2);
        maxX = -720 / 2;
        maxY = Convert.ToInt32(mapHeight * curScale - 1280 / 2);
        minY = 1280 / 2;
        goWorldMap.transform.localPosition = new Vector3(FixedX(goWorldMap.transform.localPosition.x+move.x),FixedY(goWorldMap.transform.localPosition.y+move.y), 0f);
        goWorldMap.transform.localScale = new Vector3(curScale, curScale, curScale);
    }

    /// <summary>
    /// Zooms out by 0.2, down to 0.4, rescaling the position the same way as OnBtnBig.
    /// </summary>
    void OnBtnSmall() {
        float lastScale = curScale;
        curScale -= 0.2f;
        if(curScale<0.4f){
            curScale=0.4f;
        }
        goWorldMap.transform.localPosition *= curScale/lastScale;
        RecalcMaxPos(Vector2.zero);
    }

    IEnumerator ShowWorldMap(){
        // The zoom buttons use goWorldMap without a null check, so they stay hidden until the map
        // exists.
        btnBig.gameObject.SetActive(false);
        btnSmall.gameObject.SetActive(false);
        btnMyPos.gameObject.SetActive(false);

        // A 1080 by 2400 screen gives 720 * 2400 / (1080 * 1280) = 1.25 and a 900 by 1600 texture;
        // wider screens clamp to 1 and get 720 by 1280.
        camRate = 720f * Screen.height / (Screen.width * 1280);
        camRate = Mathf.Max(1f, camRate);

        if (ResMgr.cs.AssetBundleNeedPrepare("map/worldmap"))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("map/worldmap"));
        }

        AssetBundle ab = ResMgr.cs.LoadAssetBundle("map/worldmap");
        GameObject prefab = null;
        if (ab != null)
        {
            prefab = ab.LoadAsset < GameObject>("worldmap");
        }

        // If the bundle or its asset is missing, the prefab comes from Resources instead.
        if (prefab == null)
        {
            prefab = Resources.Load("worldmap") as GameObject;
        }
        if(prefab!=null){
            goWorldMap=GameObject.Instantiate(prefab) as GameObject;
            if (ab != null)
            {
                ab.Unload(false);
            }
            goWorldMap.transform.parent = dragObj.transform;
            goWorldMap.transform.localScale = Vector3.one;
            goWorldMap.transform.localPosition = Vector3.zero;
            
            mapWidth = goWorldMap.GetComponent<TiledMap>().MapWidthInPixels;
            mapHeight = goWorldMap.GetComponent<TiledMap>().MapHeightInPixels;

            Debug.Log("max " + maxX + "," + maxY);

            dragObj.GetComponent<UIWidget>().width = mapWidth;
            dragObj.GetComponent<UIWidget>().height = mapHeight;

            Debug.Log("rt size =" + Convert.ToInt32(720 * camRate) + "," + Convert.ToInt32(1280 * camRate));

            rt = new RenderTexture(Convert.ToInt32(720 * camRate), Convert.ToInt32(1280 * camRate), 32);
            camMap.targetTexture = rt;
            texMap.mainTexture = rt;
            texMap.width = rt.width;
            texMap.height = rt.height;

            // The limits must be set before OnBtnMyPos and Locate clamp against them.
            RecalcMaxPos(Vector2.zero);

            objSelf.transform.parent = goWorldMap.transform;

            GameObject goRoleInMap = GameObject.Instantiate(Resources.Load("prefab/roleInMap")) as GameObject;
            goRoleInMap.transform.parent = objSelf.transform;
            goRoleInMap.transform.localPosition = new Vector3(0f, -10f);
            goRoleInMap.transform.localScale = Vector3.one;
            // RoleAni on the marker receives a separate RoleProxy that copies the main role's
            // position and look and has a downward move state; RoleMonitor and EntityMoveMonitor
            // are removed from the marker first.
            RoleProxy role = new RoleProxy();
            role.pos = WorldProxy.instance.mainRole.pos;
            role.move = new EntityMoveData();
            role.move.gridNext = role.pos.grid.GetPosAt(EDir.Down, 1);
            role.move.faceDir = 2;
            role.move.moving = true;
            role.move.moveSpeed = 100;
            role.move.moveAct = 0;
            role.visual = WorldProxy.instance.mainRole.visual;

            GameObject.Destroy(goRoleInMap.GetComponent<RoleMonitor>());
            GameObject.Destroy(goRoleInMap.GetComponent<EntityMoveMonitor>());

            goRoleInMap.GetComponent<RoleAni>().SetRoleEntity(role);
            OnBtnMyPos();

            // Runs after OnBtnMyPos, so a requested location replaces the centring on the player.
            if(!string.IsNullOrEmpty(location)){
                Locate(location);
            }

            btnBig.gameObject.SetActive(true);
            btnSmall.gameObject.SetActive(true);
            btnMyPos.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows goLocation 3 units right of the named rectangle's centre and centres the view there as
    /// OnBtnMyPos does; an unknown name changes nothing.
    /// </summary>
    void Locate(string wname) {
        if (goWorldMap == null) {
            return;
        }

        GameObject target = GameObject.Find(wname);
        Debug.Log("wname=" + wname);
        if (target != null)
        {
            RectangleObject rect = target.GetComponent<RectangleObject>();
            Debug.Log("rect pos=" + rect.TmxPosition);
            Vector3 pos = new Vector3(rect.TmxPosition.x + rect.TmxSize.x / 2f, -rect.TmxPosition.y - rect.TmxSize.y / 2f);

            goLocation.SetActive(true);
            goLocation.transform.parent = goWorldMap.transform;
            goLocation.transform.localScale = Vector3.one;
            goLocation.transform.localPosition = pos+new Vector3(3f,0f);

            goWorldMap.transform.localPosition = new Vector3(FixedX(-pos.x * curScale), FixedY(-pos.y * curScale));
        }
    }

    void OnMapDrag()
    {
        if (goWorldMap == null)
        {
            return;
        }

        // Dividing by the dialog scale turns the touch delta from screen pixels into UI units.
        Vector2 move = UICamera.currentTouch.delta / DlgUtil.dlgScale.x;

        RecalcMaxPos(move);

    }

    void OnTap() {
        if (goWorldMap == null)
        {
            return;
        }

        // Screen pixels are moved to a centre origin with y pointing down, divided by the dialog
        // scale, offset by the map position and divided by the zoom. On a 1080 by 1920 screen with
        // dialog scale 1.5, the map at (-360, 640) and scale 1, a touch at (540, 960) becomes (0,
        // 0) and then the Tiled point (360, 640).
        Vector2 pos = UICamera.currentTouch.pos;
        pos =new Vector2( pos.x - Screen.width/2, Screen.height / 2 - pos.y);
        pos /= DlgUtil.dlgScale.x;
        pos.x = pos.x - goWorldMap.transform.localPosition.x;
        pos.y = pos.y + goWorldMap.transform.localPosition.y;
        pos /= goWorldMap.transform.localScale.x;

        List<RectangleObject> tapList = new List<RectangleObject>();
        RectangleObject[] rects = goWorldMap.GetComponentsInChildren<RectangleObject>();
        foreach (RectangleObject r in rects)
        {
            if (PosInRect(pos, r))
            {
                Debug.Log("touch rect "+r.gameObject.name);
                tapList.Add(r);
            }
        }

        // Rectangles that overlap any tapped one join the list; one that overlaps several appears
        // in overlapList more than once, and the loop below adds it only once.
        List<RectangleObject> overlapList = new List<RectangleObject>();
        foreach (RectangleObject r in rects)
        {
            if (tapList.Contains(r))
            {
                continue;
            }
            foreach (RectangleObject t in tapList)
            {
                if (RectOverlap(t, r))
                {
                    overlapList.Add(r);
                }
            }
        }

        foreach (RectangleObject overlap in overlapList)
        {
            if (!tapList.Contains(overlap))
            {
                tapList.Add(overlap);
            }
        }

        DlgWorldMapIntro.Show(tapList);

    }
    
    bool PosInRect(Vector2 pos, RectangleObject rect)
    {
        // Inclusive bounds in Tiled coordinates, with y growing downward.
        if (pos.x >= rect.TmxPosition.x &&
            pos.y >= rect.TmxPosition.y &&
            pos.x <= rect.TmxPosition.x + rect.TmxSize.x &&
            pos.y <= rect.TmxPosition.y + rect.TmxSize.y)
        {
            return true;
        }
        return false;
    }

    bool RectOverlap(RectangleObject r1, RectangleObject r2)
    {
        // Edges that only touch count as overlapping.
        return !(r1.TmxPosition.x + r1.TmxSize.x < r2.TmxPosition.x || r1.TmxPosition.y > r2.TmxPosition.y + r2.TmxSize.y || r2.TmxPosition.x + r2.TmxSize.x < r1.TmxPosition.x || r2.TmxPosition.y > r1.TmxPosition.y + r1.TmxSize.y);
    }
    
    void OnBtnBack() {
        GameObject.Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnDestroy()
    {
        // Undoes Start's MapMonitor change and frees the render texture.
        MapMonitor.EnableMap(true);
        if (rt != null)
        {
            rt.Release();
            Destroy(rt);
            rt = null;
        }
    }
    
	// Update is called once per frame
	void Update () {
	
	}

    void SetLocation(string loc) {
        location = loc;
    }

    public static void Show(string location=null) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgWorld");
        go.GetComponent<DlgWorld>().SetLocation(location);
    }
}
