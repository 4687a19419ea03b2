/*
 * Shows a pet's details and skills in one of four modes held in showForWhat, which Show,
 * ShowForChoosePet, ShowForChatAttach and ShowForChatContent set to 0 to 3. ShowFor sets the mode;
 * InitData then chooses the buttons, creates the PetSkills and PetDetail child views and fills
 * them, all before Start builds the pet bag toggles for modes below 3. A "PetData" event refills
 * the view from the bag slot in petIdx, and the change-pet button hands curPet and the stored
 * parameter to the callback before closing.
 */
using System;
using UnityEngine;
using PokeMon;

public delegate void DelegateOnChoosePet(PetData pet, object param);

public class DlgPetDetail : MonitorBase {
	public PetData curPet;
	public UIToggle[] togsPets;
	public UIButton btnBack;
	public UIButton btnMedal;
	PetSkills petSkills;
	PetDetail petDetail;
	public UIButton btnChangePet;
	int showForWhat;
	int petIdx;
	DelegateOnChoosePet callback;
	object callbackParam;
	// Use this for initialization
	void Start () {
		MonitorEvent ("PetData");
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		btnMedal.onClick.Add (new EventDelegate (OnBtnMedal));
		btnChangePet.onClick.Add (new EventDelegate (OnBtnChangePet));
		btnMedal.gameObject.SetActive (false);
		if(showForWhat < 3)
		{
			// Each toggle is named after its bag slot. The toggle holding curPet is selected, and
			// its slot is kept in petIdx for OnPetData. Occupied slots show the icon of the pet's
			// ball item, or the sprite "160001" when that item has no info.
			int count = 0;
			foreach (UIToggle t in togsPets) {
				t.gameObject.name = count.ToString();
				PetData pet = null;
				if(WorldProxy.instance.mainRole.petMgr.bag.ContainsKey(count))
				{
					pet = WorldProxy.instance.mainRole.petMgr.bag[count];
				}
				if(pet == curPet)
				{
					t.value = true;
					petIdx = count;
				}
				t.onChange.Add(new EventDelegate(OnPetChanged));
				t.gameObject.SetActive(pet != null);
				if(pet != null)
				{
					ItemInfo ii = ItemInfo.GetInfo(pet.ball);
					if(ii != null)
					{
						t.gameObject.GetComponent<UISprite>().spriteName = ii.icon;
					}
					else
					{
						t.GetComponent<UISprite>().spriteName = "160001";
					}
				}
				count++;
			}
		}
		else if(showForWhat == 3)
		{
			// Mode 3 hides every bag toggle.
			foreach (UIToggle t in togsPets) {
				t.gameObject.SetActive(false);
			}
		}
	}

	void OnPetData(WorldEvent oneEvent)
	{
		Debug.Log ("OnPetData");
		// Mode 3 has no bag row, so petIdx was never set from it and no refresh is made.
		if (showForWhat == 3)
			return;
		SetPet (WorldProxy.instance.mainRole.petMgr.bag [petIdx]);
	}

	public static PetDetail CreatePetDetail(Transform t)
	{
		GameObject goInfo = (GameObject)Instantiate (Resources.Load ("Dlg/prefab/PetDetailInfo"));
		goInfo.transform.parent = t;
		goInfo.transform.localScale = Vector3.one;
		goInfo.transform.localPosition = Vector3.zero;
		return goInfo.GetComponent<PetDetail> ();
	}
	public static PetSkills CreatePetSkills(Transform t)
	{
		GameObject go = (GameObject)Instantiate (Resources.Load ("Dlg/prefab/PetSkills"));
		go.transform.parent = t;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go.GetComponent<PetSkills> ();
	}

