/*
 * One row of the quest log. SetQuest stores the quest and the tap callback, writes the name and
 * progress text, and clears the selection highlight. For quests with an Expire property it also
 * starts a countdown that overwrites the progress label every second. Taps pass this row's
 * GameObject to the owning dialog so it can move the highlight.
 */
using UnityEngine;
using PokeMon;

public class DlgLog_Item : MonoBehaviour {

    public UILabel labItem;
    public UISprite sprItem;
    public UILabel labProg;
    public UISprite sprSel;

    Quest myQuest;
    OnTapQuest callback;

    public delegate void OnTapQuest(PokeMon.Quest q, GameObject item);

	// Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap()
    {
        callback(myQuest, gameObject);
    }

    public void SetSel(bool bSel)
    {
        sprSel.gameObject.SetActive(bSel);
    }

    void RefreshTimeRemain()
    {
        // Negative remaining seconds show the timeout text; zero or more shows the countdown
        // formatted by Timer.Seconds2String.
        int seconds = myQuest.GetRemainSeconds();
        if (seconds < 0)
        {
            labProg.text = StrInfo.GetVal("超时");
        }
        else
        {
            labProg.text = "剩余时间:" + Timer.Seconds2String(seconds, 2);
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetQuest(Quest q, OnTapQuest onTapCallback)
    {
        myQuest = q;
        callback = onTapCallback;
        // The name comes from the QuestInfo lookup by quest id.
        labItem.text = QuestInfo.GetInfo(q.id).GetName();
        labProg.text = q.propMgr.GetProp("Prog");
        sprSel.gameObject.SetActive(false);

        // InvokeRepeating first runs after 0.1 s and then every second, replacing the Prog text
        // set above.
        if (q.propMgr.HasProp("Expire"))
        {
            // 截止时间倒计时
            InvokeRepeating("RefreshTimeRemain", 0.1f, 1.0f);
        }
    }
}
