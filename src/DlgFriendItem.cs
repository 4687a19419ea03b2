/*
 * One row of a friend-style list, bound to a role id. Create instantiates the prefab under the
 * scroll view, stacks it 100 units below the rows already there, puts its portrait panel above the
 * list and calls SetRoleId. SetRoleId names the object after the id and fills it from the role
 * card. A tap opens a popup menu chosen by inWhere. The chosen action updates local managers or
 * the server, then the row slides the rows beneath it up and destroys itself.
 */
using UnityEngine;

// 好友列表里的一项
public class DlgFriendItem : MonoBehaviour {
  public UILabel	labName;
  public UILabel	labLast;
  public GameObject	goLihuiParent;
  public UISprite	sprOnline;
  public UISprite	sprBg;

  /// <summary>
  /// The default 0 gives the add and blacklist entries.
  /// </summary>
  public int		inWhere; // 1 好友列表 2 请求列表

  /// <summary>
  /// Set by SetRoleId; every menu action works on this id.
  /// </summary>
  int myRoleId;

  // Use this for initialization
  void Start () {
    GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
  }

  void OnTap()
  {
    System.Collections.Generic.List<PopupMenuItem> items = new System.Collections.Generic.List<PopupMenuItem>();
    PopupMenu.AddMenuItem(items, "查看信息", OnViewCard, null);
    if (inWhere == 0) // 角色信息窗口里调用
    {
      PopupMenu.AddMenuItem(items, "加为好友", OnAddFriend, null);
      PopupMenu.AddMenuItem(items, "加入黑名单", OnAddBlacklist, null);
    }
    else if (inWhere == 1)
    {
      PopupMenu.AddMenuItem(items, "删除好友", OnRemoveFriend, null);
      PopupMenu.AddMenuItem(items, "删除并加入黑名单", OnMoveFriendToBlacklist, null);
    }
    else if (inWhere == 2)
    {
      PopupMenu.AddMenuItem(items, "同意", OnAcceptReq, null);
      PopupMenu.AddMenuItem(items, "拒绝", OnRemoveFriendReq, null);
      PopupMenu.AddMenuItem(items, "拒绝并加入黑名单", OnMoveReqToBlacklist, null);
    }
    PopupMenu.Show(this.gameObject, items);
  }

  void OnViewCard(PopupMenuItem item) // 查看好友的资料
  {
    DlgRoleCard.Show(myRoleId);
  }

