/*
 * PVP main screen: it shows level, experience and two currency amounts, with tabbed pages. It
 * sends state 1 to the server in Start and state 0 on destroy. It refreshes its labels and the
 * fight page on Onpvp, and opens the award dialog on OnBoxAward. Show does nothing while cs is
 * set.
 */
using UnityEngine;
using System;

using PokeMon;

public class DlgPvp : MonitorBase {
  public UILabel labLevel;
  public UILabel labExp;
  public UILabel labGold;
  public UILabel labD;
  public UIButton btnBack;

  public UIToggle[] tabs;

  public GameObject[] pages;

  public static DlgPvp cs;

  void Start() {
    for(int s=0; s<pages.Length; s++) {
      // Only the page at curPage, 2 by default, starts active.
      pages[s].SetActive(s==curPage);
    }
    foreach(UIToggle hlt in tabs) {
      hlt.onChange.Add(new EventDelegate(OnTabChange));
    }      
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));

    pvpData = WorldProxy.instance.mainRole.pvpData;
    RefreshInfo();

    WorldProxy.instance.SendDataToServer("PvpMain","state",1);

    MonitorEvent("BoxAward");
    MonitorEvent("pvp");

    ResMgr.cs.PlayMusicLoop();
  }

  void OnBoxAward(WorldEvent oneEvent) {
    BoxContent box = new BoxContent();
    box.FromJsonData(oneEvent.json);
    DlgBoxAward.Show(box);
  }

  void Onpvp(WorldEvent oneEvent) {
    RefreshInfo();
  }

  public override void OnDestroy() {
    base.OnDestroy();
    // Cleared only when cs holds this instance, so a different instance is not forgotten.
    if(cs==this) {
      cs = null;
    }

    WorldProxy.instance.SendDataToServer("PvpMain","state",0);

    ResMgr.cs.PlayMusicLoop();
  }

  public void RefreshInfo() {
    labLevel.text = pvpData.lv.ToString();
    // Shows current exp over the exp needed to level up, for example 35/100.
    labExp.text = pvpData.exp.ToString() + "/" + 
        PvpExpInfo.GetLevelUpExp(pvpData.lv).ToString();

    labGold.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.P);
    labD.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.BP);

    // The page at index 2 must carry DlgPvp_PageFight.
    DlgPvp_PageFight fp = pages[2].GetComponent<DlgPvp_PageFight>();
    fp.Refresh();
  }
  
  void OnBtnBack() {
    Destroy(gameObject);
  }

  void OnTabChange() {
    if(UIToggle.current.value) {
      // Tab object names are page indices; a tab named "2" selects pages[2].
      int idx = Convert.ToInt32(UIToggle.current.name);
      if(idx!=curPage) {
        pages[curPage].SetActive(false);
        curPage = idx;
        pages[curPage].SetActive(true);
      }
    }    
  }

  void Update() {
  }

  int curPage = 2;

  public static void Show() {
    if(cs!=null)
      return;

    cs = DlgUtil.ShowDlg("Dlg/DlgPvp").GetComponent<DlgPvp>();
  }

  RolePvpData pvpData;
}
