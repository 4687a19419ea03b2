/*
 * Shows one PvP activity card and sends taps to either its info dialog or its progress dialog.
 * SetActivity stores the static activity info and calls Refresh. Refresh reads the role's data for
 * that activity and switches the card between not-started, ended and running layouts. Create
 * stacks cards down their parent.
 */
using UnityEngine;
using PokeMon;
using System;
public class PrefabPvpActivity : MonoBehaviour
{
	public UITexture texBg;

	public UILabel labTitle;
	public UILabel labDesc;
	public UILabel labTime;
	public GameObject goCost;
	public UILabel lab1free;
	public UILabel labNeed;
	public GameObject goDone;
	public GameObject goProg;
	public UILabel labWinTimes;
	public GameObject[] sprX;
	private PvpActivityInfo myInfo;
	private RoleActivityData myData;
	// Use this for initialization
	void Start ()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	private void OnTap()
	{
		// The info dialog opens while the activity has not begun, when dt is 0, or after three or
		// more losses on an activity that has a cost; otherwise the progress dialog opens.
		if (myData.GetBeginTime() > DateTime.Now || myData.dt == 0 || (myData.lose >= 3 && myInfo.cost > 0))
		{
			DlgPvp_ActivityInfo.Show(myInfo.id);
		}
		else
		{
			DlgPvp_ActivityProg.Show(myInfo.id);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetActivity(PvpActivityInfo info)
	{
		myInfo = info;
		Refresh();
	}

	public void Refresh()
	{
		myData = WorldProxy.instance.mainRole.GetActivityData(myInfo.id);
		// The background texture loads in a coroutine, so it may appear after the labels.
		StartCoroutine(ResMgr.cs.SetActivityTexture(texBg, myInfo.res[1]));
		labTitle.text = myInfo.GetName();
		labDesc.text = myInfo.GetDesc();
		// Not started: only the countdown to the start shows, and the cost, done and progress
		// panels are hidden.
		if (myData.GetBeginTime() > DateTime.Now)
		{
			labTime.text = StrInfo.GetFormatVal("离开始还有：") + myData.Time2Begin();
			goCost.SetActive(false);
			goDone.SetActive(false);
			goProg.SetActive(false);
		}
		else if (myData.GetEndTime() < DateTime.Now)
		{
			// Ended: progress is hidden and the done mark shows only if everything was completed;
			// goCost keeps its previous state.
			labTime.text = StrInfo.GetFormatVal("已经结束");
			goProg.SetActive(false);
			goDone.SetActive(myData.AllDone());
			lab1free.enabled = myData.resetTimes == 0;
		}
		else
		{
			labTime.text = StrInfo.GetFormatVal("离结束还有：") + myData.Time2End();
			// Running with dt 0 shows the cost panel instead of progress; once AllDone is true,
			// both are hidden.
			if (myData.dt == 0)
			{
				goProg.SetActive(false);
				goCost.SetActive(true);
			}
			else
			{
				goProg.SetActive(true);
				goCost.SetActive(false);
				if (myData.AllDone())
				{
					goProg.SetActive(false);
					goCost.SetActive(false);
				}
			}
			goDone.SetActive(myData.AllDone());
			lab1free.enabled = myData.resetTimes == 0;
			labWinTimes.text = myData.win.ToString();
			// Free activities use a 160-wide progress bar, centre the win count and hide the
			// parent of the loss marks; activities with a cost shift the count left to x -80.
			if (myInfo.cost == 0)
			{
				goProg.GetComponent<UISprite>().width = 160;
				this.labWinTimes.transform.localPosition = new Vector3(0, 12);
				this.sprX[0].transform.parent.gameObject.SetActive(false);
			}
			else
			{
				this.labWinTimes.transform.localPosition = new Vector3(-80, 12);
			}
			// The cost label appears after any reset or once losses reach three.
			if (myData.resetTimes > 0 || myData.lose >= 3)
			{
				labNeed.gameObject.SetActive(true);
				labNeed.text = myInfo.cost.ToString();
			}
			else
			{
				labNeed.gameObject.SetActive(false);
			}
			// One mark per loss: lose 2 activates sprX[0] and sprX[1] and hides the rest.
			for (int i = 0; i < this.sprX.Length; i++)
                sprX[i].gameObject.SetActive(i < myData.lose);
}
	}

	public static PrefabPvpActivity Create(Transform tParent)
	{
		GameObject o = UnityEngine.Object.Instantiate(Resources.Load("dlg/prefab/prefabpvpactivity")) as GameObject;
		// The position is computed before reparenting, so the first card sits at y 240 and each
		// later one 380 lower (the second at -140).
		Vector3 v = new Vector3(0, 240 - tParent.childCount * 380);

		o.transform.parent = tParent;
		o.transform.localScale = Vector3.one;
		o.transform.localPosition = v;
		return o.GetComponent<PrefabPvpActivity>();
	}
}
