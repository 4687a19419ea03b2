/*
 * Shows one species in the handbook grid and forwards taps to the owning DlgHandbookArea with the
 * species id. SetPetId must run before any tap, because it supplies both the parent dialog and the
 * PetInfo. The icon's look depends on the main role's pet history for that id.
 */
using UnityEngine;
using PokeMon;

public class PetIconForHandbookArea : MonoBehaviour {
    public UISprite sprIcon;
    private DlgHandbookArea dlgParent;
    private PetInfo myPet;
	// Use this for initialization
	void Start () {
        this.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapIcon));
	}

    private void OnTapIcon()
    {
        dlgParent.OnTapIcon(this.gameObject, myPet.id);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetPetId(int petId, DlgHandbookArea dlg)
    {
        dlgParent = dlg;
        myPet = PetInfo.GetInfo(petId, 0);
        Pet_History history = WorldProxy.instance.mainRole.petHistoryMgr.FindById(myPet.id);
        // With no history entry the slot shows a generic placeholder sprite, grayed, at unit
        // scale.
        if (history == null)
        {
            sprIcon.transform.localScale = Vector3.one;
            sprIcon.spriteName = "handbook_pet_sprint_icon";
            sprIcon.color = Color.gray;
        }
        else
        {
            PetDetail.SetPetIcon(myPet, sprIcon, 80);
            // A history entry with no data records still shows the real icon, but grayed.
            if (history.listData.Count == 0)
            {
                sprIcon.color = Color.gray;
            }
        }
    }
}
