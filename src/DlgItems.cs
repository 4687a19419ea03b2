using UnityEngine;
using LitJson;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// The bag: the role's items sorted into kinds by their bag text, one tab per kind, with the
/// chosen item's details below the list. Use acts on the chosen item: a mount is ridden, an item
/// for pets asks which pet in DlgItems_SelPet, an item for the map is used at once. Opened by
/// ShowForChatAttach, the same button hands the item id to the chat instead.
/// </summary>
public class DlgItems : MonitorBase
{
    public UIButton btnBack;
    public UIToggle[] togKinds;
    public UIScrollView listItems;
    public UIButton btnUse;
    public UILabel labUse;
    public UIButton btnShortcut;
    public UILabel labShortcut;
    public UILabel labEmpty;

    /// <summary>
    /// Tab titles, in tab order. Kind 3 holds everything not in another kind.
    /// </summary>
    public static string[] kindName = new string[] { "回复", "树果", "招式", "道具", "重要" };

    public ItemData curItem;
    /// <summary>
    /// The pet chosen in DlgItems_SelPet; PetBtnInDlgItems highlights it.
    /// </summary>
    public PetData curPet;
    /// <summary>
    /// Called when the bag closes, so the opener can refresh what the bag may have changed.
    /// </summary>
    public DelegateNoParam onDestroyCallback;

    int curKind = 0;
    DelegateIntParam chatCallback;
    DlgItems_CurItemInfo curItemInfo;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnUse.onClick.Add(new EventDelegate(OnBtnUse));
        btnShortcut.onClick.Add(new EventDelegate(OnBtnShortcut));
        curItemInfo = DlgItems_CurItemInfo.CreateFor(transform, 0);

        // The values are set before the handlers are added, so only one list build happens here.
        for (int i = 0; i < togKinds.Length; i++)
        {
            togKinds[i].value = (i == curKind);
        }
        for (int i = 0; i < togKinds.Length; i++)
        {
            togKinds[i].onChange.Add(new EventDelegate(OnTogKind));
        }

        if (chatCallback != null)
        {
            labUse.text = StrInfo.GetVal("发送");
            btnShortcut.gameObject.SetActive(false);
        }
        else
        {
            labUse.text = StrInfo.GetVal("使用");
        }

