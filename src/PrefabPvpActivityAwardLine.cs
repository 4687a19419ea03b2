/*
 * Draws one reward marker on a PvP activity progress line for a given number of wins. Create
 * places the marker along a 600-wide span by win count and calls SetAwardIdx. SetAwardIdx hides
 * empty reward slots and hands sprite setup to DlgPvp_ActivityInfo.SetAwardSprites. It swaps in a
 * claimed mark once the role's awardGet reaches this win count. Taps report the win count through
 * callback.
 */
using UnityEngine;
using PokeMon;

public class PrefabPvpActivityAwardLine : MonoBehaviour
{
	public UISprite sprTiezhi;
	public UISprite sprCurrency;
	public UISprite sprItem;
	public GameObject goArrow;
	public UISprite sprLine;
	public UIButton btn;

	/// <summary>
	/// When callback is null, taps do nothing.
	/// </summary>
	public DelegateIntParam callback;
	private int myWin;
	// Use this for initialization
	void Start () {
		btn.onClick.Add(new EventDelegate(OnTap));
	}

	private void OnTap()
	{
		if (callback != null)
		{
			callback(myWin);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetAwardIdx(PvpActivityInfo activity, int win, bool bInProg)
	{
		myWin = win;
		if (bInProg)
		{
			// awards holds two entries per win, counted from win 1, so win 3 reads awards[4]; an
			// empty first entry means there is no reward at this step.
			if (string.IsNullOrEmpty(activity.awards[win * 2 - 2]))
			{
				sprCurrency.gameObject.SetActive(false);
				goArrow.SetActive(false);
			}
			else
			{
				DlgPvp_ActivityInfo.SetAwardSprites(sprTiezhi, activity, win, null, sprCurrency, sprItem, 50);
				RoleActivityData data = WorldProxy.instance.mainRole.GetActivityData(activity.id);
				// A reward already claimed shows the claimed sprite and clears the other two
				// sprites.
				if (data.awardGet >= win)
				{
					sprCurrency.spriteName = "battle_activity_progress_rwin";
					sprTiezhi.spriteName = string.Empty;
					sprItem.spriteName = string.Empty;
				}
			}
		}
		else
		{
			// Outside the progress view the arrow is always hidden, and the currency sprite is
			// moved to x -24.
			goArrow.SetActive(false);
			if (string.IsNullOrEmpty(activity.awards[win * 2 - 2]))
			{
				sprCurrency.gameObject.SetActive(false);
			}
			else
			{
				sprCurrency.transform.localPosition = new Vector3(-24, 0);
				DlgPvp_ActivityInfo.SetAwardSprites(sprTiezhi, activity, win, null, sprCurrency, sprItem, 50);
				RoleActivityData data = WorldProxy.instance.mainRole.GetActivityData(activity.id);
				if (data.awardGet >= win)
				{
					sprCurrency.spriteName = "battle_activity_progress_rwin";
					sprTiezhi.spriteName = string.Empty;
					sprItem.spriteName = string.Empty;
				}
			}
		}
	}

	public static PrefabPvpActivityAwardLine Create(Transform t, PvpActivityInfo activity, int win, bool bInProg)
	{
		GameObject o = Instantiate(Resources.Load("Dlg/Prefab/prefabpvpactivityawardline")) as GameObject;
		o.transform.parent = t;
		o.transform.localScale = Vector3.one;
		// Spacing is integer division and is centred on half of maxWin, which must be nonzero.
		// With maxWin 6 each win takes 100, so win 1 lands at x -200 and win 6 at x 300.
		int iLen = 600 / activity.maxWin;
		o.transform.localPosition = new Vector3(iLen * (win - activity.maxWin / 2), 0, 0);
		PrefabPvpActivityAwardLine line = o.GetComponent<PrefabPvpActivityAwardLine>();
		line.SetAwardIdx(activity, win, bInProg);
		return line;
	}
}
