/*
 * Shows a list of lines one at a time. Each tap on the background advances, the arrow shows while
 * another line follows, and tapping past the last line closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DlgClothShop_Talk : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		btnBg.onClick.Add(new EventDelegate(OnTap));
		this.curIdx = 0;
		// listTalk must hold at least one line by the time Start runs. With two lines, the first
		// tap shows line two with no arrow and the second tap closes the dialog.
		this.labTalkContent.text = listTalk[this.curIdx];
		this.goArrow.SetActive(curIdx < listTalk.Count -1);
	}

	void OnTap()
	{
		this.curIdx++;
		if(curIdx >= listTalk.Count)
		{
			Destroy(gameObject);
		}
		else
		{
			this.labTalkContent.text = listTalk[this.curIdx];
			this.goArrow.SetActive(curIdx < listTalk.Count -1);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public static void Show(List<string> talkContent)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgClothShop_Talk", true);
		DlgClothShop_Talk dlg = go.GetComponent<DlgClothShop_Talk>();
		dlg.listTalk = talkContent;
	}

	public UILabel labTalkContent;
	public UIButton btnBg;
	public GameObject goArrow;
	private int curIdx;
	private List<string> listTalk;
}
