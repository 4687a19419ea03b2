/*
 * Lists either the main role's friends or its pending friend requests in one scroll view, switched
 * by the page button. curPage indexes the three parallel text arrays, and Refresh rebuilds every
 * row from friendMgr or friendReqMgr. Start registers four event names with MonitorEvent, and the
 * matching handlers rebuild only for the page in view. If a manager is missing, Start requests it
 * from the server with a timestamp.
 */
using UnityEngine;

// 查看好友界面
public class DlgFriend : MonitorBase {
  public UIButton 		btnBack;

  public UIButton 		btnAdd;
  public UILabel		labBtnAdd;
  public UIButton		btnPage;
  public UILabel		labBtnPage;

  public UILabel		labTitle;
  public UILabel		labCnt;

  public UIScrollView	list;

  /// <summary>
  /// 0 shows friends and 1 shows requests; it also indexes titles, btnLabs and btnPages.
  /// </summary>
  int curPage;

  string[] titles = {"好友数", "好友请求"};
  string[] btnLabs = {"添加好友", "全部接受"};
  string[] btnPages = {"收到的请求", "好友列表"};

	// Use this for initialization
	void Start () {
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    btnAdd.onClick.Add(new EventDelegate(OnBtnAdd));
    btnPage.onClick.Add(new EventDelegate(OnBtnPage));

    MonitorEvent("Friend");
    MonitorEvent("FriendMgr");
    MonitorEvent("FriendReqMgr");
    MonitorEvent("RoleCard");

    // Runs before the server requests so that loaded data appears at once. When a manager is
    // missing, Refresh sets the texts and then returns with an empty list.
    Refresh();

    if (PokeMon.WorldProxy.instance.mainRole.friendMgr == null)
    {
      PokeMon.WorldProxy.instance.SendDataToServer("FriendMgr", "ts", PokeMon.Timer.TimestampNow());
    }
    if (PokeMon.WorldProxy.instance.mainRole.friendReqMgr == null)
    {
      PokeMon.WorldProxy.instance.SendDataToServer("FriendReqMgr", "ts", PokeMon.Timer.TimestampNow());
    }
	}


  void OnFriendMgr(PokeMon.WorldEvent oneEvent)
  {
    if (curPage == 0)
      Refresh();
  }

  void OnFriendReqMgr(PokeMon.WorldEvent oneEvent)
  {
    if (curPage == 1)
      Refresh();
  }

  void OnFriend(PokeMon.WorldEvent oneEvent)
  {
    if (curPage == 0)
      Refresh();
  }

  void OnRoleCard(PokeMon.WorldEvent oneEvent)
  {
    int roleid = oneEvent.GetJsonInt("roleid");
    // Finds the row by the "FriendItem" + id name that DlgFriendItem.SetRoleId gives it, so role
    // 42 matches FriendItem42. If no such row exists, nothing happens.
    GameObject row = GameObject.Find("FriendItem" + roleid.ToString());
    if (row != null)
      row.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
  }

  void OnBtnBack()
  {
    Destroy(this.gameObject);
  }

  void OnBtnAdd()
  {
    // On the request page this button only carries a different label and opens nothing.
    if (curPage == 0)
    {
      DlgFriendAdd.Show();
    }
  }

  void OnBtnPage()
  {
    // Toggles between 0 and 1.
    curPage = 1 - curPage;
    Refresh();
  }

  void Refresh()
  {
    NGUITools.DestroyChildren(list.transform);
    labTitle.text = PokeMon.StrInfo.GetVal(titles[curPage]);
    labBtnAdd.text = PokeMon.StrInfo.GetVal(btnLabs[curPage]);
    labBtnPage.text = PokeMon.StrInfo.GetVal(btnPages[curPage]);
    NGUITools.DestroyChildren(list.transform);
    if (curPage == 0)
    {
      if (PokeMon.WorldProxy.instance.mainRole.friendMgr == null) return;
      // Shows the count over the "max_friend" constant, which defaults to 200, for example
      // "12/200".
      labCnt.text = PokeMon.WorldProxy.instance.mainRole.friendMgr.table.Count.ToString()+"/"+PokeMon.ConstVal.GetVal("max_friend", 200).ToString();
      PokeMon.WorldProxy.instance.mainRole.friendMgr.DoEach(
        delegate(PokeMon.Friend frnd)
        {
          DlgFriendItem item = DlgFriendItem.Create(list, frnd);
          // inWhere selects the row's popup menu: 1 gives friend actions, 2 gives request actions.
          item.inWhere = 1;
        });
    }
    else
    {
      labCnt.text = string.Empty;
      if (PokeMon.WorldProxy.instance.mainRole.friendReqMgr == null) return;
      PokeMon.WorldProxy.instance.mainRole.friendReqMgr.DoEach(
        delegate(PokeMon.FriendReq req)
        {
          DlgFriendItem item = DlgFriendItem.Create(list, req.id);
          item.inWhere = 2;
        });
    }
  }
	
	// Update is called once per frame
	void Update () {
	}

  static public void Show()
  {
    DlgUtil.ShowDlg("Dlg/DlgFriend", true);
  }
}
