/*
 * One shop row. SetShopItem stores the parent and item and fills in the name, price and currency
 * icon. Each frame the row shows its selection marker while the parent's curItem is this item, and
 * a tap forwards the item to the parent.
 */
using UnityEngine;
using PokeMon;

public class DlgShop_Item : MonoBehaviour
{
    public UILabel labName;
    public UILabel labPrice;
    public UISprite sprCurrency;
    public GameObject goSel;
    DlgShop dlgParent;
    ShopItemData myItem;

    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap()
    {
        dlgParent.OnTapItem(myItem);
    }

    void Refresh()
    {
        labName.text = ItemInfo.GetInfo(myItem.item_id).GetName();
        labPrice.text = myItem.price_cnt.ToString();
        sprCurrency.spriteName = ItemInfo.GetInfo(myItem.price_id).icon;
        sprCurrency.MakePixelPerfect();
        // Price ids 990001 to 990003 get a black tint at native size. Other currency icons are
        // white and are set to 40x40 when either side exceeds 40.
        if (myItem.price_id >= 990001 && myItem.price_id <= 990003)
        {
            sprCurrency.color = Color.black;
        }
        else
        {
            sprCurrency.color = Color.white;
            if (sprCurrency.width > 40 || sprCurrency.height > 40)
            {
                sprCurrency.width = 40;
                sprCurrency.height = 40;
            }
        }
    }

    void Update()
    {
        goSel.SetActive(dlgParent.curItem == myItem);
    }

    public void SetShopItem(DlgShop dlg,ShopItemData item)
    {
        dlgParent = dlg;
        myItem = item;
        Debug.Log("setshopitem "+ item.item_id);
        Refresh();
    }
}
