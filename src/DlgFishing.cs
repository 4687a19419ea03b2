/*
 * Shows a fishing progress bar while the main role has a fishing item. Start sets that item's
 * icon. Update fills the bar over five seconds and wraps it to zero, pauses while a fight exists,
 * and destroys the dialog once fishingWith is no longer positive.
 */
using UnityEngine;

// 钓鱼界面
public class DlgFishing : MonoBehaviour {
  public UIProgressBar bar;
  public UISprite sprFishingTool;

  PokeMon.RoleProxy mainRole;

	// Use this for initialization
	void Start () {
    mainRole = PokeMon.WorldProxy.instance.mainRole;
    if (mainRole.fishingWith > 0)
    {
      sprFishingTool.spriteName = PokeMon.ItemInfo.GetInfo(mainRole.fishingWith).icon;
    }
    bar.value = 0;
	}
	
	// Update is called once per frame
	void Update () {
    if (mainRole.fishingWith > 0)
    {
      if (PokeMon.WorldProxy.instance.curFight == null)
      {
        // Adds a fifth per second, so the bar goes from empty to full in 5 s.
        bar.value += Time.deltaTime / 5.0f;
        if (bar.value >= 1)
        {
          bar.value = 0;
        }
      }
    }
    else
    {
      Destroy(this.gameObject);
    }
	}

  static public void Show()
  {
    if (PokeMon.WorldProxy.instance.mainRole.fishingWith > 0)
    {
      DlgUtil.ShowDlg("Dlg/DlgFishing", true);
    }
  }
}
