using UnityEngine;
using PokeMon;

/// <summary>
/// The whole catalogue as a grid of HandbookPetItem cells, one per base form. A cell's first tap
/// selects it (SetCurSel), a second tap opens its detail. The search button opens the search.
/// </summary>
public class DlgHandbookGlobal : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnSearch;
    public UIScrollView listPets;
    public UILabel labCount;

    /// <summary>
    /// The selected cell; HandbookPetItem compares itself with it.
    /// </summary>
    public HandbookPetItem curSel;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));

        labCount.text = WorldProxy.instance.mainRole.petHistoryMgr.CountGet.ToString() + "/" + PetInfo.handbookGlobal.Count.ToString();

        GameObject prefab = Resources.Load("Dlg/Prefab/HandbookPetItem") as GameObject;
        for (int i = 0; i < PetInfo.handbookGlobal.Count; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            // Each cell is named after its pet id, so a cell can be told from the others.
            go.name = PetInfo.handbookGlobal[i].id.ToString();
            go.transform.parent = listPets.transform;
            go.transform.localScale = Vector3.one;
            // Four columns 150 apart centred on x=0, rows 150 apart going down from y=0.
            go.transform.localPosition = new Vector3(-225 + (i % 4) * 150, -(i / 4) * 150, 0);
            go.GetComponent<HandbookPetItem>().SetPet(PetInfo.handbookGlobal[i], this);
        }
        listPets.ResetPosition();
    }

    public void SetCurSel(HandbookPetItem item)
    {
        // A destroyed cell compares equal to null, so a stale selection is skipped.
        if (curSel != null)
        {
            curSel.sprSel.enabled = false;
        }
        curSel = item;
        if (curSel != null)
        {
            curSel.sprSel.enabled = true;
        }
    }

    void OnBtnSearch()
    {
        DlgHandbookSearch.Show();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgHandbookGlobal");
    }
}
