/*
 * Shows three daily gift slots that open one after another, each only after a wait since the
 * previous claim. Progress comes from the role's daily counters dg_times (slots claimed) and dg_ts
 * (time of the last claim). Refresh redraws from them at Start and then every second. A tap on the
 * open slot asks the server for the gift, and Create stacks the panel under its parent.
 */
using UnityEngine;
using PokeMon;
using System;

public class PvpQuest_DailyGift : MonoBehaviour {
    public UISprite[] slotBg;
    public UISprite[] slotDone;
    public UILabel[] questScore;
    public UILabel[] timeRemain;

    private RoleToday today;
	void Start () {
        for (int i = 0; i < this.slotBg.Length; i++)
        {
            // Each slot's name is its index, so OnBtnTap can recover which slot was tapped from
            // UIButton.current.
            slotBg[i].name = i.ToString();
            slotBg[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBtnTap));
        }
        Refresh();
        InvokeRepeating("Refresh", 1.0f, 1.0f);
	}

    private void OnBtnTap()
    {
        int idx = Convert.ToInt32(UIButton.current.name);
        today = WorldProxy.instance.mainRole.today;
        int curTimes = today.GetTimes("dg_times");
        int lastTs = today.GetTimes("dg_ts");
        // remain is the time left until dg_ts + 14400, and zero or less means the next slot can
        // open. E.g. dg_ts 1000 and now 15000 give 400 remaining.
        int remain = (lastTs + 14400) - Timer.TimestampNow();
        // Only the next unclaimed slot responds, and only once the wait is over; other taps are
        // ignored, and the counters are not changed here.
        if (idx == curTimes && remain <= 0)
        {
            WorldProxy.instance.SendDataToServer("PvpQuest_GetDailyGift", "idx", idx);
        }
    }

    private void Refresh()
    {
        today = WorldProxy.instance.mainRole.today;
        int curTimes = today.GetTimes("dg_times");
        int lastTs = today.GetTimes("dg_ts");
        int remain = (lastTs + 14400) - Timer.TimestampNow();
        // Three slots are drawn, so slotBg, slotDone, questScore and timeRemain each need at least
        // three entries.
        for (int i = 0; i < 3; i++)
        {
            // With dg_times 1, slot 0 is done, slot 1 is current with a countdown or the open
            // label, and slot 2 is pending with only its score shown.
            if (i < curTimes)
            {
                this.slotBg[i].spriteName = "battle_task_done";
                this.slotDone[i].gameObject.SetActive(true);
                this.questScore[i].gameObject.SetActive(false);
                this.timeRemain[i].gameObject.SetActive(false);
            }
            else if (i == curTimes)
            {
                this.slotDone[i].gameObject.SetActive(false);
                this.questScore[i].gameObject.SetActive(true);
                this.timeRemain[i].gameObject.SetActive(true);
                if (remain <= 0)
                {
                    this.slotBg[i].spriteName = "battle_task_done_accomplish";
                    timeRemain[i].text = StrInfo.GetVal("打开");
                }
                else
                {
                    this.slotBg[i].spriteName = "battle_task_hventdone";
                    timeRemain[i].text = Timer.Seconds2String(remain, 2);
                }
                // Every slot shows the score of PvpQuestInfo 1.
                questScore[i].text = "+" + PvpQuestInfo.GetInfo(1).score;
            }
            else
            {
                this.slotBg[i].spriteName = "battle_task_hventdone";
                this.slotDone[i].gameObject.SetActive(false);
                this.questScore[i].gameObject.SetActive(true);
                questScore[i].text = "+" + PvpQuestInfo.GetInfo(1).score;
                this.timeRemain[i].gameObject.SetActive(false);
            }
            // The slot sprite changes with its state, so each slot is resized to its sprite's
            // native size.
            slotBg[i].MakePixelPerfect();
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public static void Create(Transform tParent)
    {
        GameObject o = Instantiate(Resources.Load("Dlg/prefab/PvpQuest_DailyGift")) as GameObject;
        o.transform.parent = tParent;
        o.transform.localScale = Vector3.one;
        // y is computed before reparenting, so the first child sits at 0 and the next at -300.
        o.transform.localPosition = new Vector3(0, -300 * tParent.childCount);
    }
}
