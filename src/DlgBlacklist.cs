/*
 * Builds NGUI dialogs and list rows: a badge grid, the blacklist dialog with removable rows, a
 * server channel button, chat message rows with bubbles and tap menus, a letterbox frame, and a
 * simple input list. Each row type has a static Create that instantiates a prefab from Resources,
 * parents it, resets its scale, places it from an index or the parent's child count, then calls a
 * setup method that fills its labels and sprites. Taps go back to the owner through
 * DelegateIntParam callbacks carrying an index or ID, or go straight to WorldProxy to change the
 * main role's friend and blacklist data. The position math relies on each new row being parented
 * before it is placed, so the parent's child count already includes it.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;
using System.Collections;


public class InputData
{
    private string inputDesc;
    private System.TimeSpan ts;
    private string inputContent;
}

/// <summary>
/// Collects InputData entries in the order they are pushed; the list is public, so callers read it
/// directly.
/// </summary>
public class InputQueue
{
    public List<InputData> inputList = new List<InputData>();
    public void PushInput(InputData inputData)
    {
        inputList.Add(inputData);
    }
}




public class BadgeBox : MonoBehaviour 
{
	public GameObject badgeParent;						//徽章界面的容器
	private int myGroup;								//徽章组
	// Use this for initialization
	void Start () 
	{

	}

    /// <summary>
    /// 设置G001-G008中的徽章，通过绑定回调（点击Prefab区的按钮时执行）显示对应徽章信息
    /// </summary>
	private void SetGroup(int group, DelegateIntParam func)				//具体的创建，绑定回调函数
	{
		myGroup = group;
		// Badge IDs are group*100 plus 1 to 8, so group 2 creates 201 to 208. Each BadgeInBox
		// places itself from the parent's child count, so creation order sets grid order.
		for ( int i=1;i<=8;i++)											//创建G001-G008中的徽章
		{
			BadgeInBox.Create (badgeParent.transform, myGroup*100+i, func);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}


	public static BadgeBox Create(Transform tParent, int badgeGroup, DelegateIntParam callback)
	{
		GameObject go = Object.Instantiate (Resources.Load ("Dlg/prefab/BadgeBox")) as GameObject;
		go.transform.parent = tParent;												//设置父类Transform
		go.transform.localScale = Vector3.one;										//设置缩放 成1
		// Group 1 sits at x 0 and group 3 at x 1440, one 720-wide page per group.
		go.transform.localPosition = new Vector3 (720 * (badgeGroup-1), 0);			//徽章组的序号决定新生成的容器的 localPosition
		
		BadgeBox box = go.GetComponent<BadgeBox> ();
		// SetGroup runs after parenting and scaling, so the badges it creates land under this
		// box's badgeParent.
		box.SetGroup (badgeGroup, callback);										//具体的创建/绑定回调函数
		return box;
	}

}


public class BadgeInBox : MonoBehaviour 
{
	public UISprite sprIcon;						//徽章（已获得）
	public UISprite sprSel;							//徽章（选中）
	public UISprite sprBg;							//徽章背景
	public UIToggle tog;
	private int myBadge;							//徽章的ID
	private DelegateIntParam callback;				//回调函数引用
	// Use this for initialization
	void Start () 
	{
		tog.onChange.Add (new EventDelegate (OnTap));			//Toggle状态改变时触发OnTap
	}

    /// <summary>
    /// 绑定点击Toogle触发的方法，OnTap，点击Toogle调用回调函数
    /// </summary>
	private void OnTap()										//按钮切换触发回调
	{
		// onChange fires on both select and deselect; only the newly selected toggle reports its
		// badge ID, so the owner gets one callback per selection.
		if (UIToggle.current.value)								//Toggle被选中时运行回调
		{
			callback (myBadge);									//回调函数
		}
	}

	private void SetBadge(int badge, DelegateIntParam func)			//设置myBadge的徽章ID，设置显示，call
	{
		myBadge = badge;											//myBadge被具体创建过程的ID更新了
		callback = func;											
		Refresh ();
	}

    /// <summary>
    /// 刷新当前徽章的显示，只有已获得的徽章才显示图标
    /// </summary>
	public void Refresh()										//myBadge被具体创建过程的ID更新了
	{
		BadgeInfo info = BadgeInfo.GetInfo (myBadge);			//var info赋值，被赋值的对象还是myBadge的存储对象
		// All three sprites look up a sprite named by the badge ID, for example 203 for badge 203.
		sprIcon.spriteName = myBadge.ToString ();				//得到该徽章的ID
		sprSel.spriteName = myBadge.ToString ();				//得到选中后的该徽章ID
		sprBg.spriteName = myBadge.ToString ();					//背景也使用同一个ID
		// Ownership is read from the main role's badge manager on every refresh, so calling
		// Refresh after a badge is gained reveals its icon. Only the icon is hidden for badges not
		// owned.
		bool hasGot = (WorldProxy.instance.mainRole.badgeMgr.FindById (myBadge) != null);//判断号这个自定义的BadgeMgr里的ID 是否已获取
		sprIcon.gameObject.SetActive (hasGot);					//如果拥有这个徽章，才显示
	}
	// Update is called once per frame
	void Update () 
	{
		
	}

    /// <summary>
    /// 创建一个徽章并放入容器
    /// </summary>
    public static BadgeInBox Create(Transform tParent, int badge, DelegateIntParam callback)    //徽章的具体创建
    {
		GameObject go = Object.Instantiate (Resources.Load ("dlg/prefab/BadgeInBox")) as GameObject;
		go.transform.parent = tParent;				//原Prefab的Transform ，现在更改为tParent（调用的地方传入的参数，见上面方法）
		go.transform.localScale = Vector3.one;		
		// childCount already includes this badge, so cnt is its zero-based index. Integer math
		// puts four per row, 150 apart starting at x -225, with rows 256 apart starting at y 128:
		// cnt 5 gives (-75, -128).
		int cnt = tParent.childCount - 1;	
		go.transform.localPosition = new Vector3 ((-225+cnt%4*150), (128-cnt/4*256));			//每行4个，决定了当前的徽章的位置，越界是调整值-225 150 128 256
	

		BadgeInBox badgeInBox = go.GetComponent<BadgeInBox> ();										//具体的新徽章
		badgeInBox.SetBadge (badge, callback);														//更新myBadge
		return badgeInBox;
	}

}



public class BlacklistItem : MonoBehaviour 
{
	public UILabel labName;
	public UIButton btnRemove;

	private BlackList myRole;

	// Use this for initialization
	void Start () 
	{
		btnRemove.onClick.Add (new EventDelegate (OnBtnRemove));
	}

	private void SetItem(BlackList item)
	{
		myRole = item;

		labName.text = myRole.name;
	}

	private void OnBtnRemove()
	{
		WorldProxy.instance.mainRole.RemoveBlacklist (myRole.id);

		// After the entry leaves the role's data, every sibling lower on screen (smaller y) slides
		// up 52, one row height, over 0.2 seconds to close the gap; then this row is destroyed.
		for ( int i = 0; i < transform.parent.childCount; i++ )
		{
			Transform t = transform.parent.GetChild(i);
			if ( t.localPosition.y < transform.localPosition.y )
			{
				TweenPosition.Begin(t.gameObject, 0.2f, t.transform.localPosition + new Vector3(0, 52));
			}
		}
		Destroy (gameObject);
	}

	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public static void Create(UIScrollView list, BlackList item)
	{
		GameObject go = Object.Instantiate (Resources.Load ("Dlg/prefab/blacklistitem")) as GameObject;
		go.transform.parent = list.transform;
		go.transform.localScale = Vector3.one;
		// The row is already parented, so childCount counts it: with a panel height of 800 the
		// first row goes to y 376 and the second to 324, 52 apart, matching the shift used on
		// removal.
		go.transform.localPosition = new Vector3(0, list.panel.height / 2 + 28 - list.transform.childCount * 52);

		go.GetComponent<BlacklistItem>().SetItem(item);
	}
}






public class ChannelItem : MonoBehaviour 
{
	public UILabel labText;

	private DelegateIntParam funcTap;
	private int myIdx;
	// Use this for initialization
	void Start () 
	{
		this.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		// Without a callback, taps are ignored.
		if ( funcTap != null )
		{
			funcTap(myIdx);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	public void SetChannel(int idx, DelegateIntParam callback)
	{
		myIdx = idx;
		funcTap = callback;
		// idx indexes the server list directly, so it must be in range; the same idx is what the
		// tap callback later reports.
		labText.text = ServerListMgr.instance.server_list [idx].name;
	}
}






public class ChatItem : MonitorBase 
{
	public UIButton btnHeadIcon;
	public UIPanel panelIcon;
	public UILabel labTitle;
	public UILabel labName;
	public UISprite sprBubble;
	public UILabel labContent;
	public UIWidget container;
	public UISprite sprSys;					//前面的小叭叭
	public UISprite sprLaba;				//负责playAnim

	private ProtocolChat myChat;
	private List<PetData>  pets;

	// Use this for initialization
	void Start () 
	{
		btnHeadIcon.onClick.Add (new EventDelegate (OnTapHeadIcon));
		labContent.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(OnTapLink));
		labTitle.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapHeadIcon));
		labName.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapHeadIcon));
	}

	/// <summary>
	/// j解析点击区域 $宠物guid/宠物名 #物品id/物品名
	/// </summary>
	void OnTapLink()
	{
		// Converts the tap from screen to UI space, then subtracts the local offsets of the label
		// and of each ancestor up to the first whose name contains DlgChat. This leaves a point in
		// the label's own space for GetUrlAtPosition.
		Vector2 uiPos = MainRoleCtrl.World2UI (UICamera.lastEventPosition);
		uiPos.x -= labContent.transform.localPosition.x;
		uiPos.y -= labContent.transform.localPosition.y;
		for ( Transform tLink = labContent.transform.parent; !tLink.name.Contains("DlgChat"); tLink = tLink.parent )
		{
			uiPos.x -= tLink.localPosition.x;
			uiPos.y -= tLink.localPosition.y;
		}
		string url = labContent.GetUrlAtPosition (uiPos);
		if ( string.IsNullOrEmpty(url) )
		{
			return;
		}

		//判断字符串长度，长度为36的是宠物GUID，依次找出宠物
		if (url.Length == 36)
		{
			// Pets are parsed from the chat's attachments once, on the first pet tap, and cached
			// for later taps on this row.
			if ( myChat.attachments != null && pets == null)
			{
				pets = new List<PetData>();
				for ( int i = 0; i<myChat.attachments.Count; ++i)
				{
					PetData pet = new PetData();
					pet.FromJsonData (myChat.attachments[i]);
					pets.Add(pet);
				}
			}

			if ( pets != null)
			{
				foreach (PetData one_pet in pets)
				{
					// Only the first pet whose GUID equals the link opens the detail dialog.
					if ( one_pet.guid == url)
					{   //得到宠物的信息后的过程，显示和更新对话框并显示宠物的详细信息
						DlgPetDetail.ShowForChatContent(one_pet);
						break;
					}
				}
			}
		}
		else
		{
			int cfg_id = 0;
			if ( int.TryParse(url, out cfg_id) )
			{
				ItemInfo item_info = ItemInfo.GetInfo(cfg_id);
				if ( item_info != null )
				{
					DlgTips.Show(item_info.GetName(), item_info.GetDesc());
				}
			}
		}
	}

	private void OnTapHeadIcon()
	{
		// System messages (serial 0) and the player's own messages open no menu.
		if ( myChat.sender.serial == 0 || myChat.sender.serial == WorldProxy.instance.mainRoleSerial )
		{
			return;
		}

		List<PopupMenuItem> items = new List<PopupMenuItem> ();
		PopupMenu.AddMenuItem (items, "查看", OnViewRole);
		// The add-friend entry appears only when the sender is not already in the friend manager.
		if (WorldProxy.instance.mainRole.friendMgr.FindById (myChat.sender.serial) == null)
		{
			PopupMenu.AddMenuItem (items, "加为好友", OnAddFriend );
		}
		PopupMenu.AddMenuItem (items, "私聊", OnPopupMenuWhisper );
		PopupMenu.AddMenuItem (items, "举报", OnTipOff );
		PopupMenu.AddMenuItem (items, "加入黑名单", OnAddBlacklist );

		PopupMenu.Show (this.gameObject, items);
	}

	private void OnViewRole(PopupMenuItem item)
	{
		GameObject go = DlgRoleCard.Show (myChat.sender.serial);
		DlgUtil.DeltaPanelDepth (go, 500);
	}

	private void OnAddFriend(PopupMenuItem item)
	{
		WorldProxy.instance.SendDataToServer ("AddFriend", "roleid", myChat.sender.serial);//建立好友列表关系
		// The success tip is shown right after sending, without waiting for a server reply.
		DlgTips.Show ("添加成功！");
	}

	private void OnPopupMenuWhisper(PopupMenuItem item)
	{
		DlgChat.cs.WhisperTo (myChat.sender.serial);
	}

	private void OnTipOff(PopupMenuItem item)
	{

	}

	private void OnAddBlacklist(PopupMenuItem item)
	{
		WorldProxy.instance.mainRole.AddBlacklist (myChat.sender.serial);						//建立黑名单
		DlgTips.Show ("添加成功！");
	}

	/// <summary>
	/// 收到发送者的RoleCard后，取消监听并重新设置该条聊天内容
    /// </summary>
	private void OnRoleCard( WorldEvent oneEvent )
	{
		// RoleCard events for other roles are ignored. On a match the listener is dropped before
		// SetItem runs again, which either finds the card now or registers once more.
		if ( oneEvent.GetJsonInt("roleid") == myChat.sender.serial )
		{
			CancelMonitorEvent ("RoleCard");						//取消对RoleCard事件的监听
			SetItem(myChat);										//重新设置头像和称号
		}
	}

	/// <summary>
	/// 初始化该聊天信息，显示系统消息或个人信息，RoleCard尚未获取时先监听RoleCard事件。
	/// </summary>
	private void SetItem(ProtocolChat chat)
	{
		myChat = chat;
		labTitle.text = string.Empty;//初始化称号以防后面没有称号，不初始化的话 先触发了RoleCard，再次会出先先有称号值，接着但是没有称号。的重复bug
        //如果是世界内容，那么小叭叭发亮的标识也亮起
		sprLaba.gameObject.SetActive( chat.channel == EChannel.World );
        //发送方为系统
		if ( chat.sender.serial == 0 )
		{
			sprSys.gameObject.SetActive(true);//系统消息显示前面的小叭叭
		}
		else
		{
            //如果发送方不为系统
			sprSys.gameObject.SetActive(false);
			// Without a cached card, the row shows no head icon or title yet and waits for the
			// RoleCard event.
			RoleCard card = WorldProxy.instance.GetRoleCard(chat.sender.serial);					//赋值列表item的RoleCard

			if ( card == null )
			{
				MonitorEvent ("RoleCard");															//监听RoleCard事件，收到后再刷新
			}
			else
			{
				//如果得到服务端数据到本地
                NGUITools.DestroyChildren(panelIcon.transform); 
                RoleLihuiInDlg.CreateHeadIcon(panelIcon.transform, card.sex, card.lihui, chat.sender.serial == WorldProxy.instance.mainRoleSerial); 
                 if ( card.title > 0 ) // 获取称号
                 { 
                	labTitle.text = TitleInfo.GetInfo(card.title).GetName(); }
            }
        }

        labContent.text = chat.content;
        // Content up to 24 high is shrunk to its natural size, so the bubble fits the text instead
        // of the label's full width.
        if (labContent.height <= 24) {
		
			labContent.AssumeNaturalSize ();
		}
		//之前的NGUI计算
        int label_ud_top = 8;
        // These offsets are added to the content label's centred position. The default bubble adds
        // 11 to y, giving 9; custom bubbles add their configured x and y.
        int label_tune_x = 0;
        int label_tune_y = -2;															//字体UD 值
        UISpriteData bubble_info = null;												//气泡数据引用NULL
		if ( chat.bubble == 0 )															
		{
			// Own messages with the default bubble use a second background and white text. Other
			// default-bubble messages leave the label colour as it is.
			if ( chat.sender.serial == WorldProxy.instance.mainRole.id.serial )
			{
                // bubble==0 那么没有标记的，使用默认气泡，且自己的Bubble显示不同
				sprBubble.spriteName = "chat_content_bg2";
                // 字体颜色为白
				labContent.color = Color.white;
			}
			else
			{
				sprBubble.spriteName = "chat_content_bg";
			}
			label_tune_y += 11;
		}
		else
		{
            // bubble > 0 设置数据
			BubbleInfo bubble_cfg = BubbleInfo.GetInfo(chat.bubble);
			// Without the bubble atlas loaded, the sprite keeps its previous atlas and name, but
			// text colour and offsets still come from the bubble config.
			if ( ResMgr.atlasBubble != null )
			{
				sprBubble.atlas = ResMgr.atlasBubble.GetComponent<UIAtlas>();
				sprBubble.spriteName = bubble_cfg.res;
			}
			labContent.color = bubble_cfg.fc == 0 ? Color.white : Color.black;//根据Bubble样式的字体颜色配置设置颜色
			label_tune_x += bubble_cfg.x;
			label_tune_y += bubble_cfg.y;
		}
        //根据文字大小计算气泡尺寸，不小于气泡图片本身的尺寸
        bubble_info = sprBubble.GetAtlasSprite();
		// Bubble size is the text size plus the sprite borders, but never smaller than the sprite
		// itself. With borders of 20 and 20 and an 80-wide sprite, 100-wide text gives 140 and
		// 30-wide text gives 80.
		sprBubble.width = Mathf.Max( bubble_info.borderLeft + bubble_info.borderRight + labContent.width, bubble_info.width );
        sprBubble.height = Mathf.Max(bubble_info.borderTop + bubble_info.borderBottom + labContent.height, bubble_info.height);
        labName.text = chat.sender.name;
		labName.AssumeNaturalSize();
		labTitle.AssumeNaturalSize();
		// The row is at least 120 high, otherwise bubble plus name plus 24 of padding;
		// ResetPosition stacks rows using this height.
		container.height = Mathf.Max(120, sprBubble.height+labName.height+24);

        //setPosition
        if (chat.sender.serial == WorldProxy.instance.mainRole.id.serial )//自己发的聊天内容和小标签显示在右边
        {
			// Own rows mirror the others: head icon at x 300 and the bubble's right edge at x 240,
			// while other rows use -300 and a left edge at -240.
			btnHeadIcon.transform.localPosition = new Vector3(300, container.height/2 - 50);
            labTitle.transform.localPosition = new Vector3(240 - (labName.width + labTitle.width / 2), container.height / 2 - labName.height / 2 - label_ud_top);
            labName.transform.localPosition = new Vector3(labTitle.width / 2 + labName.width / 2 + 8, 0);
			sprBubble.transform.localPosition = new Vector3(240 - sprBubble.width/2, container.height/2 - labName.height - sprBubble.height/2-2*label_ud_top);
			sprLaba.transform.localPosition = new Vector3(-(labTitle.width + labName.width/2+32),0);
			sprLaba.transform.localScale = Vector3.one;

		}
		else
		{
			btnHeadIcon.transform.localPosition = new Vector3(-300, container.height/2 - 50);
            labTitle.transform.localPosition = new Vector3(-240 + labTitle.width / 2, container.height / 2 - labName.height / 2 - label_ud_top);
            labName.transform.localPosition = new Vector3(labTitle.width / 2 + labName.width / 2 + 8, 0);
			sprBubble.transform.localPosition = new Vector3(-240 + sprBubble.width/2, container.height/2 - labName.height - sprBubble.height/2-2*label_ud_top);
			sprLaba.transform.localPosition = new Vector3(labName.width/2 + 32, 0);
			// For other senders the speaker icon is mirrored horizontally and placed right of the
			// name.
			sprLaba.transform.localScale = new Vector3(-1, 1, 1);
		}

		// Centres the text inside the bubble's inner area, then applies the tune offsets:
		// borderLeft 30 and borderRight 20 shift x by 5.
		labContent.transform.localPosition = new Vector3((bubble_info.borderLeft-bubble_info.borderRight)/2 + label_tune_x, (bubble_info.borderBottom - bubble_info.borderTop) / 2 + label_tune_y );
		// Colliders are resized to the final label sizes, so taps on the link, name and title
		// match the visible text.
		labContent.GetComponent<BoxCollider2D> ().size = new Vector2 (labContent.width, labContent.height);
		labTitle.GetComponent<BoxCollider2D> ().size = new Vector2 (labTitle.width, labTitle.height);
		labName.GetComponent<BoxCollider2D> ().size = new Vector2 (labName.width, labName.height);
	}

	private void ResetPosition()
	{
		Transform parent = transform.parent;

		// The first row is top-aligned in the panel. Each later row sits just under the previous
		// sibling: a previous row at y 300 with height 120 and this one at height 140 gives y 170.
		if (parent.childCount < 2)
		{
			transform.localPosition = new Vector3(0, parent.GetComponent<UIPanel> ().height / 2 - container.height / 2);
		}
		else
		{
			ChatItem pitem = parent.GetChild(parent.childCount - 2).GetComponent<ChatItem>();
			transform.localPosition = new Vector3(0, pitem.transform.localPosition.y - pitem.container.height / 2 - container.height / 2 );
			UIScrollView scroll = parent.GetComponent<UIScrollView> ();
			// delta is how far this row's bottom lies below the visible bottom edge, allowing for
			// how far the list is already scrolled. A positive value scrolls the list up by that
			// much so the new row shows.
			float delta = - transform.localPosition.y + container.height/2 - scroll.transform.localPosition.y - scroll.panel.height/2;
			if ( delta > 0 )
			{
				scroll.MoveRelative(new Vector3(0, delta));
			}
		}
	}

	public static ChatItem Create(UIScrollView list, ProtocolChat chat)
	{
		GameObject go = Object.Instantiate (Resources.Load ("Dlg/prefab/chatitem")) as GameObject;
		go.transform.parent = list.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		ChatItem item = go.GetComponent<ChatItem> ();
		// The head-icon panel is set one depth above the list's panel so it draws over it.
		item.panelIcon.depth = list.panel.depth + 1;
		// SetItem must run before ResetPosition, since positioning reads the container height it
		// computes.
		item.SetItem (chat);
        item.ResetPosition ();

		return item;
	}
}






public class DlgBlackFrame : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Scale that fits a 720x1280 layout into the screen: 1080x2340 gives min(1.5, 1.83) = 1.5.
		float s = Mathf.Min (Screen.width /720f, Screen.height / 1280f);
		transform.localScale = new Vector3 (s, s, 1);

		// An exact 9:16 screen such as 1080x1920 needs no bars, so the frame removes itself.
		// Otherwise panel depth 65535 draws it over lower-depth panels.
		if (Screen.width / 720f == Screen.height / 1280f)
		{
			Destroy (gameObject);
		}
		else
		{
			gameObject.GetComponent<UIPanel>().depth = 65535;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}





public class DlgBlacklist : MonoBehaviour 
{
	public UIScrollView list;
	public UIButton btnBack;
	public UILabel labCnt;

	// Use this for initialization
	void Start () 
	{
		btnBack.onClick.Add ( new EventDelegate (OnBtnBack));

		// Rows are built by coroutine while the count refreshes every second from 0.1 s, so the
		// count stays current after rows are removed.
		StartCoroutine (BuildList ());

		InvokeRepeating ("RefreshCnt", 0.1f, 1f);
	}

	private void RefreshCnt()
	{
		// Shows current entries over the configured maximum, with 200 passed as the default.
		labCnt.text = 
			WorldProxy.instance.mainRole.blacklist.table.Count.ToString() + "/"+ ConstVal.GetVal ("max_blacklist", 200);
	}

	
	IEnumerator BuildList()
	{
		// Waits one frame, then adds one row per frame so a long list is not built in a single
		// frame. Rows are placed by child count, so they stack in table order.
		yield return null;
		foreach ( BlackList item in WorldProxy.instance.mainRole.blacklist.table.Values )
		{
			BlacklistItem.Create(list, item);
			yield return null;
		}
	}
	
	private void OnBtnBack()
	{
		// Destroying the dialog also stops its coroutine and the repeating RefreshCnt, since both
		// belong to this behaviour.
		Object.Destroy (this.gameObject);
	}

	public static void Show()
	{
		DlgUtil.ShowDlg ("Dlg/DlgBlacklist", true);
	}	
}
