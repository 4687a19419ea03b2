/*
 * Fight dialog that shows six pet slots for the player's side. The static cs points at the live
 * instance. Tapping a pet opens DlgFight_SelPet2 with the same callback and parameter and closes
 * this dialog, so the final choice is reported from there. Back reports null through the callback.
 */
using UnityEngine;
using PokeMon;

public class DlgFight_SelPet : MonoBehaviour {
	public static DlgFight_SelPet cs;
	public GameObject goPetsParent;
	public UIButton btnBack;
	public GameObject goBg;
	
	public PetData curPet;
	public DelegateOnChoosePet callback;
	object callbackParam;

	void Start () {
		cs = this;
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		goBg.transform.localScale = DlgUtil.bgScale;
		RefreshList();
	}
	
	void OnDestroy()
	{
		// The static is cleared only if it still points to this instance, so destroying an older
		// dialog can't null out a newer one.
		if (cs == this)
		{
			cs = null;
		}
	}
	
	void RefreshList()
	{
		for (int i = 0; i < goPetsParent.transform.childCount; i++)
		{
			// Unity defers Destroy to the end of the frame, so childCount stays fixed while this
			// loop walks the children by index.
			Destroy(goPetsParent.transform.GetChild(i).gameObject);
		}
        GameObject goPetPrefab = Resources.Load("Dlg/fight/Pet4FightSel") as GameObject ;

        FightTeam team = WorldProxy.instance.curFight.GetDownFighter(0).team;
        for (int i = 0; i < 6; i++)
        {
			GameObject go = GameObject.Instantiate<GameObject>(goPetPrefab);
			go.transform.parent = goPetsParent.transform;
			go.transform.localScale = Vector3.one;
			// Even slots go in the left column at x = -176, odd slots in the right at x = 176,
			// with the right column 40 units lower. Each pair drops 180 rows: slot 0 is at (-176,
			// -36), slot 1 at (176, -76) and slot 2 at (-176, -216).
			go.transform.localPosition = new Vector3(176 * (i % 2 == 0 ? -1 : 1), (i % 2 == 0 ? -36 : -76) - i / 2 * 180);
			
			PetData pet = null;
			// Slots beyond the team size still get a prefab, with a null pet.
			if (team.pets.Count > i)
			{
				pet = team.pets[i];
			}
			go.GetComponent<Pet4FightSel>().SetPet(pet, new DelegateObjParam(OnTapPet), this);
		}
	}
	
	void OnBtnBack()
	{
		if (callback != null)
		{
			callback(null, callbackParam);
		}
		
		CloseDlg();
	}
	
	void OnTapPet(object obj)
	{
		PetData pet = obj as PetData;
		//返回宠物
        curPet = pet;
        DlgFight_SelPet2.Show(pet, callback, callbackParam);
			
        CloseDlg();
	}
	
	public void OnChangePet(PetData myPet)
	{
		if (callback != null)
		{
			callback(myPet, callbackParam);
		}	
		CloseDlg();
	}
	
	public void CloseDlg()
	{
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static void ChoosePet(DelegateOnChoosePet callback, object callbackParam)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_SelPet", true);
		DlgFight_SelPet dlg = go.GetComponent<DlgFight_SelPet>();
		dlg.callback = callback;
		dlg.callbackParam = callbackParam;
	}
}
