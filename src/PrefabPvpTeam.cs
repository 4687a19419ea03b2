/*
 * Shows one PvP team card: a colour and a name chosen by team id, plus a two-column grid of
 * PetIconInPvpTeam icons built from the main role's team. SetTeam destroys the icons from any
 * earlier call before building new ones, so it can be called again and again. Team id 0 shows an
 * empty card.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;

public class PrefabPvpTeam : MonoBehaviour
{
	public UILabel labTeamName;
	public UISprite bg;
	public UISprite sprNone;

	private int myTeamId;
	/// <summary>
	/// Indexed by team id, so ids 1 to 8 each have their own colour; entry 0 matches the white used
	/// when there is no team.
	/// </summary>
	private static Color32[] colors = new Color32[] 
	{ 
		new Color32(255, 255, 255, 255), 
		new Color32(255, 94, 231, 255),
		new Color32(239, 94, 255, 255), 
		new Color32(226, 94, 255, 255), 
		new Color32(213, 94, 255, 255), 
		new Color32(197, 88, 255, 255), 
		new Color32(176, 99, 255, 255), 
		new Color32(94, 195, 255, 255), 
		new Color32(255, 224, 94, 255)
	};

	public int GetTeamId()
	{
		return myTeamId;
	}

	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// Holds the icons created by the last SetTeam, so the next call can destroy them.
	/// </summary>
	List<GameObject> goPets = new List<GameObject>();
	public void SetTeam(int teamId)
	{
		myTeamId = teamId;
		foreach (GameObject go in goPets)
		{
			Destroy(go);
		}

		goPets.Clear();
		if (teamId == 0)
		{
			bg.color = Color.white;
			labTeamName.text = string.Empty;
			sprNone.gameObject.SetActive(true);
		}
		else
		{
			bg.color = colors[teamId];
			sprNone.gameObject.SetActive(false);
            // The format string from StrInfo receives the team id as {0}.
            labTeamName.text = string.Format(StrInfo.GetFormatVal("队伍{0}"), teamId);
            GameObject refIcon = Resources.Load("Dlg/prefab/PetIconInPvpTeam") as GameObject;
			List<PetData> pets = WorldProxy.instance.mainRole.teamMgr.GetTeamPets(teamId);
			for (int i=0; i < pets.Count; i++)
			{
				GameObject goPet = GameObject.Instantiate(refIcon) as GameObject;
				goPet.transform.parent = this.transform;
				goPet.transform.localScale = Vector3.one;
				// Even indices go left (x -60) and odd ones right (x 60), and each pair drops 110:
				// pets 0 and 1 sit at y 74, 2 and 3 at -36, 4 and 5 at -146.
				goPet.transform.localPosition = new Vector3(60 * (i % 2 == 0 ? -1 : 1),  74 - i/2*110);
				goPet.GetComponent<PetIconInPvpTeam>().SetPet(pets[i]);
				goPets.Add(goPet);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public static PrefabPvpTeam Create(Transform tParent)
	{
		GameObject o = GameObject.Instantiate(Resources.Load("dlg/prefab/prefabpvpteam")) as GameObject;

		o.transform.parent = tParent;
		o.transform.localScale = Vector3.one;
		// Every card starts at the parent's origin.
		o.transform.localPosition = Vector3.zero;
		return o.GetComponent<PrefabPvpTeam>();
	}
}
