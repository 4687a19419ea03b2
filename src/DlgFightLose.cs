using UnityEngine;

// 战斗失败时的消息界面
public class DlgFightLose : MonoBehaviour {

  public UILabel labMsg;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

  static public void Show(string msg)
  {
    GameObject obj = DlgUtil.ShowDlg("Dlg/Fight/dlgfightLose", false);
    obj.GetComponent<DlgFightLose>().labMsg.text = msg;
    // Removes itself 4 seconds after showing. There is no button to close it.
    Destroy(obj, 4.0f);
  }
}
