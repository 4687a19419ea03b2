using UnityEngine;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// Item list for a fight turn, of the items a fight can use (u_f[1]; balls, u_f[0], have their own
/// button). Kind 1 lists the recovery items among them, which are then aimed at a team pet in
/// DlgFight_SelItemTarget; kind 0 lists the others, used on the pet now fighting. A row's tap shows
/// the item, the use button hands it on; the callback finally gets pet and item.
/// </summary>
public class DlgFight_SelItem : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnUse;
    public UILabel labTitle;
    public UILabel labEmpty;
    public UIScrollView listItems;

    static string[] titleName = new string[] { "战斗道具", "HP/PP回复" };

    int myKind;
    DelegateOnSetUseItemParam myCallback;
    ItemData curItem;
    DlgItems_CurItemInfo curItemInfo;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnUse.onClick.Add(new EventDelegate(OnBtnUse));
        labTitle.text = StrInfo.GetVal(titleName[myKind]);
        curItemInfo = DlgItems_CurItemInfo.CreateFor(transform, 0);
        BuildList();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    bool InKind(ItemInfo info)
    {
        if (info.u_f[1] == 0)
        {
            return false;
        }
        return myKind == 1 ? info.IsPoison() : !info.IsPoison();
    }

    void BuildList()
    {
        List<ItemData> items = new List<ItemData>();
        foreach (ItemData item in WorldProxy.instance.mainRole.itemMgr.table.Values)
        {
            if (item.cnt > 0 && item.info != null && item.info.hide == 0 && InKind(item.info))
            {
                items.Add(item);
            }
        }
        items.Sort((ItemData a, ItemData b) => { return a.id - b.id; });

        GameObject prefab = Resources.Load("Dlg/DlgShortcut_Item") as GameObject;
        for (int i = 0; i < items.Count; i++)
        {
            var go = Instantiate(prefab);
            go.transform.parent = listItems.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, -i * 100, 0);
            go.GetComponent<DlgShortcut_Item>().SetShortcut(items[i].id, items[i].info.GetName() + " x" + items[i].cnt, OnTapItem);
        }
        listItems.ResetPosition();

        labEmpty.gameObject.SetActive(items.Count == 0);
        curItem = items.Count > 0 ? items[0] : null;
        RefreshCurItem();
    }

    void OnTapItem(int itemId)
    {
        curItem = WorldProxy.instance.mainRole.itemMgr.FindItem(itemId);
        RefreshCurItem();
    }

    void RefreshCurItem()
    {
        curItemInfo.RefreshCurItemInfo(curItem, 0);
        btnUse.gameObject.SetActive(curItem != null);
    }

    void OnBtnUse()
    {
        if (curItem == null)
            return;
        PetData curPet = WorldProxy.instance.curFight.GetDownFighter(0).curPet;
        Destroy(gameObject);
        if (myKind == 1)
        {
            // The fighting pet starts selected; a second tap on a pet confirms.
            DlgFight_SelItemTarget.ShowFor(curItem, curPet, myCallback);
        }
        else
        {
            myCallback(curPet, curItem, null);
        }
    }

    /// <summary>
    /// kind 0: fight items, kind 1: recovery items.
    /// </summary>
    public static void Show(DelegateOnSetUseItemParam callback, int kind)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelItem", true);
        go.transform.parent = FightMonitor.cs.transform;
        DlgFight_SelItem dlg = go.GetComponent<DlgFight_SelItem>();
        dlg.myCallback = callback;
        dlg.myKind = kind;
    }
}
