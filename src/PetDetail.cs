/*
 * Shows the full detail panel for one pet. SetPet fills the header, attributes, nature,
 * experience, item, ball, affection and follow toggle. It then calls RefreshPetParams, which fills
 * the six stat labels for the current tab and has Draw6Wei rebuild a hexagon mesh from the same
 * values. Buttons open tips, item selection or a removal confirmation, several after checking that
 * the pet is in box 0 and known to the main role's pet manager. Static helpers for icons, sex
 * sprites, status tags and attributes are shared with the other pet views.
 */
using System;

using UnityEngine;

using LitJson;
using PokeMon;



public class PetDetail : MonoBehaviour
{
	public PetData curPet;
	public UILabel labNo;
	public UILabel labCharactor;
	public UIButton btnXg;
	public UILabel labAttr0;
	public UILabel labAttr1;
	public UISprite sprAttr0;
	public UISprite sprAttr1;
	public UILabel labSpecAttr;

	public UILabel labExpLvUp;

	public UILabel labName;
	public UILabel labCatcher;
	public UILabel labGuid;
	public UILabel labItem;
	public UIButton btnSpec;
	public UIButton btnItem;
	public UIProgressBar barExp;


    public UIToggle[] togsValues;


    public UISprite sprPet;
	public UILabel labPetName;
	public UILabel labLevel;
	public UISprite sprSex;
	public UILabel   labHp;
	public UILabel labAttack;
	public UILabel labDefence;
	public UILabel labSpecAttack;
	public UILabel labSpecDefence;
	public UILabel labSpeed;

	public GameObject goShine;

	public UISprite sprState;

	public UILabel labState;

	public UIToggle  togFollow;

	public UILabel labBall;

	public UILabel labQinMi;

	public UIButton btnNoItem;

	public UIButton btnFeed;

	public PetSkillsMini skillsMini;

	/// <summary>
	/// Current stat tab: 0 is computed stats, 1 is the GetPv values and 2 is the up array.
	/// </summary>
	int curTab = 0;
	/// <summary>
	/// Zero enables the owner actions (follow, feed, adding an item); 2 or more turns the item
	/// button into a tips-only button.
	/// </summary>
	public int showForWhat = 0;


	/// <summary>
	/// Lets the first SetPet skip the cry sound.
	/// </summary>
	bool bFirstOpen = true;

	public bool showSkills;

	/// <summary>
	/// Full radius of the hexagon chart in mesh units.
	/// </summary>
	float lineLen = 70;
	public MeshFilter meshFilter;

	// Use this for initialization
	void Start () {

		if(togFollow != null)
			togFollow.onChange.Add(new EventDelegate(OnBtnFollow));


		if(btnSpec != null)
			btnSpec.onClick.Add(new   EventDelegate(OnBtnSpecAttr));

		if(btnItem != null)
			btnItem.onClick.Add(new EventDelegate(OnBtnItem));

		if(btnXg != null)
			btnXg.onClick.Add(new EventDelegate(OnBtnXg));

		if(btnNoItem != null)
			btnNoItem.onClick.Add(new EventDelegate(OnBtnNoItem));

        // Names are indices counted over non-null toggles only, so a null slot shifts the tab
        // number of every later toggle.
        int i = 0;
        foreach(UIToggle tog in togsValues)
        {
			if(tog == null)
				continue;
            tog.gameObject.name = i.ToString();
            i++;
            tog.onChange.Add(new EventDelegate(OnTogTab));
        }

		if(btnFeed != null)
		{
			btnFeed.onClick.Add(new EventDelegate(OnBtnFeed));
			// Stays hidden until RefreshPetParams shows it on tab 1.
			btnFeed.gameObject.SetActive(false);
		}
    }


	void OnBtnFeed()
	{
		JsonData data = new JsonData();
		data["pet"] = curPet.guid;
		WorldProxy.instance.SendDataToServer("OnBtnFeed", data);
	}

