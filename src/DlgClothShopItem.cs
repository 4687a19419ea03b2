/*
 * Drives one row of the clothing dialog. SetItem stores the part, id, mode and tap callback, fills
 * the labels from that part's info table, then Refresh shows ownership. A tap passes the stored
 * part, the id and the row itself back to the callback.
 */
using UnityEngine;

public class DlgClothShopItem : MonoBehaviour
{
	public delegate void OnTapItem(int part, int id, DlgClothShopItem item);

	void Start()
	{
		// Start runs after SetItem, which is called right after the row is created, so every row
		// begins deselected.
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
		SetSelState(false);
	}

	private void OnTap()
	{
		this.callback(myPart, myId, this);
	}

	void Update()
	{

	}

	public void SetSelState(bool bSel)
	{
		this.goSel.SetActive(bSel);
	}

	public void SetItem(int part, int id, OnTapItem ontap, int mode)
	{
		this.callback = ontap;
		this.myPart = part;
		this.myId = id;
		myMode = mode;
		// Parts outside these cases leave the labels as the prefab has them.
		switch((PokeMon.ClothInfo.Part)myPart)
		{
		case PokeMon.ClothInfo.Part.body:
		case PokeMon.ClothInfo.Part.cloth:
		case PokeMon.ClothInfo.Part.face:
		case PokeMon.ClothInfo.Part.hair:
		case PokeMon.ClothInfo.Part.hat:
		{
			var info = PokeMon.ClothInfo.GetInfo(myId);
			labName.text = info.showName;
			labColor.text = info.color;
			labPrice.text = info.price.ToString();
		}
			break;
		case PokeMon.ClothInfo.Part.hair_color:
		{
			var infoColor = PokeMon.ColorInfo.GetInfo(myId);
			labName.text = infoColor.GetName();
			labColor.text = string.Empty;
			labPrice.text = infoColor.price.ToString();
		}
			break;
		case PokeMon.ClothInfo.Part.tag:
		{
			var info = PokeMon.NameTagInfo.GetInfo(myId);
			labName.text = info.GetName();
			labColor.text = string.Empty;
			labPrice.text = info.price.ToString();
		}
			break;
		case PokeMon.ClothInfo.Part.bubble:
		{
			var info = PokeMon.BubbleInfo.GetInfo(myId);
			labName.text = info.GetName();
			labColor.text = string.Empty;
			labPrice.text = info.price.ToString();
		}
			break;
		}
		Refresh();
	}

	public void Refresh()
	{
		// In mode 0 an owned id shows labBuy and greys the container at 0.8 alpha, while an
		// unowned one only hides labBuy and leaves the container's color as is. Other modes hide
		// both the buy label and the price.
		if(myMode == 0)
		{
			if(PokeMon.WorldProxy.instance.mainRole.clothMgr.FindById(myId) != null)
			{
				labBuy.gameObject.SetActive(true);
				goContainer.color = Color.gray;
				goContainer.alpha = 0.8f;
			}
			else
			{
				labBuy.gameObject.SetActive(false);
			}
		}
		else
		{
			labBuy.gameObject.SetActive(false);
			labPrice.gameObject.SetActive(false);
		}
	}

	public UILabel labName;
	public UILabel labColor;
	public UILabel labPrice;
	public UILabel labBuy;
	public UIWidget goContainer;
	public GameObject goSel;
	public int myPart;
	public int myId;
	private OnTapItem callback;
	private int myMode;
}
