/*
 * Shows a status panel for one fighter in a battle. Show opens the dialog under the fight monitor
 * and calls SetFighter, which stores the fighter and fills the icon, level, HP and EXP bars,
 * types, special state, stat-stage arrows and buff labels. Start wires tap handlers on the buff,
 * item and special-attribute labels, and these read the stored fighter to open
 * DlgFighterBuffDetail. Exact HP, the held item and the special attribute are shown only when the
 * fighter is on the monitored side.
 */
using UnityEngine;

// 查看战斗角色状态界面
public class DlgFighterState : MonoBehaviour {

  public UISprite		sprPetIcon;
  public UIProgressBar	barHp;
  public UIProgressBar	barExp;
  public UILabel		labName;
  public UILabel		labLevel;

  public UILabel		labHp;
  public UILabel		labHpMax;

  public UISprite		sprSex;

  public UILabel[]		labState;
  public UILabel[]		labBuff;
  public UILabel		labSpecState;
  public UISprite		sprSpecState;
  public UISprite		sprAttr0;
  public UISprite		sprAttr1;
  public UILabel		labAttr0;
  public UILabel		labAttr1;


  public UILabel		labSpecAttr;

  public UILabel		labItem;

  public UIButton 		btnBack;

  /// <summary>
  /// Set by SetFighter and read by every tap handler below.
  /// </summary>
  PokeMon.FighterProxy myFighter; // 此战斗角色
  // Use this for initialization
  void Start () {
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    foreach(UILabel lab in labBuff)
    {
      UIButton btn = lab.GetComponentInChildren<UIButton>(true);
      btn.onClick.Add(new EventDelegate(OnBuffDetail));
    }
    labItem.GetComponentInChildren<UIButton>(true).onClick.Add(new EventDelegate(OnBtnItemTip));
    labSpecAttr.GetComponentInChildren<UIButton>(true).onClick.Add(new EventDelegate(OnBtnSpecAttrTip));
  } 

  // 显示道具
  void OnBtnItemTip()
  {
    DlgFighterBuffDetail.Show(myFighter.curPet.itemName, myFighter.curPet.itemInfo.GetDesc());
  }

  // 显示特性
  void OnBtnSpecAttrTip()
  {
    DlgFighterBuffDetail.Show(myFighter.CurSpecAttrName, PokeMon.SpecAttrInfo.GetInfo(myFighter.GetCurSpecAttr()).GetDesc());
  }

  // 显示持续状态详细信息
  void OnBuffDetail()
  {
    // The buff id comes from the button's name, which SetFighter sets to the buff id. A name that
    // is not a number makes Convert.ToInt32 throw.
    int id = System.Convert.ToInt32(UIButton.current.name);
    PokeMon.BuffInfo info = PokeMon.BuffInfo.GetInfo(id);
    string desc = PokeMon.StrInfo.GetFormatVal(info.GetDesc());
    // For these two buffs the description is a format string, filled with the name of the skill
    // stored under "sk" in this fighter's matching buff.
    if (id == (int)PokeMon.BuffState.BuffRecoverNewSymptom || id == (int)PokeMon.BuffState.BuffRecoverCantUse)
    {
      PokeMon.BuffData curData = myFighter.myFight.FindBuff(id, myFighter.myPos);
      int skillId = curData.propMgr.GetPropInt("sk");
      desc = string.Format(PokeMon.StrInfo.GetFormatVal(info.GetDesc()), PokeMon.SkillInfo.GetInfo(skillId).GetName());
    }
    DlgFighterBuffDetail.Show(info.GetName(), desc);
  }

  void OnBtnBack()
  {
    Destroy(gameObject);
    ResMgr.PlaySndForCond("关闭界面");
  }
	
	// Update is called once per frame
	void Update () {
	}

