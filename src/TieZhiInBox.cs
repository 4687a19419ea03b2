/*
 * Shows one sticker item: static SetTieZhi splits a key into id and index and sets sprite, frame
 * and count; the instance method and Create apply it to the prefab's widgets.
 */
using UnityEngine;
using PokeMon;

public class TieZhiInBox : MonoBehaviour {

	public UISprite	sprTieZhi;
	public UISprite sprFrame;
	public UILabel	labCnt;

	static string[]	color2Frame = new string[]{
		"whit",
		"yellow",
		"purple",
		"rainbow"};

	// Use this for initialization
	void Start () {
	
	}

	public static void SetTieZhi(int key, int cnt, UISprite sprTieZhi, UISprite sprFrame, UILabel labCnt) {
		// The key packs id times 100 plus index, e.g. 1203 gives id 12, index 3 and sprite 012_3;
		// index 0 gives just 012.
		int id = key / 100;
		int idex = key % 100;

		Debug.Log("id="+id+",idex="+idex);
		sprTieZhi.spriteName = id.ToString("D3");
		if(idex > 0) {
			sprTieZhi.spriteName = id.ToString("D3") + "_" + idex;
		}

		CookieInfo ci = CookieInfo.GetInfo(id, idex);
		Debug.Log(ci.color);
		// ci.color indexes the four frame names, so it must be 0 to 3.
		sprFrame.spriteName = color2Frame[ci.color] + "_frame";

		if(cnt > 0) {
			labCnt.text = "x"+cnt;
		} else {
			labCnt.text = string.Empty;
		}
	}

	public void SetTieZhi(int key, int cnt) {
		TieZhiInBox.SetTieZhi(key, cnt, sprTieZhi, sprFrame, labCnt);
	}

	public static TieZhiInBox Create(Transform tParent, int id, int cnt = 0) {
		GameObject go = Instantiate(Resources.Load("Dlg/Prefab/TieZhiInBox")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		TieZhiInBox tzib = go.GetComponent<TieZhiInBox>();
		tzib.SetTieZhi(id, cnt);
		return tzib;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
