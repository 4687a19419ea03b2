/*
 * Plays an NPC's lines during a fight, one per tap, beside a half-body NPC picture; Show builds
 * the dialog, and SetNode reads the NPC id and the "Section" JSON array from the fight node. Once
 * taps pass the last line, the text box is removed, the dialog slides out and the full-body NPC
 * picture fades. When the dialog is destroyed it tells FightMonitor that all nodes have played.
 */
using System.Collections;
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgNpcTalkInFight : MonoBehaviour {
	public UILabel labContent;
	public UITexture texNpc;
	public UIButton btn;
	public TweenPosition tp;
	private int curSection = 0;
	private int maxSection = 0;
	private int myNpc;
	private JsonData jArr;
	FightVisualEffectNode myNode;
	// Use this for initialization
	void Start () {
		btn.onClick.Add(new EventDelegate(OnTap));
		DlgNpcSE.Dispear ();
	}

	void OnTap()
	{
		curSection++;
		if (curSection < maxSection) {
			ShowCurSection ();
		} else {
			if (labContent != null) {
				// The label's parent is the text box. Nulling labContent stops a further tap
				// during the 1.2 s exit from destroying it again.
				Destroy (labContent.transform.parent.gameObject);
				labContent = null;
			}
			tp.enabled = true;
			tp.PlayForward ();
			DlgNpcSE.Dispear ();
			Destroy (this.gameObject, 1.2f);
		}
	}

	void OnDestroy()
	{
		FightMonitor.cs.AllNodesPlayed ();
	}
	// Update is called once per frame
	void Update () {
		
	}

	void SetNode(FightVisualEffectNode node)
	{
		myNode = node;
		myNpc = node.GetIntParam ("Npc");
		jArr = node.jsonParam ["Section"];
		maxSection = jArr.Count;
		StartCoroutine (LoadNpcTexture ());
		ShowCurSection ();
	}

	IEnumerator LoadNpcTexture()
	{
		texNpc.mainTexture = null;
		NpcBaseInfo infoBase = NpcBaseInfo.GetInfo(myNpc);
		NpcResInfo info = NpcResInfo.GetInfo(infoBase.res_id);
		string abName = "npc_half/" + info.res_half;
		if (ResMgr.cs.AssetBundleNeedPrepare(abName)) {
			yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
		}
		AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
		if (ab != null) {
			texNpc.mainTexture = ab.LoadAsset<Texture2D>(info.res_half);
			texNpc.MakePixelPerfect();
			texNpc.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		}
	}

	void ShowCurSection()
	{
		if (curSection < maxSection) {
			labContent.text = StrInfo.GetFormatVal ((string)jArr [curSection]);
		} else {
			labContent.transform.parent.gameObject.SetActive (false);
			this.Invoke ("OnTap", 0.5f);
		}
	}

	public static void Show(FightVisualEffectNode node)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgNpcTalkInFight", false);
		DlgNpcTalkInFight dlg = go.GetComponent<DlgNpcTalkInFight> ();
		dlg.SetNode (node);
	}
}
