/*
 * Draws the overhead widgets for one map role: a name plate sized to the name, an optional title,
 * a status icon, and a view object for each pet that follows the role. SetEntity must run first,
 * because every other method reads owner. It lays out the plate, builds the pet views and picks
 * this role's VS sprite set. Update then swaps the status icon four times a second based on the
 * role's map state, and OnDestroy removes the pet views.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PokeMon;
using SLua;

[CustomLuaClassAttribute]
public class RoleMonitor : MonoBehaviour
{
	public UISprite sprNameTag;
	public UILabel lab;
	public UISprite sprVs;
	public UILabel labTitle;
	RoleProxy owner = null;
	public UIButton btnBox;
	
	float vsFps = 4f;
	float vsFrameTime = 0f;
	int vsCurFrame = 0;
	int vsSprId = 1;

	/// <summary>
	/// Indexed by a name tag's fc value, so 0 gives white text and 1 gives black.
	/// </summary>
	static Color[] fontColor = new Color[] { Color.white, Color.black };
	List<GameObject> goPets = new List<GameObject>();

	public void SetEntity(RoleProxy role)
	{
		owner = role;
		RefreshNameTag();
		OnPetFollowChanged();
		// Update recomputes this visibility later and also shows the icon while the role is
		// fishing.
		sprVs.enabled = owner.stateInMap != EnumEntityMapState.Freedom;
		vsSprId = MyRandom.Rand(1, 10);
	}

	void RefreshNameTag()
	{
		lab.text = owner.id.name;
		lab.AssumeNaturalSize();

		string sprNameTagName = "0";
		int nameTagOffsetX = 0;
		if (owner.visual.tag > 0)
		{
			NameTagInfo tag = NameTagInfo.GetInfo(owner.visual.tag);
			sprNameTagName = tag.res;
			lab.color = fontColor[tag.fc];
			nameTagOffsetX = tag.x;
		}
		else
		{
			lab.color = Color.white;
		}
		sprNameTag.atlas = ResMgr.atlasNameTag;
		sprNameTag.spriteName = sprNameTagName;
		UISpriteData sprData = sprNameTag.GetAtlasSprite();
		int borderTopDiff = 0;

		//fix border mesh bugs
		int pieceW = sprData.width - sprData.borderLeft - sprData.borderRight;
		// With a bottom border of 10 and a height of 30, borderTopDiff is 5, so the label drops 5
		// more units onto the plate's inner band.
		if (sprData.borderBottom > 0)
		{
			borderTopDiff = (sprData.height - 2 * sprData.borderBottom) / 2;
		}
		// Half the label width is rounded down to whole middle pieces. With a sprite width of 40
		// and borders of 10 and 10, pieceW is 20, so a 130-wide label gives 65/20*20+20 = 80. The
		// plate is never narrower than the sprite itself.
		sprNameTag.width = Mathf.Max(sprData.width, lab.width / 2 / pieceW * pieceW + sprData.borderRight + sprData.borderLeft);
		sprNameTag.height = sprData.height;

		sprNameTag.transform.localPosition = new Vector3(0, 60f, 0f);
		// Shifting by half the border difference centres the text between unequal left and right
		// borders, before adding the tag's own x offset.
		lab.transform.localPosition = new Vector3(-(sprData.borderRight - sprData.borderLeft)/2 + nameTagOffsetX, -1-borderTopDiff, 0f);
		labTitle.transform.localPosition = new Vector3(0f, sprNameTag.height / 2 + 8);
		if (owner.visual.title > 0)
		{
			labTitle.text = TitleInfo.GetInfo(owner.visual.title).GetName();
			sprVs.transform.localPosition = new Vector3(0f, sprNameTag.transform.localPosition.y + sprNameTag.height / 2 + 15 + 20f);
		}
		else
		{
			labTitle.text = string.Empty;
			sprVs.transform.localPosition = new Vector3(0f, sprNameTag.transform.localPosition.y + sprNameTag.height / 2 + 15f);
		}
	}

	void OnRoleVisualChanged()
	{
		RefreshNameTag();
	}

	void Start()
	{
		btnBox.onClick.Add(new EventDelegate(OnTapRole));
	}

	void OnTapRole()
	{
		if (MainRoleCtrl.cs != null)
		{
			MainRoleCtrl.cs.OnTapRole(owner);
		}
	}

	void OnPetFollowChanged()
	{
		// Old pet views are destroyed first, so repeated calls leave one view per currently
		// following pet. Each view is parented to this widget's parent, making it a sibling rather
		// than a child.
		foreach (GameObject go in goPets)
		{
			GameObject.Destroy(go);
		}
		goPets.Clear();

		owner.followPetMgr.DoEach(delegate(FollowPet petEntity)
		{
			petEntity.myMap = owner.myMap;
			GameObject petViewGo = (GameObject)GameObject.Instantiate(Resources.Load("prefab/petInMap"));
			petViewGo.transform.parent = transform.parent;
			petViewGo.transform.localScale = new Vector3(0.577f, 0.577f, 1f);
			petViewGo.transform.localPosition = Vector3.zero;
			petViewGo.name = "PetInMap" + petEntity.res;
			EntityAnimator petAnimator = petViewGo.GetComponent<global::EntityAnimator>();
			petAnimator.SetEntity(petEntity);
			petAnimator.SetSpriteRes("pokemon_overworld/" + petEntity.res);
			EntityMoveMonitor petMover = petViewGo.GetComponent<global::EntityMoveMonitor>();
			petMover.SetEntity(petEntity);
			goPets.Add(petViewGo);
			return true;
		});
	}

	void OnDestroy()
	{
		foreach (GameObject go in goPets)
		{
			GameObject.Destroy(go);
		}
		goPets.Clear();
	}

	public Vector3 GetPosOnScreen()
	{
		Vector3 screenPos = transform.position;
		Debug.Log(screenPos);
		// Scales by half the screen height and rounds to an integer. For example, a height of 720
		// and a position of (0.5, 0.2) give (180, 104) after the 32-unit upward shift.
		screenPos.x=Convert.ToInt32(screenPos.x * (float)Screen.height/2f);
		screenPos.y=Convert.ToInt32(screenPos.y * (float)Screen.height/2f + 32f);
		return screenPos;
	}

	void Update()
	{
		vsFrameTime += Time.deltaTime;
		// With vsFps at 4, the icon state is refreshed every 0.25 seconds.
		if (vsFrameTime > 1.0f / vsFps)
		{
			vsFrameTime = 0;
			sprVs.enabled = owner.stateInMap != EnumEntityMapState.Freedom || owner.fishingWith > 0;

			if (owner.stateInMap == EnumEntityMapState.FindBattle)
			{
				// Alternates between frames 0 and 1, so with vsSprId 3 the sprite names cycle
				// vs31, vs32.
				vsCurFrame++;
				if (vsCurFrame >= 2)
				{
					vsCurFrame = 0;
				}
				sprVs.spriteName = "vs" + vsSprId.ToString() + (vsCurFrame + 1).ToString();
				sprVs.MakePixelPerfect();
			}
			else if (owner.stateInMap == EnumEntityMapState.Interactive)
			{
				sprVs.spriteName = "npc_interactive";
				sprVs.MakePixelPerfect();
			}
			else if (owner.fishingWith > 0)
			{
				sprVs.spriteName = "fish";
				sprVs.MakePixelPerfect();
			}
		}
	}
}
