/*
 * Asks the player to confirm giving up the battle. Confirming builds a surrender FightAction,
 * sends it through UIFight.cs and closes the dialog; declining only closes it. Show parents the
 * dialog under FightMonitor.cs's transform.
 */
using UnityEngine;

// 战斗投降界面
public class DlgFightSurrender : MonoBehaviour {

  public UILabel		labSurrender;

  public UIButton 		btnSurrender;
  public UIButton 		btnNo;

  // Use this for initialization
  void Start () {
    btnSurrender.onClick.Add(new EventDelegate(OnBtnSurrender));
    btnNo.onClick.Add(new EventDelegate(OnBtnNo));

    labSurrender.text = PokeMon.StrInfo.GetFormatVal("要放弃对战，\n直接投降吗？");
  }

  void OnBtnSurrender() // 投降
  {
    PokeMon.FightAction fightAction = new PokeMon.FightAction();
    fightAction.action = (int)PokeMon.FightActionType.FA_SURRENDER;
    // The surrender action is sent with an empty "s" entry in its json payload.
    fightAction.json["s"] = string.Empty;
    UIFight.cs.SendFightAction(fightAction);
    Destroy(this.gameObject);
  }

  void OnBtnNo()
  {
    Destroy(this.gameObject);
  }
	
	// Update is called once per frame
	void Update () {
	}

  // 显示投降界面
  static public void Show()
  {
    GameObject dlg = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_Surrender", true);
    dlg.transform.parent = FightMonitor.cs.transform;
  }
}
