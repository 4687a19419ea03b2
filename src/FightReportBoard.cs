/*
 * Lists fight report strings as scrolling lines. After the first ShowReport, it polls the current
 * fight every second and appends only reports it has not shown yet. listItems.Count serves as the
 * cursor into fightreports. Show opens the dialog under the fight monitor.
 */
using System.Collections.Generic;
using UnityEngine;
using PokeMon;
using LitJson;

public class FightReportBoard : MonoBehaviour {

	public UIScrollView list;
	public UIButton btnBack;
	/// <summary>
	/// One entry per created line, in the order the lines were added; its count tells ShowReport
	/// where to resume.
	/// </summary>
	List<GameObject> listItems = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		ShowReport ();
		// Re-runs ShowReport every second after a 0.5 s delay, for as long as this component
		// lives.
		this.InvokeRepeating ("ShowReport", 0.5f, 1f);
	}
		
	void OnBtnBack()
	{
		GameObject.Destroy (this.gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void ShowReport ()
	{
		// When there is no fight, nothing is added. Reports that are already shown are skipped
		// because the loop starts at listItems.Count.
		if (FightMonitor.cs.fight != null) {
			for (int i = this.listItems.Count; i < FightMonitor.cs.fight.fightreports.Count; i++) {
				ShowContent (FightMonitor.cs.fight.fightreports [i], 0);
			}
		}
	}

	public void ShowContent(string content, float durationSeconds)
	{
		GameObject prefab = Resources.Load("prefab/fightreportline") as GameObject;
		GameObject line = GameObject.Instantiate(prefab) as GameObject;
		line.transform.parent = this.list.transform;
		line.transform.localScale = Vector3.one;
		// Lines stack downward 40 units apart from y=74, so the third line (count 2) lands at
		// y=-6.
		line.transform.localPosition = new Vector3(0, (float)(74 - this.listItems.Count * 40), 0);
		var lineItem = line.GetComponent<FightReportLine> ();
		lineItem.SetContent (content);
		this.listItems.Add (line);

		// After a reset, a list taller than its view is pushed to the bottom, so the newest line
		// stays visible.
		this.list.ResetPosition ();
		if (this.list.shouldMoveVertically) {
			this.list.verticalScrollBar.value = 1;
			this.list.UpdatePosition ();
		}
	}

	public static void Show()
	{
		var dlgObj = DlgUtil.ShowDlg ("Dlg/Fight/DlgFightReport", true);
		dlgObj.transform.parent = FightMonitor.cs.transform;
	}
}