	void OnBtnNoItem()
	{
		// Only a pet in box 0 that the pet manager can find opens the item dialog; the callback
		// redraws the item row once that dialog is destroyed.
		if(curPet.box == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
		{
			DlgItems dlg = DlgItems.Show(0);
			dlg.onDestroyCallback = this.RefreshPetItem;
		}
	}

	void OnBtnFollow()
	{
		if(curPet == null)
			return;

		if(WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
			WorldProxy.instance.mainRole.SetPetFollow(curPet, UIToggle.current.value);
	}

	void OnTapShine()
	{
		// Flips sg between 0 and 1, then redraws the animated sprite so the change shows.
		curPet.sg = 1 - curPet.sg;
		goShine.SetActive(curPet.sg > 0);
		sprPet.GetComponent<PetAniOnUI>().SetPet(curPet, 200);
	}

	void OnTapPetSex()
	{
		// Only when non_sex is 0; 1 - sex then toggles between sprite indices 0 and 1.
		if(curPet.info.non_sex == 0)
		{
			curPet.sex = 1 - curPet.sex;
			sprSex.spriteName = petSexSprite[curPet.sex];
			sprSex.MakePixelPerfect();
			sprPet.GetComponent<PetAniOnUI>().SetPet(curPet, 200);
		}
	}

	void OnBtnXg()
	{
		//性格详细说明
		DlgTips.Show(NatureInfo.GetInfo(curPet.xg).GetName(), NatureInfo.GetInfo(curPet.xg).GetDesc());

	}

	void OnBtnItem()
	{
		
		// Three cases: view-only panels (2 or more) show the item tips, a held item asks to be
		// removed, and no item opens the item dialog.
		if(showForWhat >= 2)
		{
			ItemInfo itemInfo = ItemInfo.GetInfo(curPet.item);
			if(itemInfo != null)
				DlgTips.Show(itemInfo.GetName(), itemInfo.GetDesc());
		}
		else if(curPet.item > 0)
		{
			string str = string.Format("{0}\n{1}\n{2}", curPet.itemInfo.GetName(), curPet.itemInfo.GetDesc(), 
				StrInfo.GetFormatVal("要卸下这个物品放回背包吗？"));

			//用对话框来确认是否去除
			DlgConfirm.Show(str, OnConfirmRemovePetItem, curPet);

		}
		else
		{
			DlgItems dlg = DlgItems.Show(0);
			dlg.onDestroyCallback = this.RefreshPetItem;
		}
	}

	void OnConfirmRemovePetItem(object param, int resp)
	{
		if(resp == (int)EnumConfirmResponse.Yes)
		{
			WorldProxy.instance.mainRole.SetPetItem(curPet, 0);

			RefreshPetItem();

			// DontRequireReceiver keeps SendMessage from logging an error when no parent script
			// handles PetItemChanged.
			transform.parent.gameObject.SendMessage("PetItemChanged", curPet, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnBtnSpecAttr()
	{
		SpecAttrInfo specAttr = SpecAttrInfo.GetInfo(curPet.tx);
		DlgTips.Show(specAttr.GetName(), specAttr.GetDesc());
	}

	void OnTogTab()
	{
        if(UIToggle.current.value)
        {
            // Only the toggle being turned on reacts; its object name is the index set in Start.
            curTab = Convert.ToInt32(UIToggle.current.gameObject.name);

			RefreshPetParams();
        }
	}

	/// <summary>
	/// Each row pairs a resource code with an attribute name; attr2resprefix searches the name
	/// column.
	/// </summary>
	public static string[,] attr2res = {
		{"06",	 		"一般"},
		{"023",	 		"格斗"},
		{"08",	 		"飞行"},
		{"020",	 		"毒"},
		{"015",	 		"地面"},
		{"024",	 		"岩石"},
		{"025",	 		"虫"},
		{"018",	 		"幽灵"},
		{"019",	 		"钢"},
		{"07",	 		"火"},
		{"012",	 		"水"},
		{"013",	 		"草"},
		{"014",	 		"电"},
		{"016",	 		"超能力"},
		{"026",	 		"冰"},
		{"017",	 		"龙"},
		{"022",	 		"恶"},
		{"021",  		"妖精"}
		};

	public static string attr2resprefix(string attr)
	{
		for(int i=0;i<attr2res.GetLength(0);i++)
		{
			if(attr2res[i,1] == attr)
				return attr2res[i,0];
		}
		// Unknown names yield an empty string.
		return string.Empty;
	}


	/// <summary>
	/// Indexed by pet.sex, so sex must be 0, 1 or 2.
	/// </summary>
	public static string[] petSexSprite = { "sex_female", "sex_male", "non_sex" };

	public static void PetCry(PokeMon.PetData pet)
	{
		ResMgr.cs.StartCoroutine(ResMgr.cs.PetCry(pet.info));
	}

	public static void PetCry(PokeMon.PetInfo pet)
	{
		ResMgr.cs.StartCoroutine(ResMgr.cs.PetCry(pet));
	}

	
	public void RefreshPetSkills()
	{
		skillsMini.gameObject.SetActive(showSkills);
		if(showSkills)
			skillsMini.SetPet(curPet);
	}

	public void RefreshPetItem()
	{
		if(showForWhat >= 2 && btnNoItem != null)
		{
			btnNoItem.enabled = false;
		}

		if(labItem != null)
		{
			if(curPet.item > 0)
			{
				labItem.text = curPet.itemName;
				btnItem.gameObject.SetActive(true);
				btnNoItem.enabled = false;

				if(showForWhat == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
				{
					btnItem.normalSprite = "TY_14_01";
				}
				else
				{
					
					btnItem.normalSprite = "fight_sprit_tips";
				}
			}
			else
			{
				labItem.text = StrInfo.GetVal("[BfBfBf]没有物品");
				btnItem.gameObject.SetActive(curPet.box == 0 && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null
					&& showForWhat == 0);
				btnNoItem.enabled = false;

				btnItem.normalSprite = "TY_14";
			}
		}
	}

	public void SetPet(PetData pet, bool showSk = false)
	{
		// Returns early when both the pet and the skills flag are unchanged.
		if(pet == curPet && showSk == showSkills)
			return;

		showSkills = showSk;
		curPet = pet;

		// The first pet shown plays no cry; later changes do.
		if(bFirstOpen)
		{
			bFirstOpen = false;
		}
		else
		{
			Debug.Log("PetCry" + pet.ID);
			PetCry(pet);
		}


		labNo.text = pet.info.id.ToString("D3");
		labAttr0.text = AttrInfo.GetInfo(pet.info.attr_i[0]).GetName();
		// Attribute ids are zero-padded to two digits; for example id 7 gives attr07-1.
		sprAttr0.spriteName = "attr"  + pet.info.attr_i[0].ToString("D2") + "-1";
		sprAttr1.spriteName = "attr"  + pet.info.attr_i[1].ToString("D2") + "-1";
		labAttr1.text = string.Empty;
		// A second attribute of 0 leaves its label empty, though its sprite is still set.
		if(pet.info.attr_i[1] > 0)
			labAttr1.text = AttrInfo.GetInfo(pet.info.attr_i[1]).GetName();

		labCharactor.text = NatureInfo.GetInfo(pet.xg).GetName();
		labSpecAttr.text = pet.SpecAttrName;
		// At level 100 or above the bar is full and shows no text.
		if(pet.lv >= 100 )
		{
			labExpLvUp.text = string.Empty;
			barExp.value = 1;
		}
		else
		{
			labExpLvUp.text = pet.exp.ToString() + "/" + pet.GetExpLevelUp().ToString(); 
			barExp.value = pet.exp / (float)pet.GetExpLevelUp();
		}

		labName.text = pet.GetName();
		labCatcher.text = pet.cxer;
		labGuid.text = pet.gx;
		
		RefreshPetItem();

		// A ball id of 0 is replaced in the pet data itself, not only in the label.
		if(pet.ball == 0)
			pet.ball = 16001;

		if(labBall != null)
			labBall.text = ItemInfo.GetInfo(pet.ball).GetName();
		labQinMi.text = pet.qm.ToString();

		if(togFollow != null)
		{
			if(WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null)
			{
				togFollow.value = WorldProxy.instance.mainRole.PetIsFollowing(curPet.guid);
				// Visible only for a managed pet in box 0 on an owner panel (showForWhat 0).
				togFollow.gameObject.SetActive(curPet.box == 0 && showForWhat == 0);
			}
			else
			{
				togFollow.gameObject.SetActive(false);
			}
		}

		labPetName.text = pet.GetName();

		labLevel.text = pet.lv.ToString();

		sprSex.spriteName = petSexSprite[pet.sex];
		sprSex.MakePixelPerfect();
		sprPet.GetComponent<PetAniOnUI>().SetPet(curPet, 200);


		goShine.SetActive(curPet.sg > 0);

		SetPetState(pet, sprState, labState);

		RefreshPetParams();

		RefreshPetSkills();
	}

	public static void SetPetState(PetData myPet, UISprite sprState, UILabel labState, bool bShowDie = true)
	{
		// Dying takes priority unless bShowDie is false. Otherwise the tag shows only for a
		// positive yc, with sprite suffix yc+1, so yc 2 gives tag_01_03.
		if(myPet.hp <= 0 && bShowDie)
		{
			sprState.spriteName = "tag_01_01";
			labState.text = StrInfo.GetVal("濒死");
			sprState.gameObject.SetActive(true);
		}
		else
		{
			if(myPet.yc > 0)
			{
				sprState.spriteName = "tag_01_0" + (myPet.yc+1).ToString();
				labState.text = BuffInfo.GetInfo(myPet.yc).GetName();
			}
			sprState.gameObject.SetActive(myPet.yc > 0);
		}
	}

	public static void SetPetSex(PetData pet, UISprite sprSex)
	{
		sprSex.spriteName = petSexSprite[pet.sex];
	}

	public static void SetPetIcon(PetData myPet, UISprite sprPet, float maxSize = 120f)
	{
		SetPetIcon(myPet.info, sprPet, maxSize);
	}

	public static void SetPetIcon(PetInfo myPet, UISprite sprPet, float maxSize = 120f)
	{
		// The sprite name is the species id, with -idex appended for variants; for example id 25
		// with idex 1 gives 25-1.
		sprPet.spriteName = myPet.id.ToString();
		if(myPet.idex > 0)
			sprPet.spriteName = sprPet.spriteName + "-" + myPet.idex.ToString();

		sprPet.MakePixelPerfect( ); 

		// Fits the larger side to maxSize, clamped to 1..3 so icons never shrink. A 40x60 sprite
		// with maxSize 80 scales by 1.33, while a 200x100 sprite with maxSize 120 stays at 1.
		float scale = Mathf.Min(maxSize / sprPet.width, maxSize / sprPet.height);
		if(scale < 1)
			scale = 1;
		if(scale > 3)
			scale = 3;
		
		sprPet.transform.localScale = new Vector3(scale, scale, 1);
	}

	public static void SetAttr(string attr, UISprite sprAttr, UILabel labAttr)
	{
		SetAttr(AttrInfo.Name2Id(attr), sprAttr, labAttr);
	}

	public static void SetAttr(int attr, UISprite sprAttr, UILabel labAttr)
	{
		// Id 0 still sets a sprite name, attr00-1, but clears the label.
		sprAttr.spriteName = "attr"  + attr.ToString("D2") + "-1";
		if(attr > 0)
			labAttr.text = AttrInfo.GetInfo(attr).GetName();
		else
			labAttr.text = string.Empty;
	}

	private void RefreshPetParams()
	{
		if(btnFeed != null)
		{
			// Feed shows only on tab 1, for a managed pet in box 0 on an owner panel.
			btnFeed.gameObject.SetActive((curPet != null && curPet.box == 0 && showForWhat == 0 
			                              && WorldProxy.instance.mainRole.petMgr.Find(curPet.guid) != null && curTab == 1));
		}

		if(curPet == null)
			return;
		
		if(curTab == 0)
		{
			labHp.text = curPet.hp.ToString() + "/" + curPet.GetHpMax().ToString(); 
			labAttack.text = curPet.GetAttack().ToString();
			labDefence.text = curPet.GetDefence().ToString();
			labSpecAttack.text = curPet.GetSpecAttack().ToString();
			labSpecDefence.text = curPet.GetSpecDefence().ToString();
			labSpeed.text = curPet.GetSpeed().ToString();
			
		}
		else if(curTab == 1)
		{
			labHp.text = curPet.GetPv(0).ToString();
			labAttack.text = curPet.GetPv(1).ToString();
			labDefence.text = curPet.GetPv(2).ToString();
			labSpecAttack.text = curPet.GetPv(3).ToString();
			labSpecDefence.text = curPet.GetPv(4).ToString();
			labSpeed.text = curPet.GetPv(5).ToString();

			// Feed sprite name: id 25 with idex 1 gives 025_1, without idex 025.
			btnFeed.GetComponentInChildren<UISprite>().spriteName = curPet.idex > 0 ? string.Format("{0:000}_{1}", curPet.id,  curPet.idex) : curPet.id.ToString("D3");
			
		}
		else if(curTab == 2)
		{
			labHp.text = curPet.up[0].ToString();
			labAttack.text = curPet.up[1].ToString();
			labDefence.text = curPet.up[2].ToString();
			labSpecAttack.text = curPet.up[3].ToString();
			labSpecDefence.text = curPet.up[4].ToString();
			labSpeed.text = curPet.up[5].ToString();
		}

		Draw6Wei();
	}

	void Draw6Wei()
	{
		if(meshFilter == null)
			return;

		UIPanel panel = transform.parent.GetComponent<UIPanel>();
		if(panel != null)
		{
			// Derived from the parent panel's starting queue and depth. Because sharedMaterial is
			// set, every renderer using that material gets this queue.
			int renderQueue = panel.startingRenderQueue + 15 + panel.depth;
			
			//3025是技能界面专有的图层号
			if(renderQueue == 3025)
				renderQueue = 3040;
			
			Debug.Log("Draw6wei rp=" + renderQueue);
			
			meshFilter.GetComponent<Renderer>().sharedMaterial.renderQueue =  renderQueue;
		}

		Mesh mesh = meshFilter.mesh;
		Vector3[] vertices = new Vector3[7];

		int triCount = 5;
		triCount = 6;

		int[] triangles = new int[triCount * 3];

		// Unit hexagon corners: top, upper right, lower right, upper left, lower left and bottom,
		// with vertex 6 as the centre.
		vertices[0] = new Vector3( 0, 1, 0 );
		vertices[1] = new Vector3( 0.866f, 0.5f, 0 );
		vertices[2] = new Vector3( 0.866f, -0.5f, 0 );
		vertices[3] = new Vector3( -0.866f, 0.5f, 0 );
		vertices[4] = new Vector3( -0.866f, -0.5f, 0 );
		vertices[5] = new Vector3( 0f, -1, 0 );
		vertices[6] = new Vector3( 0, 0, 0 );
		
		if(curTab == 0)
		{
			// Each axis is the pet's stat over the same stat of a clone with every pv 31, every up
			// 252 and level 100. For example attack 120 against 240 gives 0.5 × 70 = 35.
			PetData petMax = new PetData();
			petMax.CloneFrom(curPet);
			for(int i=0;i<6;i++)
			{
				petMax.pv[i] = 31;
				petMax.up[i] = 252;
				
			}
			petMax.lv = 100;

			vertices[0] *= (curPet.GetHpMax() * lineLen / petMax.GetHpMax());
			vertices[1] *= (curPet.GetAttack() * lineLen / petMax.GetAttack()) ;
			vertices[2] *= (curPet.GetDefence() * lineLen / petMax.GetDefence());
			vertices[3] *= (curPet.GetSpecAttack() * lineLen / petMax.GetSpecAttack());
			vertices[4] *= (curPet.GetSpecDefence() * lineLen / petMax.GetSpecDefence());
			vertices[5] *= (curPet.GetSpeed() * lineLen / petMax.GetSpeed());
			
		}
		else if(curTab == 1)
		{
			for(int i=0;i<6;i++)
			{
				// The +1 keeps a zero from collapsing the axis: pv 0 gives 70/31 ≈ 2.26, pv 30
				// gives the full 70.
				vertices[i] *= (curPet.pv[i]+1) * lineLen / 31f;

			}
		}
		else
		{
			for(int i=0;i<6;i++)
			{
				// Likewise an up of 0 gives about 0.28, and 251 gives 70.
				vertices[i] *= (curPet.up[i]+1) * lineLen / 252f;
				
			}
		}
		
		// Six triangles fan around centre 6 in rim order 0, 1, 2, 5, 4, 3, walking the hexagon
		// clockwise.
		triangles[0 ] = 0;
		triangles[1 ] = 1;
		triangles[2 ] = 6;

		triangles[3 ] = 1;
		triangles[4 ] = 2;
		triangles[5 ] = 6;

		triangles[6 ] = 2;
		triangles[7 ] = 5;
		triangles[8 ] = 6;

		triangles[9 ] = 5;
		triangles[10 ] = 4;
		triangles[11 ] = 6;


		
		triangles[12] = 4 ;
		triangles[13] = 3 ;
		triangles[14] = 6 ;

		triangles[15] = 3 ;
		triangles[16] = 0 ;
		triangles[17] = 6 ;

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public static PetDetail Create(Transform tParent)
	{
		// Instantiates the detail prefab under tParent with unit scale and zero local position.
		GameObject go = GameObject.Instantiate( Resources.Load("Dlg/prefab/PetDetailInfo") ) as GameObject;

		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		return go.GetComponent<PetDetail>();
	}
}