	void OnPetChanged()
	{
		if (UIToggle.current.value) {
			Vector3 localPos = UIToggle.current.gameObject.transform.localPosition;
			UIToggle.current.gameObject.transform.localPosition = new Vector3(localPos.x, 30, 0);
			petIdx = Convert.ToInt32(UIToggle.current.name);
			// Picking the slot that already shows curPet changes nothing; any other slot gets a
			// RotationBall of 360 over 0.3 s and becomes the shown pet.
			if(curPet != WorldProxy.instance.mainRole.petMgr.bag[petIdx])
			{
				RotationBall.AttachGameObject(UIToggle.current.gameObject, 360, 0.3f);
				SetPet(WorldProxy.instance.mainRole.petMgr.bag[petIdx]);
			}
		}
		else
		{
			Vector3 localPos = UIToggle.current.gameObject.transform.localPosition;
			UIToggle.current.gameObject.transform.localPosition = new Vector3(localPos.x, 0, 0);
			int idx = Convert.ToInt32(UIToggle.current.name);
			if(curPet == WorldProxy.instance.mainRole.petMgr.bag[idx])
			{
				RotationBall.AttachGameObject(UIToggle.current.gameObject, -360, 0.3f);
			}
		}
	}

	void OnBtnBack()
	{
		Destroy (base.gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}

	void OnBtnMedal()
	{
		DlgPetBadge.Show (curPet);
	}

	void OnBtnChangePet()
	{
		// InitData turns this button on only in modes 1 and 2 with a callback.
		if (callback != null)
			callback (curPet, callbackParam);
		OnBtnBack ();
	}

	void InitData(PetData pet, DelegateOnChoosePet cb, object cbParam)
	{
		callback = cb;
		callbackParam = cbParam;
		curPet = pet;
		if (showForWhat < 3) {
			if (callback != null) {
				if (showForWhat == 1) {
					btnChangePet.GetComponentInChildren<UILabel> ().text = StrInfo.GetVal ("调换");
					// Swapping is offered only for a living pet other than the one passed in; the
					// server's ChoosePet passes its JSON, and then any living pet can be chosen.
					btnChangePet.gameObject.SetActive (curPet.Alive () && (!(cbParam is PetData) || (cbParam as PetData).guid != curPet.guid));
					btnMedal.gameObject.SetActive (false);
				} else if (showForWhat == 2) {
					btnChangePet.gameObject.SetActive (true);
					btnChangePet.GetComponentInChildren<UILabel> ().text = StrInfo.GetVal ("选定");
					btnMedal.gameObject.SetActive (false);
				}
			}
			else
			{
				btnChangePet.gameObject.SetActive(false);
				btnMedal.gameObject.SetActive(true);
			}
		}
		else
		{
			btnChangePet.gameObject.SetActive(false);
			btnMedal.gameObject.SetActive(false);
			// Mode 3 raises this panel's depth by 500 here; ShowFor also calls DeltaPanelDepth
			// with 500 for modes 2 and 3.
			GetComponent<UIPanel>().depth += 500;
		}
		// The child views are created once and reused, and PetDetail learns the mode before its
		// first SetPet.
		if(petSkills == null)
			petSkills = CreatePetSkills (this.transform);
		if(petDetail == null)
		{
			petDetail = CreatePetDetail (this.transform);
			petDetail.showForWhat = showForWhat;
		}
		
		SetPet (pet);
	}

	void SetPet(PetData pet)
	{
		curPet = pet;
		petSkills.SetPet (curPet, null, 0, false);
		petDetail.SetPet (curPet, false);
		// petSkills.btnForget is shown only in mode 0.
		petSkills.btnForget.gameObject.SetActive (showForWhat == 0);
	}

	// Update is called once per frame
	void Update () {
		
	}

	public static GameObject Show(PetData pet)
	{
		return ShowFor (0, pet, null, null);
	}
	public static GameObject ShowForChoosePet(PetData pet, DelegateOnChoosePet callback, object param)
	{
		return ShowFor (1, pet, callback, param);
	}
	public static GameObject ShowForChatAttach(PetData pet, DelegateOnChoosePet callback, object param)
	{
		return ShowFor (2, pet, callback, param);
	}
	public static GameObject ShowForChatContent(PetData pet)
	{
		return ShowFor (3, pet, null, null);
	}
	public static GameObject ShowFor(int forWhat, PetData pet, DelegateOnChoosePet callback, object param)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgPetDetail", true);
		DlgPetDetail dlg = go.GetComponent<DlgPetDetail> ();
		// Must be set before InitData, which reads showForWhat to choose the buttons and the child
		// view's mode.
		dlg.showForWhat = forWhat;
		dlg.InitData (pet, callback, param);
		if(forWhat >= 2)
			DlgUtil.DeltaPanelDepth(go, 500);
		return go;
	}
}
