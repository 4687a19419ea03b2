/*
 * One row of the lihui shop list. SetItem stores the entry, the tap callback and the mode, fills
 * the labels and calls Refresh. A tap passes the entry and the row back to that callback, so
 * SetItem must run before the row can be tapped.
 */
using UnityEngine;
using PokeMon;


public class DlgLihuiShopItem : MonoBehaviour {
	public UILabel labName;
	public UILabel labColor;
	public UILabel labPrice;
	public UILabel labBuy;
	public UIWidget goContainer;
	public GameObject goSel;

	public LihuiInfo myInfo;

	public delegate void OnTapItem( LihuiInfo info, DlgLihuiShopItem item );
	OnTapItem callback;
	int myMode = 0;

	void Start()
	{
		GetComponent<UIButton>().onClick.Add( new EventDelegate( OnTap ) );
		SetSelState( false );
	}

	void OnTap()
	{
		callback( myInfo, this );
	}

	void Update()
	{

	}

	public void SetSelState( bool bSel )
	{
		goSel.SetActive( bSel );
	}

	public void SetItem( LihuiInfo info, OnTapItem ontap, int mode )
	{
		callback = ontap;
		myInfo = info;
		myMode = mode;

		labName.text = info.GetName();
		labColor.text = info.color;
		labPrice.text = info.price.ToString();

		Refresh();
	}

	public void Refresh()
	{
		// Mode 0 shows the bought mark and greys the row when the role owns the entry; mode 1
		// hides both the price and the mark.
		if( myMode == 0 ) {
			if( WorldProxy.instance.mainRole.lihuiMgr.FindById( myInfo.id ) != null ) {
				labBuy.gameObject.SetActive( true );
				goContainer.color = Color.gray;
				goContainer.alpha = 0.8f;
			}else {
				labBuy.gameObject.SetActive(false );
			}
		}else {
			labBuy.gameObject.SetActive( false );
			labPrice.gameObject.SetActive( false );
		}
	}

}
