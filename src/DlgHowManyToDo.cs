/*
 * Quantity picker for selling an owned item or buying a shop item, starting at one. ShowSell or
 * ShowBuy creates the dialog and sets one item field plus the callback. Start wires the buttons
 * and runs the first Refresh, which picks its branch by the field that is set. Add and Dec keep
 * curCnt within the limits and redraw, and OK passes the count to the callback and closes the
 * dialog.
 */
using UnityEngine;

public class DlgHowManyToDo : MonoBehaviour
{
	public UILabel labelTitle;
	public UILabel labBtnOK;
	public UILabel labCnt;
	public UILabel labTotalPrice;
	public UISprite sprPrice;
	public UIButton btnAdd;
	public UIButton btnDec;
	public UIButton btnOK;
	public UIButton btnClose;

	PokeMon.DelegateIntParam callback;
	/// <summary>
	/// Non-null means sell mode everywhere; otherwise itemToBuy is read.
	/// </summary>
	PokeMon.ItemData itemToSell;
	PokeMon.ShopItemData itemToBuy;
	int curCnt = 1;

	void Start () 
	{
		btnClose.onClick.Add( new EventDelegate( OnBtnClose ) );
		btnOK.onClick.Add( new EventDelegate( OnBtnOK ) );
		btnAdd.onClick.Add( new EventDelegate( OnBtnAdd ) );
		btnDec.onClick.Add( new EventDelegate( OnBtnDec ) );

		btnAdd.GetComponent<UIEventTrigger>().onPress.Add( new EventDelegate( OnPressAdd ) );
		btnAdd.GetComponent<UIEventTrigger>().onRelease.Add( new EventDelegate( OnReleaseAdd ) );
		btnDec.GetComponent<UIEventTrigger>().onPress.Add( new EventDelegate( OnPressDec ) );
		btnDec.GetComponent<UIEventTrigger>().onRelease.Add( new EventDelegate( OnReleaseDec ) );

		Refresh();
	}

	void OnPressAdd()
	{
		// After a 0.5 s hold it steps every 0.05 s, so a two-second hold adds about 30 on top of
		// the click.
		this.InvokeRepeating( "OnBtnAdd", 0.5f, 0.05f );
	}

	void OnReleaseAdd()
	{
		// Stops every Invoke on this component, including a repeat started by the other button.
		CancelInvoke();
	}

	void OnPressDec()
	{
		this.InvokeRepeating( "OnBtnDec", 0.5f, 0.05f );
	}

	void OnReleaseDec()
	{
		CancelInvoke();
	}
	
	void OnBtnClose()
	{
		GameObject.Destroy( gameObject );
	}

	void OnBtnOK()
	{
		callback.Invoke( curCnt );
		OnBtnClose();
	}

	void OnBtnAdd()
	{
		if ( itemToSell != null )
		{
			if ( curCnt < itemToSell.cnt )
			{
				++curCnt;
				Refresh();
			}
		}
		else
		{
			PokeMon.ItemInfo item = PokeMon.ItemInfo.GetInfo( itemToBuy.item_id );
			int bagCnt = PokeMon.WorldProxy.instance.mainRole.itemMgr.GetItemCount( itemToBuy.item_id );
			// Buy checks run in turn: bag stack room (stack 0 means unlimited), enough of the
			// price item for one more, then the shop cap (item_cnt 0 means none). With stack 99
			// and 97 in the bag, curCnt can reach 2 but not 3.
			if ( curCnt + bagCnt < item.stack || item.stack == 0 )
			{
				// With price_cnt 10 and 35 held, curCnt stops at 3 because 4*10 exceeds 35, and
				// that press shows the shortage tip.
				if ( ( curCnt + 1 ) * itemToBuy.price_cnt <= PokeMon.WorldProxy.instance.mainRole.itemMgr.GetItemCount( itemToBuy.price_id  ) )
				{
					if ( curCnt < itemToBuy.item_cnt || itemToBuy.item_cnt == 0 )
					{
						++curCnt;
						Refresh();
					}
				}
				else
				{
					DlgTips.Show( PokeMon.StrInfo.Format( "{0}不足", PokeMon.ItemInfo.GetInfo( itemToBuy.price_id ).GetName() ) );
				}
			}
		}
	}

	void OnBtnDec()
	{
		if ( curCnt > 1 )
		{
			--curCnt;
			Refresh();
		}
	}

	void Refresh()
	{
		if ( itemToSell != null )
		{
			labelTitle.text = string.Format( PokeMon.StrInfo.GetVal( "how_many_to_sell" ), itemToSell.info.GetName() );
			labBtnOK.text = PokeMon.StrInfo.GetVal( "出售" );
			labCnt.text = "x" + curCnt.ToString();
			labTotalPrice.text = ( curCnt * itemToSell.info.sell ).ToString();
		}
		else
		{
			labelTitle.text = string.Format( PokeMon.StrInfo.GetVal( "how_many_to_buy" ), PokeMon.ItemInfo.GetInfo( itemToBuy.item_id ).GetName() );

			// The fame level name is green when the player's state reaches fame_need, and red when
			// it is lower or no record exists.
			if(itemToBuy.fame_id > 0 && itemToBuy.fame_need>0){
				PokeMon.FameInfo fameinfo = PokeMon.FameInfo.GetInfo(itemToBuy.fame_id );
				string colorStr="[00ff00]";
				PokeMon.Fame fameData = PokeMon.WorldProxy.instance.mainRole.fameMgr.FindById(fameinfo.id);
				if(fameData==null || fameData.GetState()<itemToBuy.fame_need){
					colorStr="[ff0000]";
				}
				// Argument 0 is the level name, 1 is the fame name and 2 is the color tag, and [-]
				// closes the color.
				labelTitle.text+=string.Format("\n{1}"+PokeMon.StrInfo.GetVal("声望达到{2}{0}[-]可购买"),
				                               PokeMon.StrInfo.GetVal(PokeMon.FameInfo.fameStateName[itemToBuy.fame_need]),
				                               fameinfo.GetName(),
				                               colorStr);
			}

			labBtnOK.text = PokeMon.StrInfo.GetVal( "购买" );
			labCnt.text = "x" + curCnt.ToString();
			labTotalPrice.text = ( curCnt * itemToBuy.price_cnt ).ToString();
			sprPrice.spriteName = PokeMon.ItemInfo.GetInfo( itemToBuy.price_id ).icon;
			sprPrice.MakePixelPerfect();
		}
	}

	void Update()
	{
		
	}

	public static void ShowSell( PokeMon.ItemData item, PokeMon.DelegateIntParam callback )
	{
		// Start has not run yet, so the fields set below are in place for its first Refresh.
		GameObject dlg = DlgUtil.ShowDlg( "Dlg/DlgHowManyToDo", true );
		DlgHowManyToDo script = dlg.GetComponent<DlgHowManyToDo>();
		script.itemToSell = item;
		script.callback = callback;
	}

	public static void ShowBuy( PokeMon.ShopItemData itemBuy, PokeMon.DelegateIntParam callback )
	{
		GameObject dlg = DlgUtil.ShowDlg( "Dlg/DlgHowManyToDo", true );
		DlgHowManyToDo script = dlg.GetComponent<DlgHowManyToDo>();
		script.itemToBuy = itemBuy;
		script.callback = callback;
	}
}
