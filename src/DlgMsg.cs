/*
 * Shows a message dialog from the "Dlg/DlgMsg" prefab; Show passes in the text, an auto-close time
 * and a callback, and either the OK button or the countdown in Update closes the dialog and runs
 * the callback.
 */
using System;
using UnityEngine;

public delegate void DlgMsgCallback();

public class DlgMsg : MonoBehaviour {
	public UIButton btnOK;
	public UILabel labelMsg;
	public UILabel labLifeTime;
	private DlgMsgCallback callback;

	/// <summary>
	/// Starts above 999, so Update does nothing until Init sets a time; any time above 999 turns
	/// the countdown off.
	/// </summary>
	float lifeTime = 1000;

	// Use this for initialization
	void Start () {
		btnOK.onClick.Add (new EventDelegate (OnBtnOK));
	}

	void OnBtnOK()
	{
		Destroy (gameObject);
		if (callback != null)
			callback ();
	}

	// Update is called once per frame
	void Update () {
		if (lifeTime <= 999) {
			lifeTime -= Time.deltaTime;
			if (lifeTime < 0.0f) {
				OnBtnOK ();
			} else {
				labLifeTime.text = Convert.ToInt32 (lifeTime).ToString ();
			}
		}
	}

	void Init(string message, float seconds, DlgMsgCallback func)
	{
		labelMsg.text = PokeMon.StrInfo.GetFormatVal (message);
		this.lifeTime = seconds;
		this.callback = func;
	}

	public static GameObject Show(string message, float secondsAutoClose, DlgMsgCallback callback = null)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgMsg", true);
		DlgMsg dlg = go.GetComponent<DlgMsg> ();
		dlg.Init (message, secondsAutoClose, callback);
		return go;
	}
}
