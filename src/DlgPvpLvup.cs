/*
 * Announces a PvP level-up from a server JSON message and, when the background is tapped, sends
 * the same message back to open that level's reward box before closing.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpLvup : MonoBehaviour
{
    public UILabel labLvOld;

    public UILabel labLvNew;

    public UISprite sprBox;

    public UIButton btnBg;

    private JsonData json;

    private void Start()
    {
        int newLv = (int)json["lv"];
        labLvNew.text = "Lv." + newLv;
        // The old level is assumed to be one below the new one, so lv 7 shows Lv.6 and Lv.7.
        labLvOld.text = "Lv." + (newLv - 1);
        PvpExpInfo info = PvpExpInfo.GetInfo(newLv);
        sprBox.spriteName = "chest" + info.box;
        btnBg.onClick.Add(new EventDelegate(OnBtnClose));
    }

    private void OnBtnClose()
    {
        WorldProxy.instance.SendDataToServer("OpenPvpLvUpBox", json);
        Object.Destroy(base.gameObject);
    }

    private void Update()
    {
    }

    public static void Show(JsonData json)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvpLevelUp");
        go.GetComponent<DlgPvpLvup>().json = json;
    }
}
