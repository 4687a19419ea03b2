/*
 * On click, sends an "unlock" GM command to the server; if a main role exists, it also shows that
 * role's lock and movement state in a dialog and reports the same text, with the role's data, as a
 * "bug" message.
 */
using UnityEngine;

public class BtnUnlock : MonoBehaviour {

    public UIButton btnUnlock;

    void Start()
    {
        transform.localScale = DlgUtil.dlgScale;
        btnUnlock.onClick.Add(new EventDelegate(OnBtnUnlock));
        GetComponentInChildren<UILabel>().text = string.Empty;
    }
	void OnBtnUnlock()
    {
        LitJson.JsonData js = new LitJson.JsonData();
        js["cmd"] = "unlock";
        PokeMon.WorldProxy.instance.SendDataToServer("GmCmd", js);
        PokeMon.RoleProxy roleProxy = PokeMon.WorldProxy.instance.mainRole;
        // Without a main role, only the unlock command is sent and nothing is shown or reported.
        if (roleProxy != null)
        {
            string msg = "lock=" + roleProxy.lockByScript;
            msg += "\n";
            msg += "moveBy=" + roleProxy.moveCtrlBy;
            msg += "\n";
            msg += "moveAct=" + roleProxy.move.moveAct;
            msg += "\n";
            msg += "state=" + roleProxy.stateInMap;

            DlgMsg.Show(PokeMon.StrInfo.GetFormatVal(msg),10);
            LitJson.JsonData json = new LitJson.JsonData();
            json["type"] = "lock";
            json["role"] = roleProxy.ToJsonData();
            // This is the raw text, not the formatted string shown in the dialog.
            json["msg"] = msg;
            PokeMon.WorldProxy.instance.SendDataToServer("bug",json);

        }
    }
}
