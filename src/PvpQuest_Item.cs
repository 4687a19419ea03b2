/*
 * Shows one PvP quest card, or a countdown to the next quest when the card holds none. Create sets
 * the quest right after instantiation, before Start runs, so the single Refresh in Start sees it.
 * The card is not redrawn afterwards, which is why Complete and Refresh hide their own buttons
 * after sending a request. A quest can be changed once per day, checked against the role's
 * PvpRefreshQuest counter.
 */
using UnityEngine;
using PokeMon;

public class PvpQuest_Item : MonoBehaviour
{
    public UILabel labQuestType;
    public GameObject goInProgress;
    public GameObject goNext;
    public UILabel labQuestContent;
    public UILabel labProg;
    public UIProgressBar barProg;
    public UISprite[] sprAward;
    public UILabel[] labAward;
    public UIButton btnRefresh;
    public UISprite sprBg;
    public UILabel labNextTime;
    public UIButton btnComplete;

    /// <summary>
    /// Null means there is no active quest; only Create sets this field.
    /// </summary>
    private PvpQuest myQuest;
    // Use this for initialization
    void Start()
    {
        btnRefresh.onClick.Add(new EventDelegate(OnBtnRefresh));
        btnComplete.onClick.Add(new EventDelegate(OnBtnComplete));

        Refresh();
    }

    private void OnBtnComplete()
    {
        WorldProxy.instance.SendDataToServer("PvpQuest_Complete", "qid", myQuest.id);
        // The button is hidden right after sending so it cannot be tapped again while the card
        // stays as drawn.
        btnComplete.gameObject.SetActive(false);
    }

    private void OnBtnRefresh()
    {
        // A counter of zero means no quest was changed today; the server request waits for the
        // confirm dialog.
        if (WorldProxy.instance.mainRole.today.GetTimes("PvpRefreshQuest") == 0)
        {
            DlgConfirm.Show(StrInfo.GetFormatVal("每天只能更换一次任务，确定要更换这个任务吗？"), OnConfirmRefresh);
        }
        else
        {
            DlgTips.Show(StrInfo.GetFormatVal("今天已经刷新过任务了。"));
            // The button is hidden once the daily change is known to be used.
            btnRefresh.gameObject.SetActive(false);
        }
    }

    private void OnConfirmRefresh(object param, int resp)
    {
        // Any response other than yes leaves the quest unchanged.
        if (resp == (int)DlgConfirm.Resp.yes)
        {
            WorldProxy.instance.SendDataToServer("PvpQuest_Refresh", "qid", myQuest.id);
            btnRefresh.gameObject.SetActive(false);
        }
    }

    private void Refresh()
    {
        if (myQuest == null)
        {
            btnComplete.gameObject.SetActive(false);
            btnRefresh.gameObject.SetActive(false);
            goInProgress.SetActive(false);
            goNext.SetActive(true);
            // The countdown is the NextPvpQuest property minus the current timestamp, formatted by
            // Seconds2String.
            labNextTime.text = PokeMon.Timer.Seconds2String(WorldProxy.instance.mainRole.propMgr.GetPropInt("NextPvpQuest") - PokeMon.Timer.TimestampNow(), 2);
        }
        else
        {
            btnComplete.gameObject.SetActive(myQuest.IsDone());
            goInProgress.SetActive(true);
            goNext.SetActive(false);
            btnRefresh.gameObject.SetActive(WorldProxy.instance.mainRole.today.GetTimes("PvpRefreshQuest") == 0);
            // The description is a format string whose {0} is the target, and progress reads
            // dt/target, e.g. 3 of 5 gives "3/5" and a 0.6 bar.
            labQuestContent.text = string.Format(myQuest.info.GetDesc(), myQuest.info.target);
            this.labProg.text = myQuest.dt + "/" + myQuest.info.target;
            this.barProg.value = (float)myQuest.dt / (float)myQuest.info.target;
            // Awards are packed from slot 0 in the order tz, bp, score, skipping zero amounts. tz
            // 0, bp 5 and score 10 put the stone in slot 0 and the score icon in slot 1, and slots
            // after the last award are left untouched.
            int idx = 0;
            if (myQuest.info.tz_cnt > 0)
            {
                string[] colorNames = new string[] { "whit_d", "yellow_d", "purple_d", "rainbow_d" };
                // tz_color selects one of four colour sprites, so it must be 0 to 3.
                this.sprAward[idx].spriteName = colorNames[myQuest.info.tz_color]; ;
                this.sprAward[idx].width = 44;
                this.sprAward[idx].height = 36;
                this.labAward[idx].text = myQuest.info.tz_cnt.ToString();
                idx++;
            }
            if (myQuest.info.bp > 0)
            {
                this.sprAward[idx].spriteName = "battle_chest_stone";
                this.sprAward[idx].width = 43;
                this.sprAward[idx].height = 38;
                this.labAward[idx].text = myQuest.info.bp.ToString();
                idx++;
            }
            if (myQuest.info.score > 0)
            {
                this.sprAward[idx].spriteName = "battle_task_icon";
                sprAward[idx].width = 40;
                sprAward[idx].height = 40;
                this.labAward[idx].text = myQuest.info.score.ToString();
                idx++;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static PvpQuest_Item Create(Transform t, PvpQuest q)
    {
        GameObject o = Instantiate(Resources.Load("Dlg/prefab/PvpQuest_Item")) as GameObject;
        o.transform.parent = t;
        o.transform.localScale = Vector3.one;
        // y uses childCount before reparenting, so the first item sits at 0 and each next one 300
        // lower.
        o.transform.localPosition = new Vector3(0, -300 * t.childCount);
        PvpQuest_Item item = o.GetComponent<PvpQuest_Item>();
        item.myQuest = q;
        return item;
    }
}
