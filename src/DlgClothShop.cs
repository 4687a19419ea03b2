/*
 * Runs a clothing dialog in two modes: mode 0 lists purchasable items per part tab, and any other
 * mode lists the role's owned items and lets the player apply them. Each tab switch restarts
 * RebuildShopItems, which fills listView with DlgClothShopItem rows wired back to OnTapItem. A
 * first tap on a row selects it and applies it to visualPreview, the working copy that preview
 * renders. A second tap on the same unowned row opens DlgClothShop_Confirm, whose OK sends
 * BuyCloth for curItem. OnBtnChange copies visualPreview into the main role and sends SetCloth.
 */
using LitJson;
using PokeMon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DlgClothShop : MonitorBase
{
	private void OnFightStart()
	{
		Destroy(gameObject);
	}

	void Awake()
	{
	}

	private void Start()
	{
		MonitorEvent("FightStart");
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnTakeOff.onClick.Add(new EventDelegate(OnBtnTakeOff));
		// mode is read here, so Show must set it before Start runs. Mode 0 hides the take-off and
		// change buttons; other modes hide the coin panel and hook up the change button instead.
		if(mode == 0)
		{
			btnTakeOff.gameObject.SetActive(false);
			btnChange.gameObject.SetActive(false);
		}
		else
		{
			labCoin.transform.parent.gameObject.SetActive(false);
			btnChange.onClick.Add(new EventDelegate(OnBtnChange));
		}
		// Seeds visualPreview from the role's current look; OnTapItem edits visualPreview, and
		// only OnBtnChange writes it back to mainRole.visual.
		visualPreview.FromJsonData(PokeMon.WorldProxy.instance.mainRole.visual.ToJsonData());
		for(int i=0; i<tabs.Length; i++)
		{
			UIToggle oneTab = tabs[i];
			// Each toggle's name becomes its 1-based index, which OnTabChange parses back as the
			// tab id and compares with ClothInfo.Part values; tab 0 gets id 1.
			oneTab.name = (i+1).ToString();
			oneTab.onChange.Add(new EventDelegate(OnTabChange));
		}
		tabs[0].value = true;
		preview.SetVisual(visualPreview);
		goCurItemTips.alpha = 0;
		// Shows the name of item 990002 beside the D value of itemMgr; OnItemData refreshes the
		// number.
		labCoinName.text = PokeMon.ItemInfo.GetInfo(990002).GetName();
		labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
		MonitorEvent("BuyClothRes");
		MonitorEvent("ItemData");
	}

	private void OnItemData(WorldEvent oneEvent)
	{
		labCoin.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.D);
	}

	private void OnTabChange()
	{
		// onChange fires for the toggle switching off as well as the one switching on; only the
		// one turning on rebuilds the list.
		int tabId = Convert.ToInt32(UIToggle.current.name);
		if(UIToggle.current.value)
		{
			this.curTab = tabId;
			// Halts a rebuild still filling rows for the previous tab so two lists don't
			// interleave; it also stops any RefreshParts started by RefreshPreview, since both run
			// on this component.
			this.StopAllCoroutines();
			this.StartCoroutine(RebuildShopItems(tabId));
			this.RefreshBtnTakeOff();
		}
	}

	private void RefreshBtnTakeOff()
	{
		this.btnTakeOff.gameObject.SetActive(this.curTab == (int)PokeMon.ClothInfo.Part.hat);
	}

	private void RefreshPreview()
	{
		this.StartCoroutine(this.preview.RefreshParts());
	}

	private IEnumerator RebuildShopItems(int tabId)
	{
		Debug.Log("cloth " + ClothInfo.table.Count);
		NGUITools.DestroyChildren(this.listView.transform);
		this.labEmpty.gameObject.SetActive(false);
		// Clears the selection, since curItem would otherwise point at a destroyed row and a tap
		// could count as a repeat tap.
		this.curItem = null;
		// Yields one frame between clearing and adding rows; the row y positions below are derived
		// from listView.transform.childCount.
		yield return null;
		GameObject prefab = (Resources.Load("Dlg/Prefab/DlgClothShop_Item") as GameObject);
		if(this.mode == 0)
		{
			// Shop mode gathers candidates per tab: all colors; tags and bubbles with no_sell 0;
			// or clothes with open 0, a positive price, the tab's part and either an empty sex or
			// the one matching the role.
			List<StaticInfo> listToShow = new List<StaticInfo>();
			if(tabId == (int)PokeMon.ClothInfo.Part.hair_color)
			{
				// find colors
				foreach(ColorInfo oneInfo in ColorInfo.table.Values)
				{
					listToShow.Add(oneInfo);
				}
			}
			else if(tabId == (int)PokeMon.ClothInfo.Part.tag)
			{
				foreach(NameTagInfo oneInfo in NameTagInfo.table.Values)
				{
					if(oneInfo.no_sell == 0)
					{
						listToShow.Add(oneInfo);
					}
				}
			}
			else if(tabId == (int)PokeMon.ClothInfo.Part.bubble)
			{
				foreach(BubbleInfo oneInfo in BubbleInfo.table.Values)
				{
					if(oneInfo.no_sell == 0)
					{
						listToShow.Add(oneInfo);
					}
				}
			}
			else
			{
				foreach(ClothInfo oneInfo in ClothInfo.table.Values)
				{
					if(oneInfo.open == 0 && oneInfo.price > 0)
					{
						if (oneInfo.part == tabId)
						{
							if (oneInfo.sex == string.Empty)
							{
								listToShow.Add(oneInfo);
							}
							else if (oneInfo.sex == ((WorldProxy.instance.mainRole.visual.sex == 0) ? "女" : "男"))
							{
								listToShow.Add(oneInfo);
							}
						}
					}
				}
			}
			yield return null;
			var clothMgr = PokeMon.WorldProxy.instance.mainRole.clothMgr;
			// Unowned items sort before owned ones, then by ascending id; e.g. ids 5 (owned), 3
			// and 7 (unowned) end up in the order 3, 7, 5.
			listToShow.Sort((PokeMon.StaticInfo left, PokeMon.StaticInfo right) =>
			                {
				var leftHave = clothMgr.FindById(left.id);
				var rightHave = clothMgr.FindById(right.id);
				if(leftHave != null && rightHave == null)
				{
					return 1;
				}
				if(leftHave == null && rightHave != null)
				{
					return -1;
				}
				return left.id - right.id;
			});
			yield return null;
			foreach(var info in listToShow)
			{
				GameObject go = (GameObject)GameObject.Instantiate(prefab);
				go.transform.parent = listView.transform;
				go.transform.localScale = Vector3.one;
				// Rows stack 108 units apart (98 plus a gap of 10) from y 270, counted after the
				// new row is parented: the first row lands at 270, the second at 162 and the third
				// at 54.
				go.transform.localPosition = new Vector3(0,  270 - (listView.transform.childCount - 1) * (98+10), 0);
				var item = go.GetComponent<DlgClothShopItem>();
				item.SetItem(tabId, info.id, OnTapItem, mode);
				// Yielding per row spreads instantiation over frames, one row per frame.
				yield return null;
			}
			listView.ResetPosition();
			// The empty label shows only when no row was added; its text formats the tab's entry
			// in ClothInfo.PartNames, so tabId must index that array.
			this.labEmpty.gameObject.SetActive(this.listView.transform.childCount == 0);
			this.labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), ClothInfo.PartNames[tabId]);
		}
		else
		{
			// Other modes list only owned entries from clothMgr, in the table's enumeration order,
			// unsorted and with no open or price filter. Each id is looked up in the tab's info
			// table and skipped when absent.
			foreach(var oneCloth in PokeMon.WorldProxy.instance.mainRole.clothMgr.table.Values)
			{
				if(tabId == (int)PokeMon.ClothInfo.Part.hair_color)
				{
					var info = ColorInfo.GetInfo(oneCloth.id);
					if(info != null)
					{
						GameObject go = (GameObject)GameObject.Instantiate(prefab);
						go.transform.parent = listView.transform;
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * (98+10), 0);
						var item = go.GetComponent<DlgClothShopItem>();
						item.SetItem(tabId, info.id, OnTapItem, mode);
						yield return null;
					}
					continue;
				}
				if(tabId == (int)PokeMon.ClothInfo.Part.tag)
				{
					var info = NameTagInfo.GetInfo(oneCloth.id);
					if(info != null)
					{
						GameObject go = (GameObject)GameObject.Instantiate(prefab);
						go.transform.parent = listView.transform;
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * (98+10), 0);
						var item = go.GetComponent<DlgClothShopItem>();
						item.SetItem(tabId, info.id, OnTapItem, mode);
						yield return null;
					}
					continue;
				}
				if(tabId == (int)PokeMon.ClothInfo.Part.bubble)
				{
					var info = BubbleInfo.GetInfo(oneCloth.id);
					if(info != null)
					{
						GameObject go = (GameObject)GameObject.Instantiate(prefab);
						go.transform.parent = listView.transform;
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * (98+10), 0);
						var item = go.GetComponent<DlgClothShopItem>();
						item.SetItem(tabId, info.id, OnTapItem, mode);
						yield return null;
					}
					continue;
				}
				// On clothing tabs, owned items of another part or of the other sex are skipped;
				// an empty sex matches either.
				var clothInfo = ClothInfo.GetInfo(oneCloth.id);
				if(clothInfo != null && clothInfo.part == tabId)
				{
					if(clothInfo.sex != string.Empty)
					{
						if(clothInfo.sex != ((WorldProxy.instance.mainRole.visual.sex == 0) ? "女" : "男"))
						{
							continue;
						}
					}
					GameObject go = (GameObject)GameObject.Instantiate(prefab);
					go.transform.parent = listView.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = new Vector3(0, 270 - (listView.transform.childCount - 1) * (98+10), 0);
					var item = go.GetComponent<DlgClothShopItem>();
					// clothInfo.part equals tabId here, given the check above.
					item.SetItem(clothInfo.part, clothInfo.id, OnTapItem, mode);
					yield return null;
				}
			}
			listView.ResetPosition();
			this.labEmpty.gameObject.SetActive(this.listView.transform.childCount == 0);
			this.labEmpty.text = string.Format(StrInfo.GetFormatVal("当前没有{0}"), ClothInfo.PartNames[tabId]);
		}
	}

	/// <summary>
	/// Applies the tapped item to the matching visualPreview slot and redraws the preview on every
	/// tap; part values outside the switch change nothing.
	/// </summary>
	private void OnTapItem(int part, int infoId, DlgClothShopItem item)
	{
		Debug.Log("Tap info " + infoId);
		switch((ClothInfo.Part)part)
		{
		case PokeMon.ClothInfo.Part.body:
			visualPreview.body = infoId;
			break;
		case PokeMon.ClothInfo.Part.cloth:
			visualPreview.cloth = infoId;
			break;
		case PokeMon.ClothInfo.Part.face:
			visualPreview.face = infoId;
			break;
		case PokeMon.ClothInfo.Part.hair:
			visualPreview.hair = infoId;
			break;
		case PokeMon.ClothInfo.Part.hair_color:
			visualPreview.hair_color = infoId;
			break;
		case PokeMon.ClothInfo.Part.hat:
			visualPreview.hat = infoId;
			break;
		case PokeMon.ClothInfo.Part.tag:
			visualPreview.tag = infoId;
			break;
		case PokeMon.ClothInfo.Part.bubble:
			visualPreview.bubble = infoId;
			break;
		}
		RefreshPreview();

		// A tap on a new row moves the highlight, fills labLeft and labRight from the item's info
		// and caches its price; a repeat tap on the selected row is the buy gesture.
		if(item != this.curItem)
		{
			if(this.curItem != null)
			{
				this.curItem.SetSelState(false);
			}
			item.SetSelState(true);
			this.curItem = item;
			if((ClothInfo.Part)part == ClothInfo.Part.hair_color)
			{
				ColorInfo info = ColorInfo.GetInfo(infoId);
				labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
			}
			else if((ClothInfo.Part)part == ClothInfo.Part.tag)
			{
				NameTagInfo info = NameTagInfo.GetInfo(infoId);
				labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
			}
			else if((ClothInfo.Part)part == ClothInfo.Part.bubble)
			{
				BubbleInfo info = BubbleInfo.GetInfo(infoId);
				labLeft.text = info.GetName();
				labRight.text = string.Empty;
				curItemPrice = info.price;
			}
			else
			{
				var info = ClothInfo.GetInfo(infoId);
				labLeft.text = info.GetName();
				// Only clothing shows a color in labRight; the other info types leave it empty.
				labRight.text = info.color;
				curItemPrice = info.price;
			}
			goCurItemTips.alpha = 1;
			// Shows the tips widget for two seconds; Update counts this down and fades it.
			curItemTipsLife = 2f;
		}
		else
		{
			// Owned items only log. Unowned ones open the confirm dialog with the cached price,
			// which calls OnConfirmBuy on OK.
			if(PokeMon.WorldProxy.instance.mainRole.clothMgr.FindById(infoId) == null)
			{
				string tips = string.Format(StrInfo.GetFormatVal("{0}，确定要购买吗？"), curItemPrice);
				DlgClothShop_Confirm.Show(tips, OnConfirmBuy);
			}
			else
			{
				Debug.Log("已经拥有" + infoId);
			}
		}
	}

	private void OnConfirmBuy()
	{
		JsonData json = new JsonData();
		// Reads id and part from curItem, the row the repeat tap was made on.
		json["buy"] = curItem.myId;
		json["part"] = curItem.myPart;
		PokeMon.WorldProxy.instance.SendDataToServer("BuyCloth", json);
	}

	private void OnBuyClothRes(WorldEvent oneEvent)
	{
		// A nonzero res shows the error text for 5 seconds. Zero re-runs Refresh on the selected
		// row so it reflects clothMgr, then plays a two-line talk.
		if(oneEvent.GetJsonInt("res") != 0)
		{
			DlgMsg.Show(oneEvent.GetJsonStr("error"), 5f, null);
		}
		else
		{
			if(curItem != null)
			{
				curItem.Refresh();
			}
			List<string> listTalk= new List<string>();
			listTalk.Add(StrInfo.GetFormatVal("非常感谢！"));
			listTalk.Add(StrInfo.GetFormatVal("要换装的话，\n请到附近的试衣间！"));
			DlgClothShop_Talk.Show(listTalk);
		}
	}

	private void OnBtnBack()
	{
		Destroy(gameObject);
	}

	private void OnBtnTakeOff()
	{
		// Only the hat slot can be removed, by setting it to 0; on any other tab the preview is
		// just redrawn.
		switch(this.curTab)
		{
		case (int)PokeMon.ClothInfo.Part.hat:
			this.visualPreview.hat = 0;
			break;
		}
		RefreshPreview();
	}

	private void OnBtnChange()
	{
		// Applies the preview locally first, then sends the same visual data to the server as
		// SetCloth.
		PokeMon.WorldProxy.instance.mainRole.visual.FromJsonData(this.visualPreview.ToJsonData());
		JsonData json = new JsonData();
		json["visual"] = this.visualPreview.ToJsonData();
		PokeMon.WorldProxy.instance.SendDataToServer("SetCloth", json);
	}

	// Update is called once per frame
	void Update()
	{
		// Counts down only while the life is non-negative, so the fade starts once, in the frame
		// the value crosses zero. Life 2 fades about two seconds after the last selection, and the
		// initial 0 triggers one fade in the first frame.
		if(curItemTipsLife >= 0)
		{
			curItemTipsLife -= Time.deltaTime;
			if(curItemTipsLife <= 0)
			{
				TweenAlpha.Begin(goCurItemTips.gameObject, 0.2f, 0);
			}
		}
	}
	/// <summary>
	/// 0 is shop mode and any other value is the owned-items mode; Show or InitDlg set it before
	/// Start reads it.
	/// </summary>
	private int mode;
	private int curTab;
	/// <summary>
	/// Price of curItem, cached at selection for the confirm text.
	/// </summary>
	private int curItemPrice;
	private DlgClothShopItem curItem;
	/// <summary>
	/// Seconds left before the selection tips fade; below zero means idle.
	/// </summary>
	private float curItemTipsLife;

	private void InitDlg(LitJson.JsonData jsonParam)
	{
		// The param entry must be a numeric string; e.g. "1" gives the owned-items mode.
		mode = System.Convert.ToInt32((string)jsonParam["param"]);
	}

	public static void Show(int mode = 0)
	{
		// mode is assigned right after the dialog is created, before its Start runs.
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgClothShop", true);
		DlgClothShop dlg = go.GetComponent<DlgClothShop>();
		dlg.mode = mode;
	}

	public UIButton btnBack;
	public UIButton btnTakeOff;
	public UIButton btnChange;
	public UILabel labEmpty;
	public UILabel labLeft;
	public UILabel labRight;
	public UIWidget goCurItemTips;
	public UIScrollView listView;
	public UIToggle[] tabs;
	public UILabel labCoinName;
	public UILabel labCoin;
	public RoleClothPreview preview;
	public PokeMon.RoleVisualData visualPreview = new PokeMon.RoleVisualData();
}
