/*
 * Dialog for picking a skill of the current pet of the fighter at index 0 on the down side. The
 * chosen index and the mega toggle state go to UIFight, and then the dialog closes itself. The
 * static cs lets Hide close whichever instance is live.
 */
using UnityEngine;
using PokeMon;

public class FightSelSkill : MonoBehaviour {

	private PetSkills skills;
	public UISprite sprMegaEvo;
	/// <summary>
	/// Live instance, set in Start and cleared in OnDestroy only if it still points to this one.
	/// </summary>
	static FightSelSkill cs;
	/// <summary>
	/// 1 while the mega toggle is on and 0 otherwise; it is sent along with the chosen skill.
	/// </summary>
	int megaEvo = 0;
	public GameObject content;
	public UIButton btnBack;

	// Use this for initialization
	void Start ()
	{
		cs = this;
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		sprMegaEvo.GetComponent<UIToggle> ().onChange.Add (new EventDelegate (OnTapMega));
	}

	void OnTapMega ()
	{
		megaEvo = UIToggle.current.value ? 1 : 0;
	}

	void OnBtnBack()
	{
		GameObject.Destroy (this.gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}

	void OnDestroy()
	{
		// A newer dialog may have replaced cs already; clearing it here would leave Hide unable to
		// close that one.
		if (cs == this) {
			cs = null;
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void Show(bool bMegaEnable)
	{
		var fight = WorldProxy.instance.curFight;
		var atk = fight.GetDownFighter (0);
		var pet = atk.curPet;
		var go = GameObject.Instantiate (Resources.Load ("Dlg/Prefab/PetSkills")) as GameObject;
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		skills = go.GetComponent<PetSkills> ();
		// OnSelSkill becomes the callback that the skills panel calls with the chosen skill index.
		skills.SetPet (pet, new DelegateIntParam (OnSelSkill), 0, true);
		this.sprMegaEvo.gameObject.SetActive (bMegaEnable);
	}

	void OnSelSkill (int idx)
	{
		// The dialog is destroyed first, and then the selection is forwarded with the mega flag
		// read at that moment.
		OnBtnBack ();
		UIFight.cs.OnSelSkill (idx, megaEvo);
	}

	public static void Show(string megaSwitch)
	{
		var dlg = DlgUtil.ShowDlg ("Dlg/Fight/FightSelSkill", true);
		dlg.transform.parent = FightMonitor.cs.transform;
		// The mega toggle is shown only when megaSwitch equals "MEGA".
		dlg.GetComponent<FightSelSkill> ().Show (megaSwitch == "MEGA");
	}

	public static void Hide()
	{
		if (cs != null) {
			GameObject.Destroy (cs.gameObject);
		}
	}
}
