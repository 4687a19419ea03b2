/*
 * Shows one button, hidden at start, that asks the main role to cast skill 148; other code shows
 * or hides it through the static cs and EnableBtnDark.
 */
using UnityEngine;
using PokeMon;

public class UIMapDark : MonitorBase{
	public static UIMapDark cs = null;
	public UIButton btnDark;
	// Use this for initialization
	void Start () {
		cs = this;
		btnDark.onClick.Add(new EventDelegate(OnBtnDark));
		EnableBtnDark(false);
	}

	public void EnableBtnDark(bool bEnable) {
		btnDark.gameObject.SetActive(bEnable);
	}

	void OnBtnDark() {
		MainRoleCtrl.cs.WantCastSkill(148);
	}
}
