/*
 * Shows a pet's badge page with a row of toggles, one per pet bag slot. Show sets the pet through
 * SetPet before Start runs, so Start can select the toggle whose bag entry equals curPet. Picking
 * a toggle lifts it and shows that pet's name, level, sex icon and animation.
 */
using System;
using PokeMon;
using UnityEngine;

public class DlgPetBadge : MonoBehaviour {
	public PetData curPet;
	public UIButton btnBack;
	public UILabel[] labDesc;
	public UIToggle[] togsPets;
	public UISprite sprPet;
	public UILabel labPetName;
	public UILabel labLevel;
	public UISprite sprSex;
	public GameObject badgeContainer;
	// Use this for initialization
	void Start () {
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		int count = 0;
		int totalCount = WorldProxy.instance.mainRole.petMgr.bag.Count;
		foreach (UIToggle t in togsPets) {
			// The slot index is stored as the toggle's name, which OnPetChanged parses back to
			// look the pet up in the bag; slots with no pet are hidden.
			t.gameObject.name = count.ToString();
			PetData pet = null;
			if(WorldProxy.instance.mainRole.petMgr.bag.ContainsKey(count))
			{
				pet = WorldProxy.instance.mainRole.petMgr.bag[count];
			}
			if(pet == curPet)
			{
				t.value = true;
			}
			t.onChange.Add(new EventDelegate(OnPetChanged));
			t.gameObject.SetActive(pet != null);
			count++;
		}
	}

	void OnBtnBack()
	{
		Destroy (this.gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnPetChanged()
	{
		if (UIToggle.current.value) {
			Vector3 localPos = UIToggle.current.gameObject.transform.localPosition;
			// The selected toggle is raised to y 30; the deselected one drops back to 0 below.
			UIToggle.current.gameObject.transform.localPosition = new Vector3(localPos.x, 30, 0);
			int idx = Convert.ToInt32(UIToggle.current.name);
			SetPet(WorldProxy.instance.mainRole.petMgr.bag[idx]);
		}
		else
		{
			Vector3 localPos = UIToggle.current.gameObject.transform.localPosition;
			UIToggle.current.gameObject.transform.localPosition = new Vector3(localPos.x, 0, 0);
		}
	}

	void SetPet(PetData pet)
	{
		curPet = pet;
		labPetName.text = pet.name;
		labLevel.text = pet.lv.ToString();
		sprSex.spriteName = PetDetail.petSexSprite[pet.sex];
		sprSex.MakePixelPerfect();
		sprPet.GetComponent<PetAniOnUI> ().SetPet (curPet, 200);
	}

	public static void Show(PetData pet)
	{
		GameObject goDlg = DlgUtil.ShowDlg ("Dlg/DlgPetBadge", true);
		DlgPetBadge dlg = goDlg.GetComponent<DlgPetBadge> ();
		dlg.SetPet (pet);
	}
}
