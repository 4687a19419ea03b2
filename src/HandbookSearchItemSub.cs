/*
 * One option row in the search sub-dialog. It shows option idx of criterion itemIdx and sends idx
 * back to DlgHandbookSearchSub when tapped.
 */
using UnityEngine;

public class HandbookSearchItemSub : MonoBehaviour {
	public UILabel labOpt;
	public UISprite sprAttr;
	public UILabel labAttr;

	DlgHandbookSearchSub dlgParent;
	int myIdx;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapOpt));
	}
	
	void OnTapOpt() {
		dlgParent.OnTapSubItem(myIdx);
	}

	public void SetSearchItemOpts(DlgHandbookSearchSub dlg, int itemIdx, int idx)
	{
		dlgParent = dlg;
		myIdx = idx;
		// idx must fall within the options array returned for itemIdx.
		string[] opts = DlgHandbookSearch.cs.GetSearchOpts(itemIdx);
		labOpt.text = opts[idx];
		sprAttr.gameObject.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
	}
}
