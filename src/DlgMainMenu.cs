/*
 * Main menu with two pages on a horizontal scroll view, 720 units apart, each tied to a toggle
 * tab. When a drag ends, or the view stops away from the active tab's page, OnScrollFinish snaps
 * to the nearer page and switches on that tab. Choosing a tab scrolls the view to its page.
 * Buttons are dispatched by the number after the first three characters of their name; each case
 * opens a dialog, checks an unlock condition first, or sends a request to the server.
 */
using UnityEngine;
using System;
using PokeMon;
using LitJson;

public class DlgMainMenu : MonoBehaviour
{
    public UIButton btnBack;
    public UIToggle[] tabs;
    public UIButton[] btns;
    public UIScrollView scroll;
	// Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        scroll.onDragFinished += new UIScrollView.OnDragNotification(OnScrollFinish);
        scroll.onStoppedMoving += new UIScrollView.OnDragNotification(OnScrollStop);
        foreach (UIToggle t in tabs)
        {
            t.onChange.Add(new EventDelegate(OnTabChange));
        }
        foreach (UIButton btn in btns)
        {
            btn.onClick.Add(new EventDelegate(OnBtnTap));
        }
	}

    void OnScrollStop()
    {
        float targetPos = 0.0f;
        // Tab 0's page rests at x 0 and tab 1's at x -720.
        if (tabs[0].value)
        {
            targetPos = 0.0f;
        }
        else
        {
            targetPos = -720.0f;
        }
        // A stop more than 10 units off the active page means the view rests between pages, so it
        // snaps; anything closer is left alone.
        if (Mathf.Abs(scroll.transform.localPosition.x - targetPos) > 10.0f)
        {
            OnScrollFinish();
        }
    }
    void OnScrollFinish()
    {
        Debug.Log("ScrollFinish");
        Debug.Log("moveamount=" + scroll.momentumAmount);
        // The threshold -360 is the midpoint between pages. At x -500 the view snaps to page 1
        // with amount 220/720/scrollWheelFactor; at x -200 it snaps to page 0 with amount
        // -200/720/scrollWheelFactor.
        if (scroll.transform.localPosition.x < -360.0f)
        {
            scroll.Scroll((720.0f + scroll.transform.localPosition.x) / 720.0f / scroll.scrollWheelFactor);
            tabs[1].value = true;
        }
        else
        {
            scroll.Scroll(scroll.transform.localPosition.x / 720.0f / scroll.scrollWheelFactor);
            tabs[0].value = true;
        }
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnBtnTap()
    {
        Debug.Log(UIButton.current.name);
        // While the main role is locked by a script, any button just closes the menu.
        if (WorldProxy.instance.mainRole.lockByScript > 0)
        {
            Destroy(this.gameObject);
            return;
        }
        // A name such as "btn4" parses to 4; a suffix that isn't a number throws. Numbers without
        // a case do nothing.
        int tap = Convert.ToInt32(UIButton.current.name.Substring(3));
        switch (tap)
        {
            case 0:
                DlgPetsInBag.Show();
                break;
            case 1:
                // The handbook opens only when quest 25's state is at least 5. Item 231016 gates
                // the world map the same way in case 6.
                if (WorldProxy.instance.mainRole.questMgr.GetQuestState(25) >= 5)
                {
                    DlgHandbook.Show();
                }
                else
                {
                    DlgMsg.Show("我还没有获得图鉴，所以现在还没有办法查看", 5f, null);
                }
                break;
            case 2:
                DlgItems.Show(0);
                break;
            case 3:
                DlgSelfInfo.Show();
                break;
            case 4:
                DlgLog.Show();
                break;
            case 5:
                DlgFriend.Show();
                break;
            case 6:
                if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(231016) > 0)
                {
                    DlgWorld.Show(null);
                }
                else
                {
                    DlgMsg.Show("我还没有获得地图，所以现在还没有办法查看", 5f, null);
                }
                break;
            case 7:
                // PVP
                {
                    // The PVP, top-up and author buttons only send os and pt to the server and
                    // open nothing here.
                    JsonData json = new JsonData();
                    json["os"] = ResMgr.cs.os;
                    json["pt"] = GameStart.pt;
                    WorldProxy.instance.SendDataToServer("OnBtnPvp", json);
                }
                break;
            case 8:
                // 充值
                {
                    JsonData json = new JsonData();
                    json["os"] = ResMgr.cs.os;
                    json["pt"] = GameStart.pt;
                    WorldProxy.instance.SendDataToServer("OnBtnIap", json);
                }
                break;
            case 9:
                DlgSetting.Show();
                break;
            case 10:
                // 作者信息
                {
                    JsonData json = new JsonData();
                    json["os"] = ResMgr.cs.os;
                    json["pt"] = GameStart.pt;
                    WorldProxy.instance.SendDataToServer("OnBtnAuthor", json);
                }
                break;
            case 11:
                // 鸣谢玩家
                {
                    DlgThankPlayer.Show();
                }
                break;
            case 19:
                DlgGmCmd.Show();
                break;
        }
    }

    void OnTabChange()
    {
        // Only the tab being switched on acts, because the tab being switched off also raises
        // onChange.
        if (UIToggle.current.value)
        {
            int tab = Convert.ToInt32(UIToggle.current.name.Substring(3));
            // The scroll is skipped only when tab 0 is chosen and the view already sits at x 0.
            // Tab 1 always scrolls by (720 + x)/720/scrollWheelFactor, which is zero when x is
            // already -720.
            if (tab != 0 || scroll.transform.localPosition.x != 0.0f)
                scroll.Scroll(tab == 0 ? scroll.transform.localPosition.x / 720.0f / scroll.scrollWheelFactor : (720.0f + scroll.transform.localPosition.x) / 720.0f / scroll.scrollWheelFactor);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMainMenu");
    }
}
