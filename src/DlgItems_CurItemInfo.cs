using UnityEngine;
using PokeMon;

/// <summary>
/// Panel describing one item: icon, name, count and description. The bag and the shop both put
/// one on themselves with CreateFor. In shop mode (3) it also shows how much of the price currency
/// the role holds, and the count line tells how many of the item are already in the bag.
/// </summary>
public class DlgItems_CurItemInfo : MonoBehaviour
{
    public UISprite sprItem;
    public UILabel labItemName;
    public UILabel labItemCnt;
    public UILabel labItemDesc;
    public UISprite sprCurrency;
    public UILabel labCurrency;

    /// <summary>
    /// 0 for the bag, 3 for a shop.
    /// </summary>
    public int mode;

    public void RefreshCurItemInfo(ItemData item, int currencyType)
    {
        sprCurrency.gameObject.SetActive(mode == 3);
        labCurrency.gameObject.SetActive(mode == 3);
        if (mode == 3)
        {
            ItemInfo currency = ItemInfo.GetInfo(currencyType);
            if (currency != null)
            {
                sprCurrency.spriteName = currency.icon;
            }
            labCurrency.text = WorldProxy.instance.mainRole.itemMgr.GetItemCount(currencyType).ToString();
        }

        // A null item (nothing chosen, or an empty bag) leaves the panel blank.
        if (item == null || item.info == null)
        {
            sprItem.spriteName = string.Empty;
            labItemName.text = string.Empty;
            labItemCnt.text = string.Empty;
            labItemDesc.text = string.Empty;
            return;
        }

        sprItem.spriteName = item.info.icon;
        labItemName.text = item.info.GetName();
        if (mode == 3)
        {
            labItemCnt.text = StrInfo.GetVal("拥有") + " " + WorldProxy.instance.mainRole.itemMgr.GetItemCount(item.id).ToString();
        }
        else
        {
            labItemCnt.text = "x" + item.cnt.ToString();
        }
        labItemDesc.text = item.info.GetDesc();
    }

    public static DlgItems_CurItemInfo CreateFor(Transform tParent, int mode)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Dlg/Prefab/DlgItems_CurItemInfo")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        DlgItems_CurItemInfo info = go.GetComponent<DlgItems_CurItemInfo>();
        info.mode = mode;
        return info;
    }
}
