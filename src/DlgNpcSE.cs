/*
 * Shows a full-body NPC picture that slides in and later fades out. Show keeps the newest instance
 * in the static cs along with the NPC id, Start loads the picture from an asset bundle, and
 * Dispear fades and destroys whatever instance cs holds.
 */
using System.Collections;
using PokeMon;
using UnityEngine;

public class DlgNpcSE : MonoBehaviour {
	private static DlgNpcSE cs = null;

	public UITexture texNpc;
	public TweenPosition tpIn;
	public TweenAlpha ta;
	private int myNpc;
	// Use this for initialization
	void Start () {
		StartCoroutine (ShowWholeIn());
	}

	IEnumerator ShowWholeIn()
	{
		NpcBaseInfo infoBase = NpcBaseInfo.GetInfo(myNpc);
		NpcResInfo infoRes = NpcResInfo.GetInfo(infoBase.res_id);
		string abName = "npc_whole/" + infoRes.res_whole;
		if (ResMgr.cs.AssetBundleNeedPrepare(abName)) {
			yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
		}
		AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
		if (ab != null) {
			texNpc.mainTexture = ab.LoadAsset<Texture2D>(infoRes.res_whole);
			texNpc.MakePixelPerfect();
			texNpc.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			tpIn.PlayForward();
		}
	}

	public void PlayDispear()
	{
		ta.enabled = true;
		ta.PlayForward ();
		Destroy (gameObject, 1.5f);
	}

	void OnDestroy()
	{
		// Clears cs only if no newer instance has replaced it.
		if (cs == this) {
			cs = null;
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	public static void Show(int npcId)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgNpcSE", false);
		cs = go.GetComponent<DlgNpcSE> ();
		// Set straight after creation and before Start runs, so ShowWholeIn sees the id.
		cs.myNpc = npcId;
	}

	public static void Dispear()
	{
		if (cs != null) {
			cs.PlayDispear ();
		}
	}
}
