using UnityEngine;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// One catalogue entry, in two panels: the detail page (HandbookDetail) and the animated view
/// (HandbookLook) that steps through the forms the player has caught. Up and down move through the
/// list the entry was opened from (the whole catalogue when none was given), skipping pets the
/// player has never met, and in the view also pets never caught.
/// </summary>
public class DlgHandbookDetail : MonoBehaviour
{
    public HandbookDetail panelDetail;
    public HandbookLook panelLook;
    public PetAniOnUI petAni;

    public PetInfo curPet;
    public Pet_History petHis;
    /// <summary>
    /// Index into petHis.listData shown in the view.
    /// </summary>
    public int curSub;

    List<PetInfo> listPet;
    bool bLook = false;

    void Start()
    {
        ShowView(false);
    }

    void SetPet(PetInfo pet)
    {
        curPet = pet;
        petHis = WorldProxy.instance.mainRole.petHistoryMgr.FindById(pet.id);
        curSub = 0;
    }

    bool CanShow(PetInfo pet, bool forLook)
    {
        Pet_History ph = WorldProxy.instance.mainRole.petHistoryMgr.FindById(pet.id);
        if (ph == null)
            return false;
        return !forLook || ph.listData.Count > 0;
    }

    /// <summary>
    /// Switches between the detail page (false) and the animated view (true).
    /// </summary>
    public void ShowView(bool look)
    {
        bLook = look;
        panelDetail.gameObject.SetActive(!bLook);
        panelLook.gameObject.SetActive(bLook);
        petAni.gameObject.SetActive(bLook);
        curSub = 0;
        Refresh();
    }

    void Refresh()
    {
        if (bLook)
        {
            if (petHis == null || petHis.listData.Count == 0)
                return;
            PetHistorySub sub = petHis.listData[curSub];
            PetInfo form = PetInfo.GetInfo(curPet.id, sub.idex);
            if (form == null)
            {
                form = curPet;
            }
            petAni.SetPet(form, sub.shiny, sub.sex, 240);
            panelLook.Refresh(this);
        }
        else
        {
            panelDetail.Refresh(this);
        }
    }

    void Move(int step, bool forLook)
    {
        int idx = listPet.IndexOf(curPet);
        // Stops at the ends of the list; a pet that cannot be shown is stepped over.
        for (idx += step; idx >= 0 && idx < listPet.Count; idx += step)
        {
            if (CanShow(listPet[idx], forLook))
            {
                SetPet(listPet[idx]);
                Refresh();
                return;
            }
        }
    }

    public void SetPrev(bool forLook)
    {
        Move(-1, forLook);
    }

    public void SetNext(bool forLook)
    {
        Move(1, forLook);
    }

    /// <summary>
    /// Previous caught form in the view.
    /// </summary>
    public void SetLeft()
    {
        if (curSub > 0)
        {
            curSub--;
            Refresh();
        }
    }

    public void SetRight()
    {
        if (curSub < petHis.listData.Count - 1)
        {
            curSub++;
            Refresh();
        }
    }

    public static void Show(PetInfo pet, List<PetInfo> list)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgHandbookDetail");
        DlgHandbookDetail dlg = go.GetComponent<DlgHandbookDetail>();
        dlg.listPet = list != null ? list : PetInfo.handbookGlobal;
        dlg.SetPet(pet);
    }
}
