/*
 * One purchase cell. SetIapItem, called by DlgIap, stores the parent and entry and fills the
 * labels, and a tap hands the entry back.
 */
using UnityEngine;
using PokeMon;

public class DlgIap_Item : MonoBehaviour
{
	public UILabel labRmb;
	public UILabel labD;
	public UISprite sprIcon;
	IapInfo myInfo=null;
	DlgIap dlgParent;

	void Start () 
	{
		this.GetComponent<UIButton>().onClick.Add( new EventDelegate( OnTap ) );
	}

	void OnTap()
	{
		dlgParent.OnTapItem( myInfo );
	}

	void Update()
	{
		
	}

	public void SetIapItem( DlgIap dlg, IapInfo info )
	{
		dlgParent = dlg;
		myInfo = info;

		labRmb.text = info.GetName();
		labD.text = info.d.ToString()+StrInfo.GetVal("点券");
		// The sprite name is the prefix followed by the entry id.
		sprIcon.spriteName = "sponsor_money"+info.id;
		sprIcon.MakePixelPerfect();
	}
}
