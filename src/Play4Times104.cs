/*
 * Plays one sound effect four times, 0.2 s apart, then destroys its own dialog. Play opens the
 * dialog prefab and starts the coroutine on its component, so the object is removed right after
 * the fourth sound, about 0.6 s after Play.
 */
using UnityEngine;
using System.Collections;
using PokeMon;

public class Play4Times104 : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private void StartPlay()
	{
		StartCoroutine(Play104());
	}
	private IEnumerator Play104()
	{
		ResMgr.PlaySnd("se124");
		yield return new WaitForSeconds(0.2f);
		ResMgr.PlaySnd("se124");
		yield return new WaitForSeconds(0.2f);
		ResMgr.PlaySnd("se124");
		yield return new WaitForSeconds(0.2f);
		ResMgr.PlaySnd("se124");
		Destroy(this.gameObject);
	}
	public static void Play()
	{
		GameObject goChildDlg = DlgUtil.ShowDlg("Dlg/Play4Times104", true);
		goChildDlg.GetComponent<Play4Times104>().StartPlay();
	}
}
