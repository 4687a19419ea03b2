/*
 * Item picker that shows one item at a time from a given list, with left and right arrows that
 * wrap around. Show creates the dialog under the fight monitor and calls SetData at once. SetData
 * sets the title, callback, pet, list and starting index. Use passes the pet and the shown item to
 * the callback, then closes the dialog.
 */
using UnityEngine;
using PokeMon;
using System.Collections.Generic;

public class DlgFight_UseItem : MonoBehaviour
{
	public UIButton btnUse;
	public UIButton btnBack;
	
	public UIButton btnLeft;
	public UIButton btnRight;
	
	public UILabel labItemName;
	public UILabel labItemCnt;
	public UILabel labItemDesc;
	public UISprite sprItem;
	
	public UILabel labTitle;
	public UISprite sprTitle;
	
	/// <summary>
	/// Parallel arrays indexed by titleIdx: entry i of titleName pairs with entry i of titleSpr, so
	/// valid indexes are 0 to 3.
	/// </summary>
	static string [] titleName = new string[]{"HP/PP回复", "状态治愈", "精灵球", "战斗道具"};
	static string [] titleSpr = new string[]{"bag_title_recover", "bag_title_tree", "bag_title_learning", "bag_title_thing"};
	
	int curBall;
	List<ItemData> balls;
	DelegateOnSetUseItemParam myCallback;
	PetData myPet;
	
	void Start ()
	{
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		btnUse.onClick.Add (new EventDelegate (OnBtnUse));
		btnLeft.onClick.Add (new EventDelegate (OnBtnLeft));
		btnRight.onClick.Add (new EventDelegate (OnBtnRight));
	}
		
	void OnBtnBack ()
	{
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
		
	void SetData (int titleIdx, List<ItemData> listItems, DelegateOnSetUseItemParam callback, ItemData curItem, PetData pet)
	{
		labTitle.text = titleName [titleIdx];
		sprTitle.spriteName = titleSpr [titleIdx];
		myCallback = callback;
		myPet = pet;
		balls = listItems;
		// The starting item is found by reference. If curItem isn't in the list, curBall keeps its
		// prior value, which is 0 on a new dialog.
		if (curItem == null) {
			curBall = 0;
		} else {
			for (int i = 0; i < balls.Count; i++) {
				if (balls [i] == curItem) {
					curBall = i;
					break;
				}
			}
		}
		SetItemInfo ();
	}
	
	void SetItemInfo ()
	{
		// Arrows appear only when there is more than one item to cycle through.
		btnLeft.gameObject.SetActive (balls.Count > 1);
		btnRight.gameObject.SetActive (balls.Count > 1);
		
		
		// The list must hold at least one item, because the current entry is read unconditionally.
		ItemData curBallInfo = balls [curBall];
		
		labItemName.text = curBallInfo.info.GetName ();
		labItemCnt.text = "x" + curBallInfo.cnt.ToString ();
		labItemDesc.text = curBallInfo.info.GetDesc ();
		sprItem.spriteName = curBallInfo.info.id.ToString ();
	}
	
	void OnBtnUse ()
	{		
		myCallback (myPet, balls [curBall], null);
		OnBtnBack ();
	}
		
	void OnBtnLeft ()
	{
		// Wraps around: with 3 items, Left from index 0 goes to 2, and Right from index 2 goes
		// back to 0.
		curBall--;
		if (curBall < 0) {
			curBall = balls.Count - 1;
		}
		SetItemInfo ();
	}
		
	void OnBtnRight ()
	{
		curBall++;
		if (curBall >= balls.Count) {
			curBall = 0;
		}
		SetItemInfo ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public static void Show (int titleIdx, List<ItemData> listItems, DelegateOnSetUseItemParam callback, ItemData curItem, PetData pet)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/Fight/DlgFight_UseItem", true);
		go.transform.parent = FightMonitor.cs.transform;
		DlgFight_UseItem dlg = go.GetComponent<DlgFight_UseItem> ();
		dlg.SetData (titleIdx, listItems, callback, curItem, pet);
	}
}
