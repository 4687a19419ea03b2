/*
 * Pops up a small menu for another role. Show loads the Dlg/MenuForRole prefab, stores the role's
 * ID and places the content at the last UI event position. Each button closes the popup by
 * destroying it, and Whisper also opens a whisper to the role's serial in DlgChat.
 */
using UnityEngine;
using System;
using PokeMon;

#region main

public class UIMenuForRole : MonoBehaviour {
	public UILabel who;
	public UIButton btnWhisper;
	public UIButton btnAddFriend;
	public UIButton btnIgnore;
	public UIButton btnBgClose;
	public GameObject goCont;

	private EntityIdData ownerId;

	// Use this for initialization
	void Start () {
		btnBgClose.onClick.Add(new EventDelegate(OnBgClose));
		btnAddFriend.onClick.Add(new EventDelegate(OnBtnAddFriend));
		btnIgnore.onClick.Add(new EventDelegate(OnBtnIgnore));
		btnWhisper.onClick.Add(new EventDelegate(OnBtnWhisper));
	}

	void OnBgClose() {
		Destroy(gameObject);
	}

	void OnBtnWhisper() {
		Debug.Log("Whisper");
		OnBgClose();
		DlgChat.cs.WhisperTo(ownerId.serial);
	}

	void OnBtnAddFriend() {
		Debug.Log("AddFriend");
		OnBgClose();
	}

	void OnBtnIgnore() {
		Debug.Log("ignore");
		OnBgClose();
	}

	void ShowFor(EntityIdData id) {
		ownerId = id;
		who.text = id.name;
		goCont.transform.localPosition = MainRoleCtrl.World2UI(UICamera.lastEventPosition);
	}

	public static void Show(EntityIdData id) {
        try
        {
            // Any exception while loading or setting up the popup is logged with its message and
            // not rethrown.
            GameObject obj = DlgUtil.ShowDlg("Dlg/MenuForRole");
            obj.GetComponent<UIMenuForRole>().ShowFor(id);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
	}


	
	// Update is called once per frame
	void Update () {
		
	}
}
#endregion
