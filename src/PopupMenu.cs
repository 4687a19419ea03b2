/*
 * Builds a context menu at the last pointer position. Callers fill a list with AddMenuItem, then
 * Show opens the dialog and SetMenu sizes and clamps the background to the item count. SetMenu
 * also creates one PrefabPopupMenuItem row per entry, each wired to OnTapItem. A tap or the close
 * button destroys the menu, and a tap also passes the item to its callback.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;
public class PopupMenuItem
{
	public int itemId;
	public string menuText;
	public object param;
	public PopupMenuCallback callback = null;
}

public class PopupMenu : MonoBehaviour
{
	public GameObject goPos;
	public UISprite sprBg;
	public UIButton btnClose;

	// Use this for initialization
	void Start ()
	{
		btnClose.onClick.Add(new EventDelegate(this.OnBtnClose));
	}

	private void OnBtnClose()
	{
		Destroy(this.gameObject);
	}

	private void OnTapItem(PopupMenuItem item)
	{
		Destroy(this.gameObject);
		// Unity defers Destroy to the end of the frame, so the callback still runs with the menu
		// in place; item.callback must be non-null.
		item.callback(item);
	}

	private void SetMenu(Vector3 pos, List<PopupMenuItem> menuItems)
	{
		this.goPos.transform.localPosition = pos;
		// Each row is 56 high, plus 32 of padding, e.g. three items give a height of 200.
		sprBg.height = menuItems.Count * 56 + 32;
		// Keeps the background within ±560. Example: pos.y 500 and height 144 give 572 > 560, so
		// the local y becomes 560 - 500 - 72 = -12.
		if (sprBg.height / 2 + pos.y > 560f)
		{
			this.sprBg.transform.localPosition = new Vector3(sprBg.transform.localPosition.x, 560f - pos.y - sprBg.height/2);
		}
		else if ((pos.y - sprBg.height / 2) < -560f)
		{
			this.sprBg.transform.localPosition = new Vector3(sprBg.transform.localPosition.x, -560f - pos.y + sprBg.height/2);
		}

		GameObject refPrefab = Resources.Load("Dlg/Prefab/prefabpopupmenuitem") as GameObject;
		foreach (PopupMenuItem item in menuItems)
		{
			GameObject go = GameObject.Instantiate(refPrefab) as GameObject;
			go.transform.parent = sprBg.transform;
			go.transform.localScale = Vector3.one;
			// childCount is read after reparenting, so it includes this row and rows step down by
			// 56. With no other children, two items (height 144) land at 28 and -28.
			go.transform.localPosition = new Vector3(0, sprBg.height / 2 - 16 + 28 - 56 * sprBg.transform.childCount);
			go.GetComponent<PrefabPopupMenuItem>().SetMenuItem(item, OnTapItem);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public static void AddMenuItem(List<PopupMenuItem> menuItems, string menuText, PopupMenuCallback callback, object param = null)
	{
		PopupMenuItem item = new PopupMenuItem();
		// The menuText argument is a key looked up through StrInfo, not the text that is shown.
		item.menuText = StrInfo.GetVal(menuText);
		item.param = param;
        item.callback = callback;
		menuItems.Add(item);
	}

	public static void Show(GameObject go, List<PopupMenuItem> menuItems)
	{
		GameObject dlgPopupMenu = DlgUtil.ShowDlg("Dlg/PopupMenu",false);
		// The menu opens at the last UI event position converted by MainRoleCtrl.World2UI, and its
		// depth is set relative to go with an offset of 10.
		dlgPopupMenu.GetComponent<PopupMenu>().SetMenu(MainRoleCtrl.World2UI(UICamera.lastEventPosition), menuItems);
        DlgUtil.SetDlgDepthOnGameObject(dlgPopupMenu, go, 10);
	}
}
