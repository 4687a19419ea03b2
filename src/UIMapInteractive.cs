/*
 * Drives the action panel for whatever the main role faces. CheckMainRoleState asks in turn for a
 * faced NPC, plant, map area, map object, pickable item and finally a change of tile, stopping at
 * the first ShowFor method that returns true. That method fills buttons through SetBtnSkill and
 * slides the panel in with TweenShow. Each button is named skill_<id>, and OnBtnTap parses that ID
 * back to run either a fixed action (IDs above 9900) or a pet skill. The panel hides when the role
 * starts a step, loses normal movement control or stops facing the NPC it was opened for.
 */
using UnityEngine;
using System;
using PokeMon;

public class UIMapInteractive: LuaBehaviour
{
	public UIButton[] btns;
	public UISprite sprBg;
	public TweenPosition tp;
	enum FacedObjType {
		Nothing, Npc, MapObj, PickableObj, DiffTile, Dark
	}

	public static UIMapInteractive cs = null;
	/// <summary>
	/// Kind of object the current buttons were built for; OnBtnTap uses it to pick what the shared
	/// 9907, 9910 and 9911 buttons do, and CheckHide only acts while it is Npc.
	/// </summary>
	FacedObjType fot = FacedObjType.Nothing;
	bool curVisible = false;
	NpcProxy npcFaced = null;
		
	/// <summary>
	/// Count of buttons filled since the last reset; SetBtnSkill writes at this index and
	/// increments it, so each ShowFor method zeroes it before adding buttons.
	/// </summary>
	int visibleBtns = 0;
	
	void Awake() {
		cs = this;
		foreach (var btn in btns) {
			btn.playSndOnClick = false;
			btn.onClick.Add(new EventDelegate(OnBtnTap));
		}
	}

	void OnBtnTap() {
		// Hiding comes first, so every tap closes the panel whatever the action turns out to be.
		TweenHide();
		// SetBtnSkill names buttons skill_<id>, so element 1 is the ID; e.g. skill_9905 gives
		// 9905, which calls WantBuy.
		string[] skillname = UIButton.current.name.Split('_');
		int skillId = System.Convert.ToInt32(skillname[1]);
		// IDs above 9900 are panel actions, not skills; an unlisted ID in that range only hides
		// the panel.
		if (skillId > 9900) {
			switch (skillId) {
			case 9901:
				WorldProxy.instance.SendDataToServer("PlantGet", "item", 0);
                    ResMgr.PlaySndForCond("地图得到树果");
                    break;
			case 9902:
				DlgPlant.Show();
				break;
			case 9903:
				WorldProxy.instance.SendDataToServer("PlantWater", "item", 0);
				break;
			case 9904:
				MainRoleCtrl.cs.WantChatToNpc(null);
				break;
			case 9905:
				MainRoleCtrl.cs.WantBuy();
				break;
			case 9906:
				MainRoleCtrl.cs.WantSell();
				break;
			case 9907:
				// 9907 is offered both by ShowForNpc and ShowForBallInMap, so fot decides between
				// chatting and picking.
				if (fot == FacedObjType.Npc) {
					MainRoleCtrl.cs.WantChatToNpc(null);
				} else if (fot == FacedObjType.PickableObj) {
					MainRoleCtrl.cs.WantPick();
				}
				break;
			case 9908:
				MainRoleCtrl.cs.WantCastSkill(skillId);
				break;
			case 9909:
				MainRoleCtrl.cs.WantCastSkill(148);
				break;
			case 9910:
				if (fot == FacedObjType.DiffTile) {
					MainRoleCtrl.cs.WantFish();
				}
				break;
			case 9911:
				if (fot == FacedObjType.DiffTile) {
					MainRoleCtrl.cs.WantCrashTree();
				}
				break;
			}
		} else {
			// A skill is cast only when a pet in the bag has it or on a debug device; otherwise
			// the skill's item is offered if the player owns any, else a message is shown.
			if (WorldProxy.instance.mainRole.petMgr.PetInBagHasSkill(skillId) || ResMgr.bDebugDevice) {
				MainRoleCtrl.cs.WantCastSkill(skillId);
				// Casting 70, 148 or 432 also sets the matching skill<id> prop to 1 in the current
				// map's save data.
				if (skillId == 70) {
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill70", 1);
				}
				if (skillId == 148)
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill148", 1);
				if (skillId == 432)
					WorldProxy.instance.curMap.saveData.propMgr.SetProp("skill432", 1);
			} else {
				int itemId = ConstVal.SkillId2ItemId(skillId);
				int itemCount = WorldProxy.instance.mainRole.itemMgr.GetItemCount(itemId);
				if (itemCount > 0) {
					ItemInfo ii = ItemInfo.GetInfo(itemId);
					// The item ID travels as the dialog parameter and comes back to
					// OnConfirmUseItem.
					DlgConfirm.Show(string.Format(StrInfo.GetVal("sure_use_item"), ii.GetName(), itemCount), OnConfirmUseItem, itemId);
				} else {
					DlgMsg.Show(StrInfo.GetVal("pet_no_skill"), 10);
				}
			}
		}
	}