  void OnAddFriend(PopupMenuItem item) // 添加好友
  {
    // The row is removed at once, without waiting for a server reply.
    PokeMon.WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myRoleId);
    DestroyAndReposition();
  }

  void OnAddBlacklist(PopupMenuItem item) // 添加到黑名单
  {
    PokeMon.WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
    DestroyAndReposition();
  }

  void OnRemoveFriend(PopupMenuItem item) // 删除好友
  {
    // Removes the friend from the local manager and also tells the server.
    PokeMon.WorldProxy.instance.mainRole.friendMgr.RemoveData(myRoleId);
    PokeMon.WorldProxy.instance.SendDataToServer("RemoveFriend", "roleid", myRoleId);
    DestroyAndReposition();
  }

  void OnAcceptReq(PopupMenuItem item) // 同意收到的好友请求
  {
    PokeMon.WorldProxy.instance.SendDataToServer("AddFriend", "roleid", myRoleId);
    // After sending AddFriend, reuses the reject path to drop the local request, send
    // RemoveFriendReq and remove the row.
    OnRemoveFriendReq(item);
  }

  // 重新调整列表
  void DestroyAndReposition()
  {
    // 使列表项上移
    for (int i = 0; i < transform.parent.childCount; i++)
    {
      // Rows lower on screen have smaller y. Each one tweens up by 100, which matches the row
      // spacing used in Create.
      Transform child = transform.parent.GetChild(i);
      if (child.localPosition.y < transform.localPosition.y)
      {
        TweenPosition.Begin(child.gameObject, 0.2f, child.localPosition + new Vector3(0, 100));
      }
    }
    // Destroy takes effect later in the frame, so this row is still a child while the loop above
    // runs.
    Destroy(this.gameObject);
  }

  void OnRemoveFriendReq(PopupMenuItem item) // 拒绝好友请求
  {
    PokeMon.WorldProxy.instance.mainRole.friendReqMgr.RemoveData(myRoleId);
    PokeMon.WorldProxy.instance.SendDataToServer("RemoveFriendReq", "roleid", myRoleId);
    DestroyAndReposition();
  }

  void OnMoveReqToBlacklist(PopupMenuItem item)
  {
    PokeMon.WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
    OnRemoveFriendReq(item);
  }

  void OnMoveFriendToBlacklist(PopupMenuItem item)
  {
    PokeMon.WorldProxy.instance.mainRole.AddBlacklist(myRoleId);
    // Blacklists first, then follows the same path as a plain friend removal.
    OnRemoveFriend(item);
  }


  // 设置所对应的玩家
  public void SetRoleId(int uid)
  {
    myRoleId = uid;
    // DlgFriend.OnRoleCard uses this name to find the row.
    this.gameObject.name = "FriendItem" + myRoleId.ToString();
    Refresh();
  }

  public int GetRoleId()
  {
    return myRoleId;
  }

  public void Refresh()
  {
    PokeMon.RoleCard card = PokeMon.WorldProxy.instance.GetRoleCard(myRoleId);
    // A missing card shows loading text; calling Refresh again later fills the row.
    if (card == null)
    {
      labName.text = PokeMon.StrInfo.GetVal("加载中……");
      labLast.text = string.Empty;
      sprOnline.gameObject.SetActive(false);
    }
    else
    {
      labName.text = card.id.name;
      if (card.channel > 0) // 好友列表中的玩家在线
      {
        sprOnline.gameObject.SetActive(true);
        labLast.text = string.Empty;
        sprBg.spriteName = "battle_rank_unit";
      }
      else
      {
        sprOnline.gameObject.SetActive(false);
        sprBg.spriteName = "battle_rank_unit 2";
        System.DateTime dt = PokeMon.Timer.ToDateTime(card.last);
        System.TimeSpan ts = System.DateTime.Now - dt;
        // Only the largest unit is shown, so 1 day 5 h shows 1 day and 2 h 40 min shows 2 hours.
        // Minutes get one added, so 0 minutes shows 1.
        if (ts.Days >= 1)
        {
          labLast.text = string.Format(PokeMon.StrInfo.GetVal("{0}天前"), ts.Days);
        }
        else if (ts.Hours >= 1)
        {
          labLast.text = string.Format(PokeMon.StrInfo.GetVal("{0}小时前"), ts.Hours);
        }
        else
        {
          labLast.text = string.Format(PokeMon.StrInfo.GetVal("{0}分钟前"), ts.Minutes+1);
        }
      }

      // Clears the old portrait first so that repeated refreshes do not stack head icons.
      NGUITools.DestroyChildren(goLihuiParent.transform);
      RoleLihuiInDlg.CreateHeadIcon(goLihuiParent.transform, card.sex, card.lihui, false);

    }
  }
	
	// Update is called once per frame
	void Update () {
	}

  static public DlgFriendItem Create(UIScrollView list, PokeMon.Friend frnd)
  {
    return Create(list, frnd.id);
  }

  static public DlgFriendItem Create(UIScrollView list, int uid)
  {
    GameObject item = Instantiate(Resources.Load("Dlg/prefab/DlgFriendItem")) as GameObject;
    item.transform.parent = list.transform;
    item.transform.localScale = Vector3.one;
    // y starts at half the panel height plus 50 and drops 100 per child, and childCount already
    // includes this item. With a 400-high panel, the first row is at 150 and the second at 50.
    item.transform.localPosition = new Vector3(0, list.panel.height/2 + 50 - list.transform.childCount*100);
    DlgFriendItem cs = item.GetComponent<DlgFriendItem>();
    // One depth above the list's panel, so the portrait draws over the list.
    cs.goLihuiParent.GetComponent<UIPanel>().depth = list.panel.depth + 1;
    cs.SetRoleId(uid);
    return cs;
  }

}
