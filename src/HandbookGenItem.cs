/*
 * Fills one summary row of the handbook, for either the whole world or a single region. The row
 * shows caught and met counts from the main role's history manager, plus a crown once every entry
 * is caught.
 */
using UnityEngine;

public class HandbookGenItem : MonoBehaviour {
	public UILabel labGetCnt;
	public UILabel labUngetCnt;
	public UISprite sprBg;
	public UISprite sprCrown;
	public UILabel labTitle;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void SetGlobal()
	{
		labTitle.text = PokeMon.StrInfo.GetVal("hb_global");
		// The crown target is the size of the global handbook list, so the crown appears once
		// CountGet reaches or passes it.
		int cntIdTotal = PokeMon.PetInfo.handbookGlobal.Count;
		int cntMeetTotal = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.CountMeet;
		int cntGetTotal = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.CountGet;
		labGetCnt.text = cntGetTotal.ToString();
		// labGetCnt shows CountGet; labUngetCnt, despite its name, shows CountMeet.
		labUngetCnt.text = cntMeetTotal.ToString();
		sprCrown.gameObject.SetActive(cntGetTotal >= cntIdTotal);

	}

	public void SetRegion(PokeMon.RegionInfo info)
	{
		gameObject.name = info.id.ToString();
		labTitle.text = info.GetName() + PokeMon.StrInfo.GetVal("hb_suffix");
		// Regions with open at 0 or below are grayed, show zero counts and have their button
		// disabled so they cannot be tapped.
		if (info.open > 0) {
			sprBg.color = Color.white;
			GetComponent<UIButton>().enabled = true;
			int cntIdTotal = info.total;
			int cntGetTotal = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.CountGetInRegion(info);
			int cntMeetTotal = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.CountMeetInRegion(info);
			labGetCnt.text = cntGetTotal.ToString();
			labUngetCnt.text = cntMeetTotal.ToString();
			sprCrown.gameObject.SetActive(cntGetTotal >= cntIdTotal);
		}
		else {
			sprBg.color = Color.gray;
			sprCrown.gameObject.SetActive(false);
			labGetCnt.text = "0";
			labUngetCnt.text = "0";
			GetComponent<UIButton>().enabled = false;
		}
	}
}
