/*
 * Console for GM commands, which opens only in the editor. A static history lasts across openings,
 * with the newest command at index 0, and Up/Down step curSelCmd through it and copy the entry
 * into the input. OK or submit trims the text, rejects anything of two characters or fewer,
 * records it, sends it to the server as GmCmd and closes the window.
 */
using UnityEngine;
using System.Collections.Generic;

// GM命令界面
public class DlgGmCmd : MonoBehaviour {
  public UIButton btnOK;
  public UIButton btnCancel;

  public UIInput inputCmd;

  static List<string> cmdHistory = new List<string>();

  int curSelCmd = 0;

	// Use this for initialization
	void Start () {
    // Pushed here and popped in OnDestroy, so the pair holds whether the window closes by OK or by
    // Cancel.
    KeyInputMgr.Push(this);
    btnOK.onClick.Add(new EventDelegate(OnBtnOK));
    btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
    inputCmd.onSubmit.Add(new EventDelegate(OnBtnOK));
    SetSelCommand();
	}

  void OnDestroy()
  {
    KeyInputMgr.Pop(this);
  }

  void SetSelCommand()
  {
    // With an empty history the input keeps its text and still gets focus.
    if (curSelCmd < cmdHistory.Count)
    {
      inputCmd.value = cmdHistory[curSelCmd];
    }
    inputCmd.isSelected = true;
  }
	
	// Update is called once per frame
	void Update () {

	}

  void HandlerKeyInput()
  {
    if (Input.GetKeyDown(KeyCode.UpArrow)) // 向上方向键选择上一次的命令
    {
      // Up goes to older entries and stops at the oldest; with 3 entries curSelCmd goes 0, 1, 2,
      // 2.
      if (curSelCmd < cmdHistory.Count - 1)
        curSelCmd++;
      SetSelCommand();
    }
    if (Input.GetKeyDown(KeyCode.DownArrow)) // 向下方向键选择下一次的命令
    {
      if (curSelCmd > 0)
        curSelCmd--;
      SetSelCommand();
    }
  }

  void OnBtnCancel()
  {
    Destroy(this.gameObject);
  }

  void OnBtnOK()
  {
    string cmd = inputCmd.value.Trim();
    // For example, "ab" is logged and dropped, while "abc" is sent.
    if (cmd.Length <= 2)
    {
      Debug.Log("Invalid command.");
      return;
    }
    // Inserted at the front so index 0 is the latest; duplicates are kept.
    cmdHistory.Insert(0, cmd);
    LitJson.JsonData val = new LitJson.JsonData();
    val["cmd"] = cmd;
    PokeMon.WorldProxy.instance.SendDataToServer("GmCmd", val);
    Destroy(this.gameObject);
  }

  // 显示GM命令界面 只能在编辑器下有作用
  static public void Show()
  {
    if (Application.isEditor)
    {
      DlgUtil.ShowDlg("Dlg/DlgGmCmd", true);
    }
  }
}
