/*
 * Shows an opened box's reward in stages, one stage per tap on the background: first the BP gain,
 * then one cookie entry per tap, then every revealed entry laid out together. Show creates the
 * dialog and assigns the BoxContent before Start runs, and Start reads it. ShowTieZhi removes each
 * entry from box.cookies as it reveals it, so the remaining count decides the next stage.
 * bShowTotal marks the final layout, after which one more tap destroys the dialog.
 */
using System.IO;
using System.Collections.Generic;
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgBoxAward: MonoBehaviour
{
    /// <summary>
    /// Indexed by CookieInfo.color in ShowTieZhi, so colors must fall in 0 to 3.
    /// </summary>
    public static string[] colorName = new string[] { "普通", "优质", "精良", "史诗" };

    BoxContent box;

    public UIButton btnBg;
    public UISprite sprBox;
    public UISprite sprBp;
    public UISprite sprTieZhi;
    public UISprite sprFrame;
    public UIProgressBar bar;
    public UILabel labBarVal;
    public UILabel labTieZhiCnt;
    public UILabel labTieZhiName;
    public UILabel labTieZhiColor;
    public UILabel labTieZhiLv;
    public UILabel labBpCnt;
    public UILabel labMyBp;
    public UILabel labCntInRedTip;
    public UILabel labBpInBox;
    public UIScrollView listItem;

    RolePvpData pvpData;

    // Use this for initialization
    void Start()
    {
        pvpData = WorldProxy.instance.mainRole.pvpData;

        btnBg.onClick.Add(new EventDelegate(OnBtnBg));
        listItem.gameObject.SetActive(false);
        sprTieZhi.gameObject.SetActive(false);

        sprBox.spriteName = "chest" + PvpBoxInfo.GetInfo(box.box).color;
        labBarVal.transform.parent.gameObject.SetActive(false);

        ShowBp();
    }

    /// <summary>
    /// While cookies remain, each tap reveals the next one. Once none are left, the first tap moves
    /// the box up and schedules ShowList, and the following tap closes the dialog. A box with no
    /// cookies goes straight to the layout on its first tap.
    /// </summary>
    void OnBtnBg()
    {
        if (box.cookies.Count > 0)
        {
            sprBp.gameObject.SetActive(false);
            sprTieZhi.gameObject.SetActive(true);
            ShowTieZhi();
            return;
        }

        if (bShowTotal)
        {
            Destroy(gameObject);
            return;
        }

        bShowTotal = true;
        sprTieZhi.gameObject.SetActive(false);
        TweenPosition.Begin(sprBox.gameObject, 0.3f, new Vector3(0, 200, 0));
        // ShowList runs 0.25 s later, while the 0.3 s box tween is near its end.
        Invoke("ShowList", 0.25f);
    }

    bool bShowTotal = false;

    void ShowBp()
    {
        sprBp.gameObject.SetActive(true);
        labBpCnt.text = "+" + box.bp;
        labMyBp.text = WorldProxy.instance.mainRole.itemMgr.BP.ToString();
        labCntInRedTip.text = box.cookies.Count.ToString();
    }

    /// <summary>
    /// Handles only the first entry of box.cookies. It fills the large preview, adds a matching
    /// item under listItem for the final layout, then removes the entry. The break right after
    /// Remove is needed because advancing a foreach over a modified Dictionary throws.
    /// </summary>
    void ShowTieZhi()
    {
        foreach (KeyValuePair<int, int> kvp in box.cookies)
        {
            TieZhiInBox.SetTieZhi(kvp.Key, kvp.Value, sprTieZhi, sprFrame, labTieZhiCnt);

            RoleCookie oneCookie = WorldProxy.instance.mainRole.cookieMgr.FindById(kvp.Key);

            Debug.Log("tiezhi " + kvp.Key + ", cnt " + kvp.Value);
            TieZhiInBox.Create(listItem.transform, kvp.Key, kvp.Value);

            // The key packs two numbers: key 305 splits into 3 and 5.
            CookieInfo info = CookieInfo.GetInfo(kvp.Key / 100, kvp.Key % 100);

            labTieZhiName.text = info.GetName();
            labTieZhiColor.text = StrInfo.GetFormatVal(colorName[info.color]);
            labTieZhiLv.text = StrInfo.Format("当前总数：{0}", oneCookie.dt);

            box.cookies.Remove(kvp.Key);
            labCntInRedTip.text = box.cookies.Count.ToString();

            break;
        }
    }

    /// <summary>
    /// Hand-placed positions for up to eight items, 240 units apart, or 180 for seven or eight. For
    /// total 5 and idx 3, the item is in the lower row at x = -240 + 240 * 1 = 0, y = -120. Any
    /// other total, including 0 or above 8, gets the origin.
    /// </summary>
    Vector3 GetListItemPos(int idx, int total)
    {
        if (total == 1)
            return Vector3.zero;

        if (total == 2)
            return new Vector3(-120 + 240 * idx, 0, 0);

        if (total == 3)
            return new Vector3(-240 +  240 * idx, 0, 0);

        if (total == 4)
            return new Vector3(-120 + 240 * (idx % 2), 120 - 240 * (idx / 2), 0);

        if (total == 5)
        {
            if (idx < 2)
                return new Vector3(-120 + 240 * idx, 120, 0);
            else
                return new Vector3(-240 + 240 * (idx - 2), -120, 0);
        }

        if (total == 6)
            return new Vector3(-240 + 240 * (idx % 3), 120 - 240 * (idx / 3), 0);

        if (total == 7)
        {
            if (idx < 3)
                return new Vector3(-240 + 240 * idx, 90, 0);
            else
                return new Vector3(-270 + 180 * (idx - 3), -90, 0);
        }

        if (total == 8)
            return new Vector3(-270 + 180 * (idx % 4), 90 - 180 * (idx / 4), 0);

        return Vector3.zero;
    }

    void ShowList()
    {
        Vector3[] scaleArray = new Vector3[]
        {
            Vector3.one,
            Vector3.one,
            Vector3.one,
            Vector3.one,
            Vector3.one,
            Vector3.one,
            Vector3.one,
            new Vector3(0.8f, 0.8f, 0.8f),
            new Vector3(0.8f, 0.8f, 0.8f),
        };

        labCntInRedTip.transform.parent.gameObject.SetActive(false);
        listItem.gameObject.SetActive(true);

        for (int i = 0; i < listItem.transform.childCount; i++)
        {
            Transform child = listItem.transform.GetChild(i);
            // The scale is indexed by the child count, not by i, so all items share one scale: 1
            // for up to six items, 0.8 for seven or eight.
            child.localScale = scaleArray[listItem.transform.childCount];
            child.localPosition = GetListItemPos(i, listItem.transform.childCount);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitDlg(JsonData json)
    {
        if (null == json)
        {
            return;
        }

        box = new BoxContent();
        box.FromJsonData(JsonMapper.ToObject((string)json["param"]));
    }

    public static void Show(BoxContent boxAward)
    {
        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgBoxAward", true);

        obj.GetComponent<DlgBoxAward>().box = boxAward;
    }
}
