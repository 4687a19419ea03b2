/*
 * Shop dialog. Show assigns the ShopData right after ShowDlg returns, and Start then builds one
 * DlgShop_Item row per shop item. The selection lives in curItem, which each row reads every frame
 * to show its highlight. A first tap on a row selects it; a second tap opens the quantity dialog.
 * That quantity is checked against fame and the per-item limit before a Buy request is sent.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgShop : MonitorBase
{
    public UIScrollView listItems;
    public UIButton btnBack;
    public ShopItemData curItem;
    DlgItems_CurItemInfo curItemInfo;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnClose));
        curItemInfo = DlgItems_CurItemInfo.CreateFor(transform, 3);
        MonitorEvent("ItemData");
        BuildShopList();
    }

    void OnBtnClose()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void BuildShopList()
    {
        // Destroy is deferred until the end of the frame, so childCount and GetChild indexes stay
        // stable while this loop removes rows.
        for (int i = 0; i < listItems.transform.childCount; ++i)
        {
            Destroy(listItems.transform.GetChild(i).gameObject);
        }
        GameObject prefab = Resources.Load("Dlg/Prefab/DlgShop_Item") as GameObject;
        for (int i = 0; i < shop.shopItems.Count; ++i)
        {
            var go = Instantiate(prefab);
            go.transform.parent = listItems.transform;
            go.transform.localScale = Vector3.one;
            // Rows step 94 units down from 318: row 0 at 318 and row 3 at 36.
            go.transform.localPosition = new Vector3(0, 318 - 94 * i, 0);
            go.GetComponent<DlgShop_Item>().SetShopItem(this, shop.shopItems[i]);
            // The first item becomes the selection and its price_id sets the currency; a price_id
            // of 0 falls back to 990001, the field's default.
            if (curItem == null)
            {
                curItem = shop.shopItems[i];
                currencyType = shop.shopItems[i].price_id;
                if (currencyType == 0)
                    currencyType = 990001;
            }
        }
        listItems.ResetPosition();
        RefreshCurInfo();
    }
    
    void OnItemData()
    {
        RefreshCurInfo();
    }

    void RefreshCurInfo()
    {
        if (curItem == null)
        {
            curItemInfo.RefreshCurItemInfo(null, currencyType);
        }
        else
        {
            ItemData item = new ItemData();
            item.id = curItem.item_id;
            item.cnt = curItem.item_cnt;
            curItemInfo.RefreshCurItemInfo(item, currencyType);
            // Items with a fame requirement get an extra line. Its markup is green when the role's
            // fame state meets fame_need, and red when it falls short or the role has no such
            // fame.
            if (curItem.fame_id > 0 && curItem.fame_need > 0)
            {
                FameInfo fame = FameInfo.GetInfo(curItem.fame_id);
                string cr = "[00ff00]";
                Fame role_fame = WorldProxy.instance.mainRole.fameMgr.FindById(fame.id);
                if (role_fame == null || role_fame.GetState() < curItem.fame_need)
                {
                    cr = "[ff0000]";
                }
                // Format arguments: {0} is the required state name, {1} the fame name and {2} the
                // color tag.
                curItemInfo.labItemDesc.text += string.Format("\n{1}" + StrInfo.GetVal("声望达到{2}{0}[-]可购买"),
                    StrInfo.GetVal(FameInfo.fameStateName[curItem.fame_need]),
                    fame.GetName(), cr);
            }
        }
    }
    int currencyType = 990001;

    public void OnTapItem(ShopItemData item)
    {
        // First tap selects a row; tapping the already selected row opens the buy count dialog.
        if (curItem != item)
        {
            curItem = item;
            RefreshCurInfo();
        }
        else
        {
            DlgHowManyToDo.ShowBuy(curItem, OnConfirmBuy);
        }
    }

    void OnConfirmBuy(int cnt)
    {
        JsonData jd = new JsonData();
        jd["item"] = curItem.item_id;
        jd["cnt"] = cnt;
        if (curItem.fame_id > 0 && curItem.fame_need > 0)
        {
            FameInfo fame = FameInfo.GetInfo(curItem.fame_id);
            // If the fame info is missing, the fame check is skipped and the purchase goes ahead.
            if (fame != null)
            {
                Fame role_fame = WorldProxy.instance.mainRole.fameMgr.FindById(curItem.fame_id);
                if (role_fame == null || role_fame.GetState() < curItem.fame_need)
                {
                    DlgTips.Show("声望不足！");
                    return;
                }
            }
        }
        // A positive item_cnt acts as a remaining purchase limit. With 5 left, buying 3 leaves 2
        // and refreshes the panel, while asking for 6 shows a tip and sends nothing.
        if (curItem.item_cnt > 0)
        {
            if (curItem.item_cnt < cnt)
            {
                DlgTips.Show("购买数量超过了限购数");
                return;
            }
            else
            {
                curItem.item_cnt -= cnt;
                if (curItem.item_cnt > 0)
                    RefreshCurInfo();
            }
        }
        WorldProxy.instance.SendDataToServer("Buy", jd);
    }

    void Update()
    {

    }

    public static void Show(ShopData shop)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgShop");
        go.GetComponent<DlgShop>().shop = shop;
    }

    ShopData shop;
}
