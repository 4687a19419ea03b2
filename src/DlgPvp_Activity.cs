/*
 * Requests the activity list with the current timestamp. On the reply it rebuilds one row per
 * activity whose InLifeDuration is true. The title texture comes from the first row shown, and
 * when no row is shown a no-activity label is displayed instead. OnRoleActivityData makes every
 * row refresh.
 */
using UnityEngine;
using System;
using PokeMon;

public class DlgPvp_Activity : MonitorBase {
  public UIScrollView list;
  public UITexture texTitle;
  public UILabel labNoActivity;

  public UIButton btnInfo;

  void Start() {
    btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
    WorldProxy.instance.SendDataToServer("PvpActivityList", "t", Timer.TimestampNow());
    MonitorEvent("PvpActivityList");

    MonitorEvent("RoleActivityData");
  }

  void OnRoleActivityData(WorldEvent oneEvent) {
    for(int s=0;s<list.transform.childCount;s++) {
      Transform goElem = list.transform.GetChild(s);
      // Unity's SendMessage logs an error when a row has no Refresh receiver.
      goElem.gameObject.SendMessage("Refresh");
    }
  }

  void OnPvpActivityList(WorldEvent oneEvent) {
    Debug.Log("OnPvpActivityList");
    NGUITools.DestroyChildren(list.transform);
    string texTitleFile = string.Empty;
    InfoMgr<PvpActivityInfo>.Parse(oneEvent.GetJsonStr("info"), false);
    Debug.Log("pvpActivityCount=" + InfoMgr<PvpActivityInfo>.table.Count);
    InfoMgr<PvpActivityInfo>.Traversal(info=>{
      if(info.InLifeDuration()) {
        PrefabPvpActivity actv = PrefabPvpActivity.Create(list.transform);
        actv.SetActivity(info);
        // Only the first activity shown supplies the title image, through its res[0].
        if(String.IsNullOrEmpty(texTitleFile)) {
          texTitleFile = info.res[0];
        }
      }
    });

    list.ResetPosition();
    if(String.IsNullOrEmpty(texTitleFile)) {
      labNoActivity.gameObject.SetActive(true);
    } else {
      StartCoroutine(ResMgr.cs.SetActivityTexture(texTitle, texTitleFile));
      labNoActivity.gameObject.SetActive(false);
    }

  }

  void OnBtnInfo() {
  }

  void Update() {
  }
}
