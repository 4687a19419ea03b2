/*
 * Modal text prompt. Show sets the message, callback and an optional parameter, and OK, submit or
 * Cancel passes that parameter and the trimmed text to the callback.
 */
using UnityEngine;

public delegate void InputDlgCallback( object param, string retVal );

public class DlgInput : MonoBehaviour
{
	public UIButton btnOK;
	public UIButton btnCancel;
	public UIInput inputCmd;
	public UILabel labMsg;

	InputDlgCallback funcCallback;
	object param;
	string inputVal = string.Empty;

	void Start () 
	{
		inputCmd.onSubmit.Add( new EventDelegate( OnBtnOK ) );
		inputCmd.isSelected = true;

		btnOK.onClick.Add( new EventDelegate( OnBtnOK ) );
		btnCancel.onClick.Add( new EventDelegate( OnBtnCancel ) );
	}

	void Update()
	{
		
	}

	void OnBtnCancel()
	{
		// Cancel reports an empty string even if text was typed.
		inputVal = string.Empty;
		// Destroy is deferred to the end of the frame, so the callback still runs on a live
		// object.
		GameObject.Destroy( gameObject );
		DoCallback();
	}

	void DoCallback()
	{
		funcCallback( param, inputVal );
	}

	void OnBtnOK()
	{
		inputVal = inputCmd.value.Trim();
		GameObject.Destroy( gameObject );
		DoCallback();
	}

	public static void Show( string msg, InputDlgCallback callback, object callbackParam = null )
	{
		GameObject dlg = DlgUtil.ShowDlg( "Dlg/DlgInput", true );
		DlgInput script = dlg.GetComponent<DlgInput>();
		script.funcCallback = callback;
		script.labMsg.text = msg;
		script.param = callbackParam;
	}
}
