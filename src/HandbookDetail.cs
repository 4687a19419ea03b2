/*
 * Fills a handbook detail panel from the parent DlgHandbookDetail's curPet and petHis, and sends
 * its buttons back to that dialog. Refresh stores the dialog reference that every click handler
 * uses, so it must run before any button is pressed. With no history entries the panel shows
 * placeholders and locks the look button; otherwise it shows the real description, height and
 * weight.
 */
using UnityEngine;

public class HandbookDetail : MonoBehaviour {
	public UILabel labIdName;
	public UILabel labName;
	public UIButton btnUp;
	public UIButton btnDown;
	public UISprite sprIcon;
	public UISprite sprMale;
	public UISprite sprFemale;
	public UISprite sprAttr0;
	public UILabel labAttr0;
	public UISprite sprAttr1;
	public UILabel labAttr1;
	public UILabel labHeight;
	public UILabel labWeight;
	public UILabel labDesc;
	public UIButton btnBack;
	public UIButton btnLook;
	public UIButton btnLocation;
	public UISprite sprBall;

	/// <summary>
	/// Set only by Refresh; the click handlers dereference it without a null check.
	/// </summary>
	DlgHandbookDetail dlg;

	// Use this for initialization
	void Start () {
		btnLocation.onClick.Add(new EventDelegate(OnBtnLocation));
		btnLook.onClick.Add(new EventDelegate(OnBtnLook));
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnUp.onClick.Add(new EventDelegate(OnBtnUp));
		btnDown.onClick.Add(new EventDelegate(OnBtnDown));
	}
	
	void OnBtnUp() {
		// false marks the request as coming from this detail panel; the look view passes true for
		// the same calls.
		dlg.SetPrev(false);
	}
	
	void OnBtnDown() {
		dlg.SetNext(false);
	}
	
	void OnBtnLook() {
		dlg.ShowView(true);
	}
	
	void OnBtnLocation() {
	}

	void OnBtnBack() {
		// Destroying the parent dialog's object closes this panel along with it.
		GameObject.Destroy(dlg.gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Refresh(DlgHandbookDetail dlgParent)
	{
		dlg = dlgParent;
		PokeMon.PetInfo pet = dlgParent.curPet;
		PokeMon.Pet_History ph = dlgParent.petHis;
		// A null history, or one with no entries, counts as not owned. The look button is switched
		// off three ways (component, collider and visual state), so it neither reacts nor looks
		// active.
		if (ph == null || ph.listData.Count == 0) {
			btnLook.enabled = false;
			btnLook.GetComponent<BoxCollider2D>().enabled = false;
			btnLook.SetState(UIButtonColor.State.Disabled, true);
			labName.text = PokeMon.StrInfo.GetVal("pet_class_?");
			labDesc.text = string.Empty;
			labHeight.text = "???.?m";
			labWeight.text = "???.?kg";
			sprBall.spriteName = "handbook_ball_gray";
			sprIcon.color = Color.gray;
		}
		else {
			btnLook.enabled = true;
			btnLook.GetComponent<BoxCollider2D>().enabled = true;
			btnLook.SetState(UIButtonColor.State.Normal, true);
			labName.text = PokeMon.StrInfo.GetVal(pet.class_type);
			labDesc.text = pet.GetDesc();
			labHeight.text = pet.height.ToString() + "m";
			labWeight.text = pet.weight.ToString() + "kg";
			sprBall.spriteName = "handbook_ball";
			sprIcon.color = Color.white;
		}
		// Id, name, attributes and icon are set in both cases; D3 pads the id, so 7 becomes 007.
		labIdName.text = pet.id.ToString("D3") + "  " + pet.GetName();
		labAttr0.text = pet.Attr1;
		labAttr1.text = pet.Attr2;
		sprAttr0.spriteName = "attr" + pet.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr" + pet.attr_i[1].ToString("D2") + "-1";
		// Both sex sprites use the same test: they are shown together when non_sex is 0 and hidden
		// together otherwise.
		sprMale.enabled = pet.non_sex == 0;
		sprFemale.enabled = pet.non_sex == 0;
		PetDetail.SetPetIcon(pet, sprIcon, 80);
	}
}
