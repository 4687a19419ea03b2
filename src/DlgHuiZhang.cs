/*
 * Badge gallery that pages through badge_box pages (2 by default) and shows the selected badge's
 * details. Pages report taps to OnSelBadge, which stores the id and restarts RefreshCurBadge to
 * fill the sprite, labels and NPC portrait. The arrows slide pages and hide at the first and last
 * page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DlgHuiZhang : MonoBehaviour
{
	public UIButton btnBack;
	public UISprite sprCurHuiZhang;
	public UIButton btnLeft;
	public UIButton btnRight;
	public UISprite[] sprHuizhang;
	public UILabel labName;
	public UILabel labMaster;
	public UILabel labDesc;
	public UITexture texNpc;
	public GameObject boxParent;

	int curBadge;
	int curBox;
	/// <summary>
	/// Holds one entry per page, and curBox indexes into it.
	/// </summary>
	List<BadgeBox> boxes = new List<BadgeBox>();

	void Start () 
	{
		btnBack.onClick.Add( new EventDelegate( OnBtnBack ) );
		btnLeft.onClick.Add( new EventDelegate( OnBtnLeft ) );
		btnRight.onClick.Add( new EventDelegate( OnBtnRight ) );

		CreateBadgeBoxes();
		RefreshArrowBtns();
	}

	void OnSelBadge( int badge )
	{
		curBadge = badge;
		StartCoroutine( RefreshCurBadge() );
	}
	
	void OnBtnBack()
	{
		GameObject.Destroy( gameObject );
		ResMgr.PlaySndForCond( "关闭界面" );
	}

	void OnBtnLeft()
	{
		if ( curBox > 0 )
		{
			// The current page slides out to x 720 while the previous page tweens to the centre
			// over 0.2 s.
			TweenPosition.Begin( boxes[curBox].gameObject, 0.2f, new Vector3( 720.0f, 0 ) );
			--curBox;
			TweenPosition.Begin( boxes[curBox].gameObject, 0.2f, new Vector3( 0, 0) ); 
		}

		RefreshArrowBtns();
	}

	void RefreshArrowBtns()
	{
		btnLeft.gameObject.SetActive( curBox > 0 );
		btnRight.gameObject.SetActive( curBox < PokeMon.ConstVal.GetVal( "badge_box", 2 ) - 1 );
	}

	void OnBtnRight()
	{
		if ( curBox < PokeMon.ConstVal.GetVal( "badge_box", 2 ) - 1 )
		{
			// The current page leaves to x -720 and the next page moves to the centre.
			TweenPosition.Begin( boxes[curBox].gameObject, 0.2f, new Vector3( -720.0f, 0 ) );
			++curBox;
			TweenPosition.Begin( boxes[curBox].gameObject, 0.2f, new Vector3( 0, 0) ); 
		}

		RefreshArrowBtns();
	}
	
	IEnumerator RefreshCurBadge()
	{
		// The sprite is named by the badge id, so badge 101 uses sprite "101".
		sprCurHuiZhang.spriteName = curBadge.ToString();
		sprCurHuiZhang.MakePixelPerfect();
		PokeMon.BadgeInfo info = PokeMon.BadgeInfo.GetInfo( curBadge );

		labName.text = info.GetName();
		labDesc.text = PokeMon.StrInfo.GetFormatVal( info.GetDesc() );
		labMaster.text = string.Format( PokeMon.StrInfo.GetVal( "馆主：{0}" ), info.npc_name );

		string abName = "npc_whole/" + info.npc_res;
		// Waits for bundle preparation before loading. If the bundle is null, the portrait is
		// cleared instead of keeping the last badge's.
		if ( ResMgr.cs.AssetBundleNeedPrepare( abName ) )
		{
			yield return StartCoroutine( ResMgr.cs.PrepareAssetBundle( abName ) );
		}
		AssetBundle ab = ResMgr.cs.LoadAssetBundle( abName, true );
		if ( ab != null )
		{
			texNpc.mainTexture = ab.LoadAsset<Texture2D>( info.npc_res );
			texNpc.MakePixelPerfect();
			texNpc.transform.localScale = new Vector3( 1.5f, 1.5f, 1 );
		}
		else
		{
			texNpc.mainTexture = null;
		}
	}

	void CreateBadgeBoxes()
	{
		for( int i = 1; i<= PokeMon.ConstVal.GetVal( "badge_box", 2 ); ++i )
		{
			boxes.Add( BadgeBox.Create( boxParent.transform, i, OnSelBadge ) );
		}

		if ( curBadge == 0 )
		{
			curBadge = 101;
		}
		StartCoroutine( RefreshCurBadge() );
	}

	void Update()
	{
		
	}

	public static void Show()
	{
		DlgUtil.ShowDlg( "Dlg/DlgHuiZhang", true );
	}
}