  void SetFighter(PokeMon.FighterProxy fighter)
  {
    myFighter = fighter;
    PetDetail.SetPetIcon(myFighter.curPet, sprPetIcon, 80f);
    labName.text = myFighter.curPet.GetName();
    // Levels above 100 are hidden as "???".
    labLevel.text = myFighter.curPet.lv > 100 ? "???" : myFighter.curPet.lv.ToString();
    sprSex.spriteName = PetDetail.petSexSprite[myFighter.curPet.sex];
    // Multiplying by 1.0f forces float division. For example, hp 30 of 120 gives 0.25, which is
    // red (at most 0.25); up to 0.5 is yellow and above that is green.
    barHp.value = myFighter.curPet.hp * 1.0f / myFighter.GetHpMax();
    if (barHp.value <= 0.25f)
      barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_red";
    else if (barHp.value <= 0.5f)
      barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_yellow";
    else
      barHp.foregroundWidget.GetComponent<UISprite>().spriteName = "fight_blood_green";

    barExp.value = myFighter.curPet.exp * 1.0f / myFighter.curPet.GetExpLevelUp();

    // For fighters not on the monitored side the numbers are blanked, but the bar still shows the
    // ratio.
    if (myFighter.mySide != myFighter.myFight.monitorFightSide)
    {
      labHp.text = string.Empty;
      labHpMax.text = string.Empty;
    }
    else
    {
      labHp.text = myFighter.curPet.hp.ToString();
      labHpMax.text = "/" +  myFighter.GetHpMax().ToString();
    }

    labAttr0.text = PokeMon.AttrInfo.GetInfo(myFighter.attr0).GetName();
    // A zero second type leaves its label empty. Sprite names are still built with two-digit
    // padding, so attr0 5 gives "attr05-1" and attr1 0 gives "attr00-1".
    labAttr1.text = myFighter.attr1 > 0 ? PokeMon.AttrInfo.GetInfo(myFighter.attr1).GetName() : string.Empty;
    sprAttr0.spriteName = "attr" + myFighter.attr0.ToString("D2") + "-1";
    sprAttr1.spriteName = "attr" + myFighter.attr1.ToString("D2") + "-1";

    labSpecState.text = string.Empty;
    sprSpecState.spriteName = string.Empty;
  
    PetDetail.SetPetState(fighter.curPet, sprSpecState, labSpecState, true);

    // The panel flashes only while the pet's yc is positive.
    this.GetComponent<FlashContainer>().Flash(fighter.curPet.yc > 0);
    // The special attribute is shown only for the monitored side. The item is shown only when it
    // is also on that side and item is above zero.
    labSpecAttr.gameObject.SetActive(fighter.myFight.monitorFightSide == fighter.mySide);
    labSpecAttr.text = myFighter.CurSpecAttrName;

    if (myFighter.curPet.item > 0 && fighter.myFight.monitorFightSide == fighter.mySide)
    {
      labItem.gameObject.SetActive(true);
      labItem.text = myFighter.curPet.itemName;
    }
    else
    {
      labItem.gameObject.SetActive(false);
    }

    // Covers seven stats with six arrow slots each. A stage of +2 puts up arrows in slots 0–1 and
    // clears slots 2–5, while -3 puts down arrows in slots 0–2. Stages past ±6 simply fill all six
    // slots.
    for(int i = 0; i < 7; i++)
    {
      for(int j = 0; j < 6; j++)
      {
        if (myFighter.stat_level[i] > 0 && Mathf.Abs(myFighter.stat_level[i]) > j)
        {
          labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = "fight_sprit_arrow_up";
        }
        else if (myFighter.stat_level[i] < 0 && Mathf.Abs(myFighter.stat_level[i]) > j)
        {
          labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = "fight_sprit_arrow_down";
        }
        else
        {
          labState[i].transform.GetChild(j).GetChild(0).GetComponent<UISprite>().spriteName = string.Empty;
        }
      }
    }

    // lCnt counts filled labels. A buff gets a label only if its id is above BUFF_END, it is valid
    // for this fighter and its info has visible > 0, taken in buffTable order.
    int lCnt = 0;
    foreach(PokeMon.BuffData buffData in myFighter.myFight.buffTable)
    {
      if (buffData.buffId > (int)PokeMon.BuffState.BUFF_END && myFighter.BuffValid(buffData))
      {
        PokeMon.BuffInfo info = PokeMon.BuffInfo.GetInfo(buffData.buffId);
        if (info.visible <= 0) continue;
        labBuff[lCnt].gameObject.SetActive(true);
        labBuff[lCnt].text = info.GetName();
        UILabel clientShow = labBuff[lCnt].transform.Find("Label").GetComponent<UILabel>();
        clientShow.text = buffData.clientShow;
        UIButton btn = labBuff[lCnt].GetComponentInChildren<UIButton>();
        // Naming the button with the buff id is how OnBuffDetail learns which buff was tapped.
        btn.gameObject.name = buffData.buffId.ToString();
        ++lCnt;
        // Stops when every label is used, so any further buffs are not listed.
        if (lCnt >= labBuff.Length) break; 
      }
    }
    // Hides the unused labels; for example, two buffs with five labels hides labels 2–4.
    for(int i = lCnt; i < labBuff.Length; i++)
    {
      labBuff[i].gameObject.SetActive(false);
    }
  }

  static public void Show(PokeMon.FighterProxy fighter)
  {
    GameObject dlg = DlgUtil.ShowDlg("Dlg/Fight/DlgFighterState", true);
    dlg.transform.parent = FightMonitor.cs.transform;
    // SetFighter runs in the same call that opens the dialog, so myFighter is set before any tap
    // can reach the handlers.
    dlg.GetComponent<DlgFighterState>().SetFighter(fighter);
  }
}
