/*
 * Searches for players to add as friends. OnBtnSearch clears the old results and sends the typed
 * name or ID as a SearchRole request tagged "for": "AddFriend". OnSearchRole handles only replies
 * carrying that tag, adding one DlgFriendItem per returned role id or showing a not-found label.
 * Editing the input hides that label again.
 */
using UnityEngine;

// 添加好友界面
public class DlgFriendAdd : MonitorBase {
  public UIButton		btnBack;
  public UIButton		btnSearch;
  public UIScrollView	list;
  public UIInput		input;
  public UILabel		labRes;


  // Use this for initialization
  void Start () {
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
    input.onChange.Add(new EventDelegate(OnInputChange));
    input.defaultText = PokeMon.StrInfo.GetVal("请输入名字或ID查找");
    MonitorEvent("SearchRole");
    labRes.gameObject.SetActive(false);
  }

  void OnInputChange()
  {
    labRes.gameObject.SetActive(false);
  }

  void OnBtnBack()
  {
    Destroy(this.gameObject);
  }

  void OnBtnSearch()
  {
    NGUITools.DestroyChildren(list.transform);
    string val = input.value;
    // Empty input sends nothing and shows the prompt text instead.
    if (string.IsNullOrEmpty(val))
    {
      DlgMsg.Show(PokeMon.StrInfo.GetVal("请输入名字或ID查找"), 3.0f, null);
      return;
    }
    LitJson.JsonData json = new LitJson.JsonData();
    json["key"] = val;
    json["for"] = "AddFriend";
    json["t"] = PokeMon.Timer.TimestampNow();
    PokeMon.WorldProxy.instance.SendDataToServer("SearchRole", json);
    DlgMsg.Show(PokeMon.StrInfo.GetVal("请稍候……"), 3.0f, null);
  }

  void OnSearchRole(PokeMon.WorldEvent oneEvent)
  {
    LitJson.JsonData json = oneEvent.json;
    // Replies tagged with anything else are ignored.
    if ((string)json["for"] == "AddFriend")
    {
      NGUITools.DestroyChildren(list.transform);
      if (json["res"].Count == 0)
      {
        labRes.gameObject.SetActive(true);
        labRes.text = PokeMon.StrInfo.GetVal("没找到相关的玩家");
      }
      else
      {
        // Each result is cast to an int role id. The rows keep the default inWhere of 0, so their
        // menu offers adding as a friend and blacklisting.
        for (int i = 0; i < json["res"].Count; i++)
          DlgFriendItem.Create(list, (int)json["res"][i]);
      }
    }
  }

  // Update is called once per frame
  void Update () {
  }

  static public void Show()
  {
    DlgUtil.ShowDlg("Dlg/DlgFriendAdd", true);
  }
}
