/*
 * Keeps one pet slot in the team manager dialog in step with the main role's data, as either a box
 * slot or a team slot depending on which Set method was called. Refresh looks up the pet, draws
 * its icon, level and equipment mark, and sets the toggle. Start repeats Refresh every 0.5 s, so
 * the slot follows changes made elsewhere in the dialog.
 */
using UnityEngine;
using PokeMon;
using System;

public class PetIconInTeamMgr : MonoBehaviour
{
	public UISprite sprIcon;
	public UIToggle tog;
	public UILabel labLv;
	public UISprite sprInTeam;
	public UISprite sprEq;
	public UIWidget container;
	private DlgTeamMgr dlgTeamMgr;
	/// <summary>
	/// Refresh picks box mode when myIdxInBox is 0 or more, and otherwise uses myIdxInTeam; one Set
	/// method must run before the first Refresh.
	/// </summary>
	private int myIdxInBox = -1;
	private int myIdxInTeam = -1;

	void Start()
	{
		InvokeRepeating("Refresh", 0.5f, 0.5f);
	}

	public void SetPetInBox(int idxInBox, DlgTeamMgr dlg)
	{
		dlgTeamMgr = dlg;
		myIdxInBox = idxInBox;
		Refresh();
		// Each call adds another onChange delegate, so calling a Set method twice on one slot
		// reports every change twice.
		tog.onChange.Add(new EventDelegate(dlg.OnPetChanged));
	}

	public void SetPetInTeam(int idxInTeam, DlgTeamMgr dlg)
	{
		dlgTeamMgr = dlg;
		// Team slots hide the in-team mark, which Refresh updates only in box mode.
		this.sprInTeam.gameObject.SetActive(false);
		myIdxInTeam = idxInTeam;
		Refresh();
		tog.onChange.Add(new EventDelegate(dlg.OnPetChanged));
	}

	public void Refresh()
	{
		Team curTeamData = WorldProxy.instance.mainRole.teamMgr.FindById(dlgTeamMgr.curTeam);
		PetData curPetInTeam = null;
		if (myIdxInBox >= 0)
		{
			curPetInTeam = WorldProxy.instance.mainRole.petMgr.GetPetAtBox(dlgTeamMgr.curBox, myIdxInBox);
			if (curPetInTeam != null)
			{
				// In box mode the mark shows whether this pet's guid is in the dialog's current
				// team.
				this.sprInTeam.enabled = curTeamData.pets.Contains(curPetInTeam.guid);
			}
		}
		else if (curTeamData.pets.Count > myIdxInTeam)
		{
			// A team slot past the end of the team's pet list stays null, and the slot is hidden
			// below.
			curPetInTeam = WorldProxy.instance.mainRole.petMgr.Find(curTeamData.pets[myIdxInTeam]);
		}
		if (curPetInTeam == null)
		{
			this.container.gameObject.SetActive(false);
		}
		else 
		{
			// The toggle's name carries the pet's guid.
			tog.name = curPetInTeam.guid;
			this.container.gameObject.SetActive(true);
			PetDetail.SetPetIcon(curPetInTeam, sprIcon, 80);
			this.sprEq.enabled = curPetInTeam.item > 0;
			labLv.text = "Lv." + curPetInTeam.lv.ToString();
		}
		// The toggle is on only for the dialog's current pet; when no pet is current, every slot's
		// toggle is forced on.
		tog.value = curPetInTeam != null && dlgTeamMgr.curPet == curPetInTeam;
		if (dlgTeamMgr.curPet == null)
		{
			this.tog.value = true;
		}
		Debug.Log("tog" + tog.name + ",val=" + tog.value);
	}
}
