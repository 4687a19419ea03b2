using UnityEngine;
using PokeMon;

/// <summary>
/// One region's catalogue as a grid of PetIconForHandbookArea icons. Tapping an icon selects it
/// and names the pet (unmet pets stay "?"); tapping the selected icon of a met pet opens its
/// detail, browsing within the region.
/// </summary>
public class DlgHandbookArea : MonoBehaviour
{
    public UIButton btnBack;
    public UILabel labTitle;
    public UILabel labCount;
    public UILabel labSelName;
    public UISprite sprSel;
    public UIScrollView listPets;

    RegionInfo myRegion;
    int curSelPet = 0;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        labTitle.text = myRegion.GetName() + StrInfo.GetVal("hb_suffix");
        labCount.text = WorldProxy.instance.mainRole.petHistoryMgr.CountGetInRegion(myRegion).ToString() + "/" + myRegion.total.ToString();
        labSelName.text = string.Empty;
        sprSel.enabled = false;

        GameObject prefab = Resources.Load("Dlg/Prefab/PetIconForHandbookArea") as GameObject;
        for (int i = 0; i < myRegion.handbook.Count; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            // Each icon is named after its pet id, so an icon can be told from the others.
            go.name = myRegion.handbook[i].id.ToString();
            go.transform.parent = listPets.transform;
            go.transform.localScale = Vector3.one;
            // Five columns 120 apart centred on x=0, rows 120 apart going down from y=0.
            go.transform.localPosition = new Vector3(-240 + (i % 5) * 120, -(i / 5) * 120, 0);
            go.GetComponent<PetIconForHandbookArea>().SetPetId(myRegion.handbook[i].id, this);
        }
        listPets.ResetPosition();
    }

    public void OnTapIcon(GameObject icon, int petId)
    {
        PetInfo pet = PetInfo.GetInfo(petId, 0);
        Pet_History history = WorldProxy.instance.mainRole.petHistoryMgr.FindById(petId);
        if (curSelPet == petId)
        {
            if (history != null)
            {
                DlgHandbookDetail.Show(pet, myRegion.handbook);
            }
            return;
        }

        curSelPet = petId;
        sprSel.enabled = true;
        sprSel.transform.position = icon.transform.position;
        // Unmet pets keep their name hidden, as their icon is.
        labSelName.text = pet.id.ToString("D3") + "  " + (history == null ? "?" : pet.GetName());
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show(int region)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgHandbookArea");
        go.GetComponent<DlgHandbookArea>().myRegion = RegionInfo.GetInfo(region);
    }
}
