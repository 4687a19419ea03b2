using UnityEngine;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// Asks which pet in the bag the bag's chosen item is for. The first tap on a pet selects it
/// (DlgItems.curPet), a second tap on the selected pet uses the item on it and closes.
/// </summary>
public class DlgItems_SelPet : MonoBehaviour
{
    public UIButton btnBack;
    public UILabel labTitle;
    public GameObject goPetsParent;

    DlgItems dlgItems;
    List<PetBtnInDlgItems> petBtns = new List<PetBtnInDlgItems>();

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        labTitle.text = string.Format(StrInfo.GetVal("要对哪只精灵使用{0}？"), dlgItems.curItem.info.GetName());
        BuildList();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void BuildList()
    {
        GameObject prefab = Resources.Load("Dlg/Prefab/PetBtnInDlgItems") as GameObject;
        PetMgr petMgr = WorldProxy.instance.mainRole.petMgr;
        int idx = 0;
        // Bag slots 0 to 5; empty slots get no row.
        for (int s = 0; s < 6; s++)
        {
            if (!petMgr.bag.ContainsKey(s))
                continue;
            GameObject go = Instantiate(prefab) as GameObject;
            // Each row is named after its pet's guid, so a row can be told from the others.
            go.name = petMgr.bag[s].guid;
            go.transform.parent = goPetsParent.transform;
            go.transform.localScale = Vector3.one;
            // Rows run down 120 units apart from y=300.
            go.transform.localPosition = new Vector3(0, 300 - idx * 120, 0);
            PetBtnInDlgItems btn = go.GetComponent<PetBtnInDlgItems>();
            btn.SetPet(this, dlgItems, petMgr.bag[s]);
            btn.RefreshState();
            petBtns.Add(btn);
            idx++;
        }
    }

    public void OnTapPet(PetData pet)
    {
        if (dlgItems.curPet == pet)
        {
            Destroy(gameObject);
            dlgItems.UseItemToPet(pet);
        }
        else
        {
            dlgItems.curPet = pet;
            foreach (PetBtnInDlgItems btn in petBtns)
            {
                btn.RefreshState();
            }
        }
    }

    public static DlgItems_SelPet Show(DlgItems dlg)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgItems_SelPet");
        DlgItems_SelPet sel = go.GetComponent<DlgItems_SelPet>();
        sel.dlgItems = dlg;
        return sel;
    }
}
