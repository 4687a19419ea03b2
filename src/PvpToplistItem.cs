/*
 * Builds one row of a PvP ranking list from a prefab, placed by rank, and fills its sprite and
 * labels from the role's rank, cup count, name and guild once Start runs.
 */
using UnityEngine;
using PokeMon;

public class PvpToplistItem : MonoBehaviour {

	public static PvpToplistItem Create(Transform tParent, RoleInTopList rit) {
		GameObject go = Instantiate(Resources.Load("Dlg/prefab/pvptoplistitem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// Rows are 92 units apart going down from y 200, e.g. rank 1 sits at 200 and rank 3 at 16.
		go.transform.localPosition = new Vector3(0, 200 - (rit.rank-1) * 92);
		PvpToplistItem puti = go.GetComponent<PvpToplistItem>();
		puti.rit = rit;
		return puti;
	}

	public UISprite sprRank;
	public UILabel labRank;
	public UILabel labCupCnt;
	public UILabel labName;
	public UILabel labGuild;
	RoleInTopList rit;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
		if(rit.rank <= 3) {
			sprRank.spriteName = "battle_rank_no" + rit.rank;
		} else {
			sprRank.spriteName = "battle_rank_noqit";
		}
		labRank.text = rit.rank.ToString();
		labCupCnt.text = rit.cup.ToString();
		labName.text = rit.name;
		labGuild.text = rit.guild;
	}

	void OnTap() {
	}

	// Update is called once per frame
	void Update () {
	}
}
