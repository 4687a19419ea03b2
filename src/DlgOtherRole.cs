/*
 * Lists talk options for dealing with another role and sends the chosen one to the server. InitDlg
 * keeps the JSON, builds a TalkOption from each entry of its "o" array and lays the options out. A
 * tap writes the option id into that same JSON under "op", sends it as "Role2Role" and closes the
 * dialog. Start and OnDestroy push and pop the dialog on KeyInputMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using PokeMon;

public class DlgOtherRole : MonoBehaviour {
	public UIScrollView listView;
	List<TalkOption> options = new List<TalkOption>();
	JsonData json;

	// Use this for initialization
	void Start () {
		KeyInputMgr.Push (this);
	}

	void OnDestroy()
	{
		KeyInputMgr.Pop (this);
	}

	void OnTapOpt(TalkOption opt)
	{
		json ["op"] = opt.opt_id;
		WorldProxy.instance.SendDataToServer ("Role2Role", json);
		Destroy (this.gameObject);
	}

	void ShowOptions()
	{
		GameObject prefab = Resources.Load ("prefab/NpcTalkOpt") as GameObject;
		List<GameObject> boxes = new List<GameObject>();
		int width = 120;
		for (int i = 0; i < options.Count; i++) {
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			go.transform.parent = listView.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0, i*70, 0);
			int needWidth = go.GetComponent<NpcTalkOpt>().SetOpt(options[i], OnTapOpt);
			if(needWidth > width)
				width = needWidth;
			boxes.Add(go);
		}
		// A second pass gives every box the widest width any option asked for, and never less than
		// 120.
		foreach (GameObject go in boxes) {
			go.GetComponent<NpcTalkOpt>().SetWidth(width);
		}
		listView.ResetPosition ();
	}

	void InitDlg(JsonData jsonOpt)
	{
		json = jsonOpt;
		JsonData ayOpt = json ["o"];
		for (int i = 0; i < ayOpt.Count; i++) {
			TalkOption opt = new TalkOption();
			opt.FromJsonData(ayOpt[i]);
			options.Add(opt);
		}
		ShowOptions ();
	}

	public static void Show()
	{
		DlgUtil.ShowDlg ("Dlg/DlgOtherRole", true);
	}
}
