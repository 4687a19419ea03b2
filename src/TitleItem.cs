/*
 * Makes one tappable title row from a prefab: Create sets the info and callback, SetTitle grays
 * the sprite when the main role lacks that title, and a tap passes the info to the callback.
 */
using UnityEngine;
using PokeMon;

public class TitleItem : MonoBehaviour {

	public UISprite sprTitle;
	public UILabel labTitle;

	public delegate void TitleTapCallback(TitleInfo info);

	TitleTapCallback callback;
	TitleInfo myInfo;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton> ().onClick.Add (new EventDelegate (OnBtnTap));
	}

	void SetTitle(TitleInfo info) {
		this.myInfo = info;
		labTitle.text = myInfo.GetName();
		// A null result means the main role does not own this title.
		Title title = WorldProxy.instance.mainRole.titleMgr.FindById(myInfo.id);
		if(title == null) {
			sprTitle.color = Color.gray;
		} else {
			sprTitle.color = Color.white;
		}
	}

	void OnBtnTap() {
		callback(myInfo);
	}

	// Update is called once per frame
	void Update () {
	}

	public static TitleItem Create(Transform tParent, TitleInfo info, TitleTapCallback callback) {
		GameObject go = Instantiate(Resources.Load("Dlg/prefab/TitleItem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// childCount includes this row, so the first sits at 320 and each next one 90 lower.
		go.transform.localPosition = new Vector3(0, 320 - 90 * (tParent.childCount - 1), 0);
		TitleItem ti = go.GetComponent<TitleItem>();
		ti.SetTitle(info);
		ti.callback = callback;
		return ti;
	}
}