        MonitorEvent("ItemData");
        MonitorEvent("RoleItems");
        BuildList();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (onDestroyCallback != null)
        {
            onDestroyCallback();
        }
    }

    void OnItemData(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnRoleItems(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnTogKind()
    {
        // onChange also fires for the tab turning off; only the one turning on rebuilds.
        if (UIToggle.current.value)
        {
            // A tab's kind is its place in togKinds.
            curKind = System.Array.IndexOf(togKinds, UIToggle.current);
            // Only one tab is on at a time; the others turning off are ignored above.
            for (int i = 0; i < togKinds.Length; i++)
            {
                if (i != curKind)
                {
                    togKinds[i].value = false;
                }
            }
            curItem = null;
            BuildList();
        }
    }

    /// <summary>
    /// 0 recovery, 1 berries, 2 skill books, 4 key items and mounts, 3 everything else.
    /// </summary>
    public static int GetItemKind(ItemInfo info)
    {
        if (info.IsPoison())
            return 0;
        if (info.IsBerry())
            return 1;
        if (info.IsSkillBook())
            return 2;
        if (info.IsKeyItem() || info.IsRide())
            return 4;
        return 3;
    }

    /// <summary>
    /// Items held (count above 0), known to the item table and not hidden, of one kind, by id.
    /// </summary>
    public static List<ItemData> GetItemsOfKind(int kind)
    {
        List<ItemData> list = new List<ItemData>();
        foreach (ItemData item in WorldProxy.instance.mainRole.itemMgr.table.Values)
        {
            if (item.cnt > 0 && item.info != null && item.info.hide == 0 && GetItemKind(item.info) == kind)
            {
                list.Add(item);
            }
        }
        list.Sort((ItemData a, ItemData b) => { return a.id - b.id; });
        return list;
    }

    void BuildList()
    {
        // Destroy is deferred to the end of the frame, so the loop sees every old row.
        for (int i = 0; i < listItems.transform.childCount; i++)
        {
            Destroy(listItems.transform.GetChild(i).gameObject);
        }

        List<ItemData> items = GetItemsOfKind(curKind);
        GameObject prefab = Resources.Load("Dlg/DlgShortcut_Item") as GameObject;
        for (int i = 0; i < items.Count; i++)
        {
            var go = Instantiate(prefab);
            // Each row is named after its item id, so a row can be told from the others.
            go.name = items[i].id.ToString();
            go.transform.parent = listItems.transform;
            go.transform.localScale = Vector3.one;
            // Rows run down 100 units apart from y=0.
            go.transform.localPosition = new Vector3(0, -i * 100, 0);
            go.GetComponent<DlgShortcut_Item>().SetShortcut(items[i].id, items[i].info.GetName() + " x" + items[i].cnt, OnTapItem);
        }
        listItems.ResetPosition();

        // The chosen item stays chosen while it is still in this kind; otherwise the first row is.
        if (curItem != null && !items.Contains(curItem))
        {
            curItem = null;
        }
        if (curItem == null && items.Count > 0)
        {
            curItem = items[0];
        }
        labEmpty.gameObject.SetActive(items.Count == 0);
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
        if (chatCallback == null)
        {
            bool canShortcut = curItem != null && (curItem.info.IsRide() || curItem.info.u_m > 0);
            btnShortcut.gameObject.SetActive(canShortcut);
            if (canShortcut)
            {
                labShortcut.text = WorldProxy.instance.mainRole.HasShortcut(curItem.id) ? StrInfo.GetVal("移出快捷栏") : StrInfo.GetVal("放入快捷栏");
            }
        }
    }

    void OnBtnShortcut()
    {
        if (curItem == null)
            return;
        WorldProxy.instance.mainRole.ToggleShortcut(curItem.id);
        RefreshCurItem();
    }

    /// <summary>
    /// Items that are equipped, taught or used on one pet.
    /// </summary>
    public static bool IsItemForPet(ItemInfo info)
    {
        return info.equip > 0 || info.u_p > 0 || info.IsSkillBook();
    }

    void OnBtnUse()
    {
        if (curItem == null)
            return;

        if (chatCallback != null)
        {
            // Destroyed first, so the chat may open other dialogs from its callback.
            Destroy(gameObject);
            chatCallback(curItem.id);
            return;
        }

        ItemInfo info = curItem.info;
        if (info.IsRide())
        {
            MainRoleCtrl.SetRide(curItem.id);
            Destroy(gameObject);
        }
        else if (IsItemForPet(info))
        {
            curPet = null;
            DlgItems_SelPet.Show(this);
        }
        else if (info.u_m > 0)
        {
            // The server answers with ItemData, which rebuilds the list.
            MainRoleCtrl.cs.WantUseItem(curItem.id);
        }
        else
        {
            DlgTips.Show(StrInfo.GetVal("这个物品现在不能使用"));
        }
    }

    /// <summary>
    /// Called by DlgItems_SelPet once a pet is confirmed. Equipment goes into the pet's item slot;
    /// a skill book is checked against the pet first and, if the pet already knows four skills,
    /// asks which one to forget; anything else is used on the pet by the server.
    /// </summary>
    public void UseItemToPet(PetData pet)
    {
        if (curItem == null || pet == null)
            return;

        ItemInfo info = curItem.info;
        if (info.IsSkillBook())
        {
            int sk = info.sk;
            if (pet.GetSkillIdx(sk) >= 0)
            {
                DlgTips.Show(StrInfo.GetVal("已学会"));
            }
            else if (!SkillBookRule.BeValid(pet.id, pet.idex, sk))
            {
                DlgTips.Show(StrInfo.GetVal("不能学"));
            }
            else if (pet.SkillCount < pet.skills.Length)
            {
                SendUseItemToPet(pet, curItem.id, 0);
            }
            else
            {
                DlgSelSkillToForget.Show(pet, sk, OnSelSkillToForget, curItem.id);
            }
        }
        else if (info.equip > 0 && info.u_p == 0)
        {
            WorldProxy.instance.mainRole.SetPetItem(pet, curItem.id);
            BuildList();
        }
        else
        {
            SendUseItemToPet(pet, curItem.id, 0);
        }
    }

    void OnSelSkillToForget(PetData pet, int skToForget, int skToLearn, object param)
    {
        // 0 means the player backed out and keeps the old skills.
        if (skToForget > 0)
        {
            SendUseItemToPet(pet, System.Convert.ToInt32(param), skToForget);
        }
    }

    /// <summary>
    /// The same UseItem request as using an item on the map, with the target pet's guid and, for a
    /// skill book, the skill to forget (0 for none).
    /// </summary>
    void SendUseItemToPet(PetData pet, int itemId, int skToForget)
    {
        JsonData jd = new JsonData();
        jd["id"] = WorldProxy.instance.mainRole.id.ToJsonData();
        jd["item"] = itemId;
        jd["pet"] = pet.guid;
        jd["del"] = skToForget;
        WorldProxy.instance.SendDataToServer("UseItem", jd);
    }

    public static DlgItems Show(int kind)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems");
        DlgItems dlg = go.GetComponent<DlgItems>();
        dlg.curKind = kind;
        return dlg;
    }

    /// <summary>
    /// Opens the bag for choosing an item to attach to a chat line; the callback gets its id.
    /// </summary>
    public static DlgItems ShowForChatAttach(DelegateIntParam callback)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems");
        DlgItems dlg = go.GetComponent<DlgItems>();
        dlg.chatCallback = callback;
        return dlg;
    }
}
