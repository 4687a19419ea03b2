/*
 * One cell of the PvP shop. SetShopItem reads the shop entry at an index, shows either a cookie or
 * an item together with count and price, and stores a callback that a tap invokes with that index.
 * Refresh can be called again later to update the sold-out label from today's purchase counter.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpShop_Item : MonoBehaviour
{
    public UISprite sprCookie;

    public UISprite sprItem;

    public UILabel labName;

    public UILabel labCnt;

    public UILabel labPrice;

    public UILabel labSold;

    private int myIdx;

    private DelegateIntParam callback;

    private void Start()
    {
        base.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    private void OnTap()
    {
        callback(myIdx);
    }

    private void Update()
    {
    }

    public void Refresh()
    {
        // A positive daily counter keyed by PvpShopBuy plus the index marks the entry as already
        // bought today.
        if (WorldProxy.instance.mainRole.today.GetVal("PvpShopBuy" + myIdx) > 0)
        {
            labSold.text = StrInfo.GetVal("售罄");
        }
        else
        {
            labSold.text = string.Empty;
        }
    }

    public void SetShopItem(int idx, DelegateIntParam func)
    {
        callback = func;
        myIdx = idx;
        PvpShopItem pvpShopItem = WorldProxy.instance.pvpShop.items[idx];
        if (pvpShopItem.t == 0)
        {
            sprCookie.gameObject.SetActive(true);
            sprItem.gameObject.SetActive(false);
            CookieInfo infoByKey = CookieInfo.GetInfoByKey(pvpShopItem.item_id);
            labName.text = infoByKey.GetName();
            // Cookie sprites use the id divided by 100 as three digits, plus any remainder: id
            // 2503 gives 025_3, while id 2500 gives 025.
            sprCookie.spriteName = (infoByKey.id / 100).ToString("D3");
            if (infoByKey.id % 100 > 0)
            {
                sprCookie.spriteName = sprCookie.spriteName + "_" + (infoByKey.id % 100);
            }
        }
        else
        {
            sprCookie.gameObject.SetActive(false);
            sprItem.gameObject.SetActive(true);
            ItemInfo info = ItemInfo.GetInfo(pvpShopItem.item_id);
            labName.text = info.GetName();
            sprItem.spriteName = info.icon;
        }
        labCnt.text = "x" + pvpShopItem.item_cnt;
        labPrice.text = pvpShopItem.price.ToString();
        Refresh();
    }
}
