using UnityEngine;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// Catalogue search. Each criterion (attribute, body type, colour) is a HandbookSearchItem row
/// showing its current option; tapping it lists the options in DlgHandbookSearchSub. Option 0 of
/// every criterion is "any". The search lists the met pets that match every criterion.
/// </summary>
public class DlgHandbookSearch : MonoBehaviour
{
    public static DlgHandbookSearch cs;

    public static string[] searchTitle = new string[] { "属性", "体型", "颜色" };

    public UIButton btnBack;
    public UIButton btnSearch;
    public GameObject goSearchItems;
    public UIScrollView listResult;
    public UILabel labResultCnt;

    /// <summary>
    /// Chosen option index for each criterion, 0 meaning any.
    /// </summary>
    int[] curOpt = new int[searchTitle.Length];
    /// <summary>
    /// Attribute ids in the same order as the attribute options after "any".
    /// </summary>
    List<int> attrIds = new List<int>();

    void Awake()
    {
        cs = this;
        foreach (AttrInfo info in InfoMgr<AttrInfo>.table.Values)
        {
            attrIds.Add(info.id);
        }
    }

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));
        RefreshSearchItems();
        labResultCnt.text = string.Empty;
    }

    void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public string[] GetSearchOpts(int itemIdx)
    {
        List<string> opts = new List<string>();
        opts.Add(StrInfo.GetVal("不限"));
        if (itemIdx == 0)
        {
            foreach (int attrId in attrIds)
            {
                opts.Add(AttrInfo.GetInfo(attrId).GetName());
            }
        }
        else if (itemIdx == 1)
        {
            opts.AddRange(PetInfo.bodyTypes);
        }
        else
        {
            opts.AddRange(PetInfo.colors);
        }
        return opts.ToArray();
    }

    public string GetSearchOptsCurVal(int itemIdx)
    {
        return GetSearchOpts(itemIdx)[curOpt[itemIdx]];
    }

    public void OnTapSearchItem(int itemIdx)
    {
        DlgHandbookSearchSub.Show(itemIdx);
    }

    /// <summary>
    /// Called by DlgHandbookSearchSub with the option chosen for a criterion.
    /// </summary>
    public void SetSearchOpt(int itemIdx, int optIdx)
    {
        curOpt[itemIdx] = optIdx;
        RefreshSearchItems();
    }

    void RefreshSearchItems()
    {
        for (int i = 0; i < goSearchItems.transform.childCount; i++)
        {
            Destroy(goSearchItems.transform.GetChild(i).gameObject);
        }
        GameObject prefab = Resources.Load("Dlg/Prefab/HandbookSearchItem") as GameObject;
        for (int i = 0; i < searchTitle.Length; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            // Rows are named after their criterion index.
            go.name = i.ToString();
            go.transform.parent = goSearchItems.transform;
            go.transform.localScale = Vector3.one;
            // Rows run down 90 units apart from y=0.
            go.transform.localPosition = new Vector3(0, -i * 90, 0);
            go.GetComponent<HandbookSearchItem>().SetSearchItem(this, i);
        }
    }

    bool Match(PetInfo pet)
    {
        if (curOpt[0] > 0 && !pet.HasAttr(attrIds[curOpt[0] - 1]))
            return false;
        if (curOpt[1] > 0 && pet.body_type != PetInfo.bodyTypes[curOpt[1] - 1])
            return false;
        if (curOpt[2] > 0 && pet.color_in_book != PetInfo.colors[curOpt[2] - 1])
            return false;
        return true;
    }

    void OnBtnSearch()
    {
        List<PetInfo> result = new List<PetInfo>();
        foreach (PetInfo pet in PetInfo.handbookGlobal)
        {
            // Pets never met stay unknown, so they are not found.
            if (WorldProxy.instance.mainRole.petHistoryMgr.FindById(pet.id) == null)
                continue;
            if (Match(pet))
            {
                result.Add(pet);
            }
        }

        for (int i = 0; i < listResult.transform.childCount; i++)
        {
            Destroy(listResult.transform.GetChild(i).gameObject);
        }
        GameObject prefab = Resources.Load("Dlg/Prefab/HandbookSearchResultItem") as GameObject;
        for (int i = 0; i < result.Count; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            // Each result is named after its pet id.
            go.name = result[i].id.ToString();
            go.transform.parent = listResult.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, -i * 100, 0);
            go.GetComponent<HandbookSearchResultItem>().SetItem(result[i], result);
        }
        listResult.ResetPosition();
        labResultCnt.text = result.Count.ToString();
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgHandbookSearch");
    }
}
