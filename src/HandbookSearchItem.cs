/*
 * One row of the handbook search dialog. It shows the criterion title and current value stored at
 * myIdx, and it reports taps with that index to DlgHandbookSearch.OnTapSearchItem.
 */
using UnityEngine;

public class HandbookSearchItem : MonoBehaviour {
	public UILabel labSearchTitle;
	public UILabel labSelVal;
	public UISprite sprAttr;
	public UILabel labAttr;

	int myIdx;
	DlgHandbookSearch dlgParent;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBtnTap));
	}
	
	void OnBtnTap() {
		dlgParent.OnTapSearchItem(myIdx);
	}

	public void SetSearchItem(DlgHandbookSearch dlg, int idx)
	{
		dlgParent = dlg;
		myIdx = idx;
		labSearchTitle.text = DlgHandbookSearch.searchTitle[myIdx];
		labSelVal.text = DlgHandbookSearch.cs.GetSearchOptsCurVal(myIdx);
		sprAttr.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
