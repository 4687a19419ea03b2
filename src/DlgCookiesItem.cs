/*
 * Fills a cookie tile. The key splits into an id and a variant, which choose the sticker sprite,
 * and the CookieInfo color chooses the frame.
 */
using UnityEngine;
using PokeMon;

public class DlgCookiesItem : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}

	private static string[] color2Frame = new string[]{"whit", "yellow", "purple", "rainbow"};
	public static void SetCookie(int key, int cnt, UISprite sprTieZhi, UISprite sprFrame, UILabel labCnt)
	{
		// Key 1203 gives i 12 and j 3, so the sprite is 012_3; key 1200 gives j 0, so the sprite
		// is 012.
		int i = key/100;
		int j = key%100;
		Debug.Log("id=" + i + ",idex=" + j);
		sprTieZhi.spriteName = i.ToString("D3");
		if(j > 0)
		sprTieZhi.spriteName = i.ToString("D3") + "_" +j;
		CookieInfo ci = CookieInfo.GetInfo(i, j);
		Debug.Log(ci.color);
		// ci.color must index color2Frame, so it must be 0 to 3.
		sprFrame.spriteName = color2Frame[ci.color] + "_frame";
		// A count of 0 or less leaves the count label empty.
		if(cnt > 0)
		labCnt.text = "x" + cnt;
		else
		{
			labCnt.text = string.Empty;
		}
	}

	public void SetCookie(int key, int cnt)
	{
		SetCookie(key, cnt, sprTieZhi, sprFrame, labCnt);
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public static GameObject Create(Transform tParent, int id, int cnt)
	{
		// New tiles start at local position zero; callers such as DlgCookies place them
		// afterwards.
		GameObject go = GameObject.Instantiate(Resources.Load("Dlg/Prefab/CookieItem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		DlgCookiesItem comp = go.GetComponent<DlgCookiesItem>();
		comp.SetCookie(id, cnt);
		return go;
	}
	public UISprite sprTieZhi;
	public UISprite sprFrame;
	public UILabel labCnt;
}
