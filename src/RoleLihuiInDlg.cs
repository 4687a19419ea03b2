/*
 * Shows a layered role picture in a dialog: Create puts the prefab under a parent, CreateHeadIcon
 * adds a scaled and optionally mirrored layout, and SetLihuiData starts a coroutine that clears
 * every layer, loads each part's texture from an asset bundle, and only then shows the container.
 */
using UnityEngine;
using System.Collections;
using PokeMon;

public class RoleLihuiInDlg : MonoBehaviour {

	public UITexture[]	texPreview;
	public UITexture	texPreview6_2;

	public GameObject	goContainer;

	// Use this for initialization
	void Start () {
	}
		
	public static RoleLihuiInDlg Create(Transform tParent, Vector3 scale, Vector3 pos) {
		GameObject go = Instantiate(Resources.Load("Dlg/prefab/RoleLihuiInDlg")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = scale;
		go.transform.localPosition = pos;
		return go.GetComponent<RoleLihuiInDlg>();
	}

	public static RoleLihuiInDlg CreateHeadIcon(Transform tParent, int sex, RoleLihuiData lihuiData, bool mirror=false) {
		float ms = mirror ? -1 : 1;
		// A negative x scale mirrors the picture and the x offset flips with it; sex 0 uses offset
		// 6 and others 10, e.g. mirrored sex 1 gives x -10.
		RoleLihuiInDlg rl = RoleLihuiInDlg.Create(tParent, new Vector3(ms * 0.38f, 0.38f, 0.38f), new Vector3(ms * (sex==0 ? 6 : 10), -90, 0));
		rl.SetLihuiData(lihuiData);
		return rl;
	}

	public void SetAlpha(float alpha) {
		GetComponent<UIWidget>().alpha = alpha;
	}

	public void SetLihuiData(RoleLihuiData data) {
		StartCoroutine(RefreshRoleLihui(data));
	}

	public IEnumerator RefreshRoleLihui(RoleLihuiData lihuiPreview) {
		// The container is hidden while layers load so a half-built picture is not shown; it is
		// turned back on at the end.
		goContainer.SetActive(false);
		texPreview6_2.mainTexture = null;
		for(int i=0; i<lihuiPreview.lihui.Length; i++) {
			texPreview[i].mainTexture = null;
		}
		
		for(int i=0; i<lihuiPreview.lihui.Length; i++) {
			if(lihuiPreview.lihui[i] > 0) {
				LihuiInfo li = LihuiInfo.GetInfo( lihuiPreview.lihui[i] );
				string abName = "role_photo/" + li.res[0];
				// A bundle that needs preparing is prepared first, suspending this coroutine until
				// that finishes.
				if(ResMgr.cs.AssetBundleNeedPrepare(abName)) {
					yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
				}
				AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
				if(ab != null) {
					texPreview[i].mainTexture = ab.LoadAsset<Texture2D>(li.res[0]);
					texPreview[i].MakePixelPerfect();
					texPreview[i].transform.localPosition = new Vector3(li.x, li.y, 0);
				} else {
					texPreview[i].mainTexture = null;
				}
				// Part 6 carries a second image, res[1], drawn on its own texture at x2, y2.
				if(li.part == 6) {	// parse 武器
					abName = "role_photo/" + li.res[1];
					if(ResMgr.cs.AssetBundleNeedPrepare(abName)) {
						yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
					}
					AssetBundle abWeapon = ResMgr.cs.LoadAssetBundle(abName, true);
					if(abWeapon != null) {
						texPreview6_2.mainTexture = abWeapon.LoadAsset<Texture2D>(li.res[1]);
						texPreview6_2.MakePixelPerfect();
						texPreview6_2.transform.localPosition = new Vector3(li.x2, li.y2, 0);
					} else {
						texPreview6_2.mainTexture = null;
					}
				}
			} else {
				texPreview[i].mainTexture = null;
			}
		}
		goContainer.SetActive(true);	
	}

	// Update is called once per frame
	void Update () {
	}
}