	// Update is called once per frame
    public override void Update() {
        base.Update();
		if (curVisible) {
			// While shown, the panel closes once mainRole.pos.grid differs from move.gridNext, or
			// when the world, role or map is gone.
			if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null ||
				WorldProxy.instance.curMap == null || 
				WorldProxy.instance.mainRole.pos.grid != WorldProxy.instance.mainRole.move.gridNext) {
					TweenHide();
			}
		}
	}

	void OnConfirmUseItem(object iParam) {
		int iItemId = System.Convert.ToInt32(iParam);
		MainRoleCtrl.cs.WantUseItem(iItemId);
	}

	void OnDestroy() {
		if (cs == this)
			cs = null;
	}

	/// <summary>
	/// Polled every second by InvokeRepeating from ShowForNpc; closes an NPC panel once the role
	/// faces a different NPC or none. TweenHide's CancelInvoke ends the polling.
	/// </summary>
	void CheckHide() {
		if (curVisible && WorldProxy.instance.mainRole != null) {
			if (fot == FacedObjType.Npc) {
				if (npcFaced == null || (npcFaced != WorldProxy.instance.mainRole.GetNpcFaced())) {
					TweenHide();
				}
			}
		}
	}

	public void CheckMainRoleState() {
		// Without a world, role or map, or when the role's moveCtrlBy is not Normal, the panel is
		// cleared and hidden.
		if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null || 
			WorldProxy.instance.curMap == null || 
			WorldProxy.instance.mainRole.moveCtrlBy != (int)EnRoleMoveCtrlBy.Normal) {
				fot = FacedObjType.Nothing;
				TweenHide();
				return;
			}
		
		// Kept so CheckHide can compare it with the NPC faced later.
		npcFaced = WorldProxy.instance.mainRole.GetNpcFaced();
		bool bLookReturnMainRole = true;
		if (npcFaced != null) {
			if (ShowForNpc(npcFaced))
				bLookReturnMainRole = false;
		}

		if (bLookReturnMainRole) {
			MapPlantData pd = WorldProxy.instance.mainRole.GetPlantDataFaced();
			if (pd != null) {
				ShowForPlant(pd);
				bLookReturnMainRole = false;
			}
		}

		if (bLookReturnMainRole) {
			MapAreaProxy area = WorldProxy.instance.mainRole.GetAreaFaced();
			if (area != null && ShowForMapArea(area))
				bLookReturnMainRole = false;
		}

		if (bLookReturnMainRole) {
			MapObjProxy mop = WorldProxy.instance.mainRole.GetObjFaced();
			if (mop != null && ShowForMapObj(mop))
				bLookReturnMainRole = false;
		}
		if (bLookReturnMainRole) {
			int pickId = WorldProxy.instance.mainRole.GetValidPickFaced();
			if (pickId > 0 && ShowForBallInMap(pickId))
				bLookReturnMainRole = false;
		}

		// A tile is only offered when its walkable type differs from the role's own tile.
		if (bLookReturnMainRole) {
			EWalkable tileCur = WorldProxy.instance.mainRole.GetTileCur();
			EWalkable tileFaced = WorldProxy.instance.mainRole.GetTileFaced();
			if (tileCur != tileFaced && ShowForGrid(tileFaced, tileCur))
				bLookReturnMainRole = false;
		}
	}

	void TweenShow() {
		// Does nothing when no button was set; when the panel is already shown only the button
		// count is refreshed, so the tween does not replay.
		if (visibleBtns > 0)
			SetBtnCount(visibleBtns);
		if (visibleBtns > 0 && curVisible == false) {
			tp.enabled = true;
			tp.PlayForward();
			curVisible = true;
		}
	}

	void TweenHide() {
		// CancelInvoke runs even when already hidden, so the CheckHide polling always stops here.
		CancelInvoke();
		if (curVisible) {
			tp.enabled = true;
			tp.PlayReverse();
			curVisible = false;
		}
	}

	/// <summary>
	/// Fills the button at index visibleBtns, which must stay below btns.Length; ShowForGrid adds
	/// at most two. The ID doubles as sprite name; IDs below 9900 are labelled with the skill's
	/// name, others with the opttitle&lt;id&gt; string.
	/// </summary>
	public void SetBtnSkill(int skillId) {
		btns[visibleBtns].name = "skill_" + skillId;
		btns[visibleBtns].normalSprite = skillId.ToString();
		if (skillId < 9900)
			btns[visibleBtns].GetComponentInChildren<UILabel>().text = SkillInfo.GetInfo(skillId).GetName();
		else
			btns[visibleBtns].GetComponentInChildren<UILabel>().text = StrInfo.GetVal("opttitle" + skillId);
		visibleBtns ++;
	}

	public bool ShowForPlant(MapPlantData pd) {
		int skillId = 0;
		// A plant of type Plant offers 9902 (opens DlgPlant); otherwise state below 5 offers 9903
		// (sends PlantWater) and 5 or more offers 9901 (sends PlantGet).
		if (pd.p == (int)MapPlantData.EnType.Plant)  {
			skillId = 9902;
		} else {
			if (pd.GetState() < 5)
				skillId = 9903;
			else
				skillId = 9901;
		}

		fot = FacedObjType.MapObj;
		visibleBtns = 0;
		SetBtnSkill(skillId);
		TweenShow();
		return true;			
	}

	public bool ShowForMapObj(MapObjProxy obj) {
		// The object reports the action for the role's facing direction; 0 or less means none, and
		// the panel is hidden.
		int skillId = obj.GetInteractive((EDir)WorldProxy.instance.mainRole.move.faceDir);
		if (skillId > 0) {
			fot = FacedObjType.MapObj;
			visibleBtns = 0;
			SetBtnSkill(skillId);
			TweenShow();
			return true;			
		}
		fot = FacedObjType.Nothing;
		TweenHide();
		return false;
	}

	public bool ShowForMapArea(MapAreaProxy area) {
		// A closed area returns false without hiding, so CheckMainRoleState moves on to map
		// objects.
		if (area.state == (int)MapAreaProxy.EnCloseState.Close)
			return false;

		int skillId = area.GetInteractive((EDir)WorldProxy.instance.mainRole.move.faceDir);
		if (skillId > 0) {
			fot = FacedObjType.MapObj;
			visibleBtns = 0;
			SetBtnSkill(skillId);
			TweenShow();
			return true;			
		}
		fot = FacedObjType.Nothing;
		TweenHide();
		return false;
	}

	public bool ShowForNpc(NpcProxy npc) {
		Debug.Log("ShowForNpc " + npc.id.name + ", " + npc.id.serial);
		visibleBtns = 0;
		// interactiveType 0 adds no button, 1 offers 9904 (chat) and any other value the shared
		// 9907 button.
		if (npc.interactiveType == 0) {
		} else if (npc.interactiveType == 1) {
			SetBtnSkill(9904);
		} else {
			SetBtnSkill(9907);
		}
		
		if (visibleBtns > 0) {
			fot = FacedObjType.Npc;
			TweenShow();
			// Starts CheckHide after one second, repeating each second until TweenHide cancels it.
			InvokeRepeating("CheckHide", 1, 1);
			return true;
		} else {
			fot = FacedObjType.Nothing;
			return false;
		}
	}

	public bool ShowForBallInMap(int pickId) {
		fot = FacedObjType.PickableObj;
		visibleBtns = 0;
		SetBtnSkill(9907);
		TweenShow();
		return true;
	}

	void SetBtnCount(int cnt) {
		for (int i = 0; i < btns.Length; i++)
			btns[i].gameObject.SetActive(i < cnt);
		// Background height is 110 units per button, e.g. two buttons give 220.
		sprBg.height = 110 * cnt;
	}

	public bool ShowForGrid(EWalkable walkable, EWalkable walkableCur) {
		Debug.Log("ShowForGrid " + walkable);
		visibleBtns = 0;
		// Only from a V3 tile: facing V2 offers skill 57 and 9910 (WantFish), facing V12 offers
		// 291, and facing V1 with GetYdFaced equal to 4 offers 9911 (WantCrashTree).
		if (walkableCur == EWalkable.V3) {
			if (walkable == EWalkable.V2) {
				fot = FacedObjType.DiffTile;
				SetBtnSkill(57);
				SetBtnSkill(9910);
				TweenShow();
				return true;
			} else if (walkable == EWalkable.V12) {
				fot = FacedObjType.DiffTile;
				SetBtnSkill(291);
				TweenShow();
				return true;
			} else if (walkable == EWalkable.V1 &&
				WorldProxy.instance.mainRole.GetYdFaced() == 4){
				fot = FacedObjType.DiffTile;
				SetBtnSkill(9911);
				TweenShow();
				return true;
			}
		}

		// Reaching here means no button was added, so the panel is cleared and hidden.
		if (visibleBtns == 0) {
			fot = FacedObjType.Nothing;
			TweenHide();
		} else {
		}

		return false;
	}
}
