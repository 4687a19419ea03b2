/*
 * One row of a popup menu. SetMenuItem stores the item and its callback and shows the item's text,
 * and a button tap passes the stored item back to that callback, so SetMenuItem must run before
 * any tap.
 */
using UnityEngine;

public class PrefabPopupMenuItem : MonoBehaviour {
	public UILabel labMenu;
	public UIButton btnMenu;
    private PopupMenuCallback callback;
	private PopupMenuItem myItem;

	// Use this for initialization
	void Start () {
		btnMenu.onClick.Add(new EventDelegate(OnTap));
	}

	private void OnTap()
	{
        callback(myItem);
	}
	
	public void SetMenuItem(PopupMenuItem item, PopupMenuCallback func)
	{
		myItem = item;
		labMenu.text = myItem.menuText;
		callback = func;
	}
}
