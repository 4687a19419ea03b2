/*
 * Shop and wardrobe dialog for the role's lihui parts: in mode 0 it lists every open entry for the
 * selected tab, unowned first, and in mode 1 only the entries the role owns. Tabs map to part
 * numbers, and RebuildShopItems fills the scroll list with DlgLihuiShopItem rows whose taps come
 * back through OnTapItem. OnTapItem edits the lihuiPreview copy and reloads the preview textures
 * through RefreshPreview. Buying goes through a confirm dialog and a BuyLihui server request whose
 * reply is handled by OnBuyLihuiRes. In mode 1, OnBtnChange writes the preview back to the role
 * and sends SetLihui.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using PokeMon;

public class DlgLihuiShop : MonitorBase
{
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

	public UITexture[] texPreview;
    public UITexture texPreview6_2;

	int mode = 0; //0-购买  1-使用

	//---------------
	int curTab;
	int curItemPrice; //当前物品价格

	DlgLihuiShopItem curItem;

	/// <summary>
	/// Separate object filled in Start from the role's serialized data; taps and take-off edit only
	/// this until OnBtnChange writes it back. The slot index is the part number minus one.
	/// </summary>
	RoleLihuiData lihuiPreview = new RoleLihuiData();

	/// <summary>
	/// Seconds left before the selected-item tips fade out; Update counts it down, and a negative
	/// value means idle.
	/// </summary>
	float curItemTipsLife = 0;
	bool bFirst = true;

    void OnFightStart()
    {
        Destroy( this.gameObject );
    }

	void Start ()
	{
		lihuiPreview.FromJsonData( WorldProxy.instance.mainRole.lihui.ToJsonData() );//复制一份，预览用

        this.MonitorEvent( "FightStart" );

		btnBack.onClick.Add( new EventDelegate( OnBtnBack ) );
		btnTakeOff.onClick.Add( new EventDelegate( OnBtnTakeOff ) );

		// mode is read here, so Show or InitDlg must set it before Start runs; buy mode hides the
		// change button, and use mode hides the coin display.
		if( mode == 0 ) {
			btnChange.gameObject.SetActive( false );
		}
		else {
			labCoin.transform.parent.gameObject.SetActive( false );
			btnChange.onClick.Add( new EventDelegate( OnBtnChange ) );
		}

		for( int i = 0; i < tabs.Length; i++ ) {
			var toggle = tabs[i];
			// Each tab is named by its 1-based index, which OnTabChange parses back as the part
			// id, so the first tab lists part 1.
			toggle.name = (i+1).ToString();
			toggle.onChange.Add( new EventDelegate( OnTabChange ) );
		}

		tabs[0].value = true;

		StartCoroutine( RefreshPreview() );

		goCurItemTips.alpha = 0;

		labCoinName.text = ItemInfo.GetInfo( 990002 ).GetName();
		labCoin.text = WorldProxy.instance.mainRole.itemMgr.D.ToString();

		MonitorEvent( "BuyLihuiRes" );
		MonitorEvent( "ItemData" );
	}

	void OnItemData( WorldEvent oneEvent )
	{
		labCoin.text = WorldProxy.instance.mainRole.itemMgr.D.ToString();
	}

	void OnTabChange()
	{
		int id = System.Convert.ToInt32( UIToggle.current.name );
		if( UIToggle.current.value ) {
			curTab = id;
			// Take-off is offered only for parts other than 1, 2, 3 and 6.
			btnTakeOff.gameObject.SetActive( !(curTab == 1 || curTab == 2 || curTab == 3 || curTab == 6) );

			// The first selection only clears the flag; each later switch stops every running
			// coroutine on this dialog, including a half-finished list build, before the new build
			// starts.
			if( bFirst ) {
				bFirst = !bFirst;
			} else {
				StopAllCoroutines();
			}

			StartCoroutine( RebuildShopItems( id ) );
		}
	}

	IEnumerator RefreshPreview()
	{
		yield return null;//延时是为了让Tex 的mainTexture属性被清掉

		Debug.Log( "RefreshPreview " );

        // Every texture is cleared first, so slots holding id 0 and the second part-6 image end up
        // empty unless reloaded below.
        texPreview6_2.mainTexture = null;

		for( int i = 0; i < lihuiPreview.lihui.Length; ++i ) {
			texPreview[i].mainTexture = null;
		}

		for( int i = 0; i < lihuiPreview.lihui.Length; ++i ) {
			if( lihuiPreview.lihui[i] > 0 ) {
				var info = LihuiInfo.GetInfo( lihuiPreview.lihui[i] );

				// Each slot's image comes from the asset bundle named after info.res[0], which is
				// prepared asynchronously first when ResMgr reports that it needs it.
				string abName = "role_photo/" + info.res[0];
				if( ResMgr.cs.AssetBundleNeedPrepare( abName ) ) {
					yield return StartCoroutine( ResMgr.cs.PrepareAssetBundle( abName ) );
				}

				AssetBundle ab = ResMgr.cs.LoadAssetBundle( abName, true );
				if( ab != null ) {
					texPreview[i].mainTexture = ab.LoadAsset<Texture2D>( info.res[0] );
                    texPreview[i].MakePixelPerfect();
                    texPreview[i].transform.localPosition = new Vector3( info.x, info.y, 0 );
                    
				}
                else {
					Debug.LogError( "Load AB fail. " + "role_photo/" + info.res[0] );
                }

                // Part 6 entries carry a second image, res[1], which is shown in texPreview6_2 at
                // x2, y2.
                if (info.part == 6)
                {
                    abName = "role_photo/" + info.res[1];
				    if( ResMgr.cs.AssetBundleNeedPrepare( abName ) ) {
					    yield return StartCoroutine( ResMgr.cs.PrepareAssetBundle( abName ) );
				    }

				    AssetBundle ab1 = ResMgr.cs.LoadAssetBundle( abName, true );
				    if( ab1 != null ) {
					    texPreview6_2.mainTexture = ab1.LoadAsset<Texture2D>( info.res[1] );
                        texPreview6_2.MakePixelPerfect();
                        texPreview6_2.transform.localPosition = new Vector3( info.x2, info.y2, 0 );
                    
				    }
                    else {
					    Debug.LogError( "Load AB fail. " + "role_photo/" + info.res[1] );
                    }
                }
                

			}else {
				texPreview[i].mainTexture = null;
			}
		}
	}

	IEnumerator RebuildShopItems( int tabId )
	{
		Debug.Log( "lihui " + InfoMgr<LihuiInfo>.table.Count );
		// Old rows are removed and the selection reset; the frame wait lets destroyed rows leave
		// the hierarchy, so childCount below counts only new rows.
		listView.transform.DestroyChildren();

		labEmpty.gameObject.SetActive( false );

		curItem = null;
		yield return null;

		GameObject prefab = Resources.Load( "Dlg/Prefab/DlgLihuiShop_Item" ) as GameObject;

		if( mode == 0 ) {
			List<LihuiInfo> listToShow = new List<LihuiInfo>();
			foreach( LihuiInfo info in InfoMgr<LihuiInfo>.table.Values ) {
				if( info.part == tabId ) {
                    // Only entries with open equal to 0 are sold; an empty sex string matches
                    // either sex, otherwise it must equal the string picked from visual.sex.
                    if( info.open != 0 ) continue;
					if( info.sex != string.Empty ) {
						if( info.sex != (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男" ) ) continue;
					}

					listToShow.Add( info );
				}
			}

			yield return null;

			var lihuiMgr = WorldProxy.instance.mainRole.lihuiMgr;
			// Unowned entries sort before owned ones, with ties by ascending id: with 9 unowned
			// and 5 owned, 9 comes first; with both unowned, 5 comes before 9.
			listToShow.Sort( ( LihuiInfo left, LihuiInfo right ) => {
				var roleLeft = lihuiMgr.FindById( left.id );
				var roleRight = lihuiMgr.FindById( right.id ); 

				if( roleLeft != null && roleRight == null ) {
					return 1;
				}
				
				if( roleLeft == null && roleRight != null ) {
					return -1;
				}

				return left.id - right.id;
			} );

			foreach( var info in listToShow ) {
				GameObject item = Instantiate( prefab ) as GameObject;
				item.transform.parent = listView.transform;
				item.transform.localScale = Vector3.one;
				// Rows stack downward from y 270 in steps of 108, giving 270, 162, 54; childCount
				// already includes the new row, hence the minus one.
				item.transform.localPosition = new Vector3( 0, 270-(listView.transform.childCount-1)*108, 0 );

				item.GetComponent<DlgLihuiShopItem>().SetItem( info, OnTapItem, mode );

				yield return null;
			}

			listView.ResetPosition();

			labEmpty.gameObject.SetActive( listView.transform.childCount == 0 );
			labEmpty.text = string.Format( StrInfo.GetFormatVal( "当前没有{0}" ), LihuiInfo.PartNames[tabId] );
		}else {
			// Use mode lists only owned entries in table order, with the same part and sex filters
			// but no open filter and no sort.
			foreach( var roleLh in WorldProxy.instance.mainRole.lihuiMgr.table.Values ) {
				var info = LihuiInfo.GetInfo( roleLh.id );
				if( info.part == tabId ) {
					if( info.sex != string.Empty ) {
						if( info.sex != (WorldProxy.instance.mainRole.visual.sex == 0 ? "女" : "男" ) ) continue;
					}

					GameObject item = Instantiate( prefab ) as GameObject;
					item.transform.parent = listView.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = new Vector3( 0, 270-(listView.transform.childCount-1)*108, 0 );

					item.GetComponent<DlgLihuiShopItem>().SetItem( info, OnTapItem, mode );
					yield return null;
				}
			}

			listView.ResetPosition();
			labEmpty.gameObject.SetActive( listView.transform.childCount == 0 );
			labEmpty.text = string.Format( StrInfo.GetFormatVal( "当前没有{0}" ), LihuiInfo.PartNames[tabId] );
		}
	}

	void OnTapItem( LihuiInfo info, DlgLihuiShopItem item )
	{
		Debug.Log( "Tap info " + info.GetName() );
		// Every tap puts the entry into its part's preview slot and reloads the preview.
		lihuiPreview.lihui[info.part-1] = info.id;
		StartCoroutine( RefreshPreview() );

		// A first tap selects the row and shows its name and color in the tips for about two
		// seconds; a tap on the row that is already selected asks to buy it if the role doesn't
		// own it.
		if( item != curItem ) {
			if( curItem != null ) {
				curItem.SetSelState( false );
			}

			item.SetSelState( true );

			curItem = item;
			labLeft.text = info.GetName();
			labRight.text = info.color;

			goCurItemTips.alpha = 1;
			curItemTipsLife = 2;
		}else {
			//请求购买
			if( WorldProxy.instance.mainRole.lihuiMgr.FindById( info.id ) == null ) {
				string text = string.Format( StrInfo.GetFormatVal( "{0},确定购买吗？" ), info.price );
				DlgClothShop_Confirm.Show( text, OnConfirmBuy );
			}else {
				Debug.Log( "已经拥有" + info.GetName() );
			}
		}
	}

	void OnConfirmBuy()
	{
		JsonData jsonData = new JsonData();
		// Uses the selected row, which OnTapItem set before showing the confirmation.
		jsonData["buy"] = curItem.myInfo.id;
		WorldProxy.instance.SendDataToServer( "BuyLihui", jsonData );
	}

	void OnBuyLihuiRes( WorldEvent oneEvent )
	{
		// A nonzero res is a failure whose error text is shown; on success the selected row
		// refreshes to its owned look.
		if( oneEvent.GetJsonInt( "res" ) != 0 ) {
			DlgMsg.Show( oneEvent.GetJsonStr( "error" ), 5, null );
		}else {
			if( curItem != null ) {
				curItem.Refresh();
			}

			List<string> tips = new List<string>();
			tips.Add( StrInfo.GetFormatVal( "非常感谢！" ) );
			tips.Add( StrInfo.GetFormatVal( "要换装的话，\n请到附近的试衣间！" ) );

			DlgClothShop_Talk.Show( tips );
		}
	}

	void OnBtnBack()
	{
		Destroy( this.gameObject );
	}

	void OnBtnTakeOff()
	{
		// Clears the preview slot of the current tab's part; the role's data stays unchanged until
		// OnBtnChange.
		lihuiPreview.lihui[curTab-1] = 0;
		StartCoroutine( RefreshPreview() );
	}

	void OnBtnChange()
	{
		// The role's lihui is overwritten locally before SetLihui is sent, without waiting for a
		// server reply.
		WorldProxy.instance.mainRole.lihui.FromJsonData( lihuiPreview.ToJsonData() );

		JsonData jsonData = new JsonData();
		jsonData["lihui"] = lihuiPreview.ToJsonData();

		WorldProxy.instance.SendDataToServer( "SetLihui", jsonData );
	}

	void Update()
	{
		// The value starts at 0, so the first frame starts one fade on the already hidden tips,
		// then goes negative and idle; a tap resets it to 2.
		if( curItemTipsLife >= 0  ){
			curItemTipsLife -= Time.deltaTime;
			if( curItemTipsLife <= 0 ) {
				TweenAlpha.Begin( goCurItemTips.gameObject, 0.2f, 0 );
			}
		}
	}

	void InitDlg( JsonData jsonParam )
	{
		mode = System.Convert.ToInt32( (string)jsonParam["param"] );
	}

	public static void Show( int mode = 0 )
	{
		// mode is set right after creation; Unity calls Start later, before the first Update, so
		// Start sees the value.
		GameObject go = DlgUtil.ShowDlg( "Dlg/DlgLihuiShop", true );
		go.GetComponent<DlgLihuiShop>().mode = mode;
	}
}
