/*
 * Purchase confirmation popup. Show creates it, stores the callback and puts the tips text in
 * labPrice; OK closes it and then invokes the callback, while Cancel only closes it.
 */
using UnityEngine;

public class DlgClothShop_Confirm : MonoBehaviour
{
	public delegate void OnConfirmBuy();
	
	// Use this for initialization
	void Start ()
	{
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		
	}
	
	private void OnBtnCancel()
	{
		Destroy(gameObject);
	}
	
	private void OnBtnOK()
	{
		// Destroy takes effect at the end of the frame, so the callback still runs.
		Destroy(gameObject);
		this.callback();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetCurrencyIcon(int currencyIcon)
	{
		// A negative icon hides the sprite; otherwise e.g. 2 selects the sprite currency2.
		if(currencyIcon < 0)
		{
			sprCurrency.gameObject.SetActive(false);
		}
		else
		{
			sprCurrency.spriteName = "currency" + currencyIcon;
		}
	}
	
	public static DlgClothShop_Confirm Show(string tips, DlgClothShop_Confirm.OnConfirmBuy callback)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgClothShop_Confirm", true);
		DlgClothShop_Confirm dlg = go.GetComponent<DlgClothShop_Confirm>();
		dlg.callback = callback;
		dlg.labPrice.text = tips;
		return dlg;
	}
	public UILabel labPrice;
	public UIButton btnOK;
	public UIButton btnCancel;
	public UISprite sprCurrency;
	private OnConfirmBuy callback;
}
