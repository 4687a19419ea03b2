/*
 * Shows one battle message at a time: Show destroys any message still tracked in lastObj, opens
 * the dialog, records it in lastObj, then gives it the text and a lifetime. Update counts that
 * lifetime down each frame and destroys the dialog when it runs out.
 */
using UnityEngine;

// 战斗消息界面
public class DlgFightMsg : MonoBehaviour {
  public UILabel labMsg;

  public UIButton btnBg;

  float lifeDuration = 1.5f;

  static GameObject lastObj = null;

	// Use this for initialization
	void Start () {
    btnBg.onClick.Add(new EventDelegate(OnBtnBg));
    btnBg.GetComponent<Collider2D>().enabled = false;
	}

  void OnBtnBg()
  {
  }
	
	// Update is called once per frame
	void Update () {
    // Counts down only while positive, so the dialog is destroyed once when the time crosses zero.
    if (lifeDuration > 0)
    {
      lifeDuration -= Time.deltaTime;
      if (lifeDuration <= 0)
      {
        Destroy(this.gameObject);
      }
    }
	}

  void OnDestroy()
  {
    if (lastObj == this)
      lastObj = null;
  }

  void ShowMsg(string msg, float duration)
  {
    // A zero or negative duration falls back to 1.5 seconds, so Show(msg, 0) stays up for 1.5 s.
    if (duration <= 0) {
      lifeDuration = 1.5f;
    }
    else {
      lifeDuration = duration;
    }
    // Turns each literal backslash-n in the text into a real line break, so "A\nB" written with a
    // backslash shows on two lines.
    labMsg.text = msg.Replace("\\n", "\n");
  }

  // 显示战斗消息
  static public GameObject Show(string msg, float duration)
  {
    // 每次战斗消息界面只能显示一个 所以再次显示时 需要将之前显示的消除
    if (lastObj != null)
    {
      Destroy(lastObj);
    }
    GameObject dlg = DlgUtil.ShowDlg("Dlg/Fight/DlgFightMsg", false);
    lastObj = dlg;
    dlg.GetComponent<DlgFightMsg>().ShowMsg(msg, duration);
    return dlg;
  }
}
