/*
 * Yes/no dialog that reports the choice as 0 for OK and 1 for Cancel or Escape, then destroys
 * itself. One Show overload passes an OnDlgConfirmReturn that receives every response with the
 * stored param. The other wraps a DelegateObjParam in DefaultCallbackOnReturn, which calls it only
 * on OK.
 */
using PokeMon;
using UnityEngine;

public class DlgConfirm : MonoBehaviour
{
	// The response numbers OnBtnOK/OnBtnCancel pass.
	public enum Resp { yes = 0 }

	// Use this for initialization
	private void Start()
	{
		btnOK.onClick.Add(new EventDelegate(OnBtnOK));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
	}

	private void OnBtnOK()
	{
		// The callback runs before Destroy, while the dialog still exists.
		callbackOnReturn(callbackParam, 0);
		Destroy(gameObject);
	}

	private void OnBtnCancel()
	{
		callbackOnReturn(callbackParam, 1);
		Destroy(gameObject);
	}

	private void Init(string msg, OnDlgConfirmReturn callback, object param)
	{
		labMsg.text = msg;
		this.callbackOnReturn = callback;
		this.callbackParam = param;
	}

	private void Init(string msg, PokeMon.DelegateObjParam callback, object param)
	{
		labMsg.text = msg;
		this.callbackOnReturn = new OnDlgConfirmReturn(this.DefaultCallbackOnReturn);
		this.confirmCallback = callback;
		this.callbackParam = param;
	}

	private void DefaultCallbackOnReturn(object param, int response)
	{
		// Cancel (1) and a null callback both do nothing here.
		if (0 == response && confirmCallback != null)
		{
			confirmCallback(param);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// Escape behaves exactly like the Cancel button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBtnCancel();
		}
	}

	public static void Show(string msg, PokeMon.DelegateObjParam confirmCallback, object param = null)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgConfirm", true);
		DlgConfirm dlg = go.GetComponent<DlgConfirm>();
		dlg.Init(msg, confirmCallback, param);
	}

	public static void Show(string msg, OnDlgConfirmReturn confirmCallback, object param = null)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgConfirm", true);
		DlgConfirm dlg = go.GetComponent<DlgConfirm>();
		dlg.Init(msg, confirmCallback, param);
	}

	public UILabel labMsg;
	public UIButton btnOK;
	public UIButton btnCancel;
	private PokeMon.DelegateObjParam confirmCallback;
	private object callbackParam;
	private OnDlgConfirmReturn callbackOnReturn;
}
