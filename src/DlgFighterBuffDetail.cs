/*
 * Shows a buff's name and description in a closable fight dialog; Show creates it under the fight
 * monitor and fills both labels.
 */
using UnityEngine;
using PokeMon;

public class DlgFighterBuffDetail : MonoBehaviour
{
	public UILabel labBuffName;
	public UILabel labBuffIntro;
	public UIButton btnBack;
	
	void Start ()
	{
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
	}
		
	void OnBtnBack ()
	{
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
		
	void Update ()
	{
	
	}
		
	void SetContent (string buffName, string buffIntro)
	{
		labBuffName.text = buffName;
		// Turns each literal backslash-n pair in the text into a real line break, so escaped intro
		// strings display on separate lines.
		labBuffIntro.text = buffIntro.Replace ("\\n", "\n");
	}
		
	public static void Show (string buffName, string buffIntro)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/Fight/DlgFighterBuffDetail", true);
		go.transform.parent = FightMonitor.cs.transform;
		go.GetComponent<DlgFighterBuffDetail> ().SetContent (buffName, buffIntro);
	}
}
