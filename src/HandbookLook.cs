/*
 * Drives the full view of one handbook entry. Here the player steps through the pet's history
 * records by index curSub, flips the animated sprite between its two sides, pauses it or plays its
 * cry. Every button forwards to the parent DlgHandbookDetail or its petAni, so Refresh must store
 * that dialog first.
 */
using UnityEngine;

public class HandbookLook : MonoBehaviour {
	public UIButton btnLeft, btnRight;
	public UIButton btnUp;
	public UIButton btnDown;
	public UISprite sprPetIcon;
	public UILabel labIdName;
	public UILabel labName;
	public UILabel labHeight;
	public UILabel labWeight;
	public UIButton btnBack;
	public UIButton btnCry;
	public UIButton btnFace;
	public UILabel labFace;
	public UIButton btnPlay;
	public UISprite sprMale;
	public UISprite sprFemale;
	public UISprite sprAttr0;
	public UILabel labAttr0;
	public UISprite sprAttr1;
	public UILabel labAttr1;
	public UIProgressBar bar;
	public UISprite sprShiny;

	DlgHandbookDetail dlg;

	// Use this for initialization
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnFace.onClick.Add(new EventDelegate(OnBtnFace));
		// The default click sound is off for this button; its handler calls PetDetail.PetCry
		// instead.
		btnCry.playSndOnClick = false;
		btnCry.onClick.Add(new EventDelegate(OnBtnCry));
		btnPlay.onClick.Add(new EventDelegate(OnBtnPlay));
		btnUp.onClick.Add(new EventDelegate(OnBtnUp));
		btnDown.onClick.Add(new EventDelegate(OnBtnDown));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
	}

	void OnBtnLeft()
	{
		dlg.SetLeft();
	}
	
	void OnBtnRight()
	{
		dlg.SetRight();
	}
	
	void OnBtnUp() {
		dlg.SetPrev(true);
	}
	
	void OnBtnDown() {
		dlg.SetNext(true);
	}
	
	void OnBtnBack() {
		dlg.ShowView(false);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	void OnBtnFace() {
		dlg.petAni.ShowBack(!dlg.petAni.bShowBack);
		// The label is read after ShowBack, so it reflects the new side, using the same key choice
		// that Refresh makes.
		labFace.text = dlg.petAni.bShowBack ? PokeMon.StrInfo.GetVal("正面") : PokeMon.StrInfo.GetVal("反面");
	}
	
	void OnBtnCry() {
		PetDetail.PetCry(dlg.curPet);
	}
	
	void OnBtnPlay() {
		dlg.petAni.Pause(!dlg.petAni.bPaused);
		// A paused animation shows the start sprite, and a playing one shows the stop sprite.
		btnPlay.normalSprite = dlg.petAni.bPaused ? "handbook_btn_start" : "handbook_btn_stop";
	}

	// Update is called once per frame
	void Update () {
	}

	public void Refresh(DlgHandbookDetail dlgParent)
	{
		dlg = dlgParent;
		PokeMon.PetInfo pet = dlg.curPet;

		// With no records there is no curSub to show, so the view keeps whatever it last
		// displayed.
		if (dlg.petHis.listData.Count == 0)
			return;
		// Progress is the 1-based record position over the record count: curSub 1 of 4 records
		// gives 2 / 4 = 0.5.
		bar.value = (dlg.curSub + 1) * 1.0f / dlg.petHis.listData.Count;
		labIdName.text = pet.id.ToString("D3") + "  " + pet.GetName();
		labName.text = PokeMon.StrInfo.GetVal(pet.class_type);
		labAttr0.text = PokeMon.AttrInfo.GetInfo(pet.attr_i[0]).GetName();
		labAttr1.text = string.Empty;
		// A second attribute id of 0 or below leaves its name blank, but the sprite name below is
		// still built from it.
		if (pet.attr_i[1] > 0) {
			labAttr1.text = PokeMon.AttrInfo.GetInfo(pet.attr_i[1]).GetName();
		}
		sprAttr0.spriteName = "attr" + pet.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + pet.attr_i[1].ToString("D2") + "-1";

		labFace.text = dlg.petAni.bShowBack ? PokeMon.StrInfo.GetVal("正面") : PokeMon.StrInfo.GetVal("反面");
		labHeight.text = pet.height.ToString() + "m";
		labWeight.text = pet.weight.ToString() + "kg";
		if (pet.non_sex > 0) {
			sprMale.enabled = false;
			sprFemale.enabled = false;
		}
		else {
			// When the sexes look different, the current record's sex picks one sprite (1 male, 0
			// female); otherwise both are shown.
			if (pet.sex_diff > 0) {
				sprMale.enabled = dlg.petHis.listData[dlg.curSub].sex == 1;
				sprFemale.enabled = dlg.petHis.listData[dlg.curSub].sex == 0;
			}
			else {
				sprMale.enabled = true;
				sprFemale.enabled = true;
			}
		}

		sprShiny.enabled = dlg.petHis.listData[dlg.curSub].shiny > 0;
		PetDetail.SetPetIcon(pet, sprPetIcon, 80);

		// Left is usable only past the first record and right only before the last, so with a
		// single record both are disabled.
		btnLeft.SetState(dlg.curSub > 0 ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		btnLeft.GetComponent<BoxCollider2D>().enabled = dlg.curSub > 0;
		btnRight.SetState((dlg.curSub < dlg.petHis.listData.Count - 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		btnRight.GetComponent<BoxCollider2D>().enabled = dlg.curSub < dlg.petHis.listData.Count - 1;
	}
}
