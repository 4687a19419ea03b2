/*
 * Lists recorded PvP fights for one arena tier at a time, and the left and right buttons cycle
 * through tiers 1 to 5 with wraparound. Records come from WorldProxy's per-tier cache. If a tier's
 * entry is missing or empty, the dialog asks the server and rebuilds when the RecordList event
 * arrives. The static cs points to the open instance while it exists.
 */
using LitJson;
using PokeMon;
using System.Collections;
using UnityEngine;

public class DlgPvp_TV : MonitorBase
{
    public static DlgPvp_TV cs = null;

    public UIScrollView list;

    public UIButton btnClose;

    public UIButton btnBg;

    public UILabel labTitle;

    public UIButton btnLeft;

    public UIButton btnRight;

    public int curArena = 1;

    private Coroutine buildRoutine;

    private void Start()
    {
        cs = this;
        btnBg.onClick.Add(new EventDelegate(OnBtnClose));
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
        btnRight.onClick.Add(new EventDelegate(OnBtnRight));
        MonitorEvent("RecordList");
        ShowRecordList();
    }

    public override void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
        base.OnDestroy();
    }

    private void ShowRecordList()
    {
        // Tier n is titled with arena id n*3, e.g. tier 2 uses arena 6.
        labTitle.text = ArenaInfo.GetInfo(curArena * 3).GetName();
        // Stopping a running build before clearing the children keeps an earlier tier's coroutine
        // from adding items to the new list.
        if (buildRoutine != null)
        {
            StopCoroutine(buildRoutine);
            buildRoutine = null;
        }
        NGUITools.DestroyChildren(list.transform);
        if (!WorldProxy.instance.arenaRecordList.ContainsKey(curArena) || WorldProxy.instance.arenaRecordList[curArena].Count == 0)
        {
            WorldProxy.instance.SendDataToServer("PvpLoadRecord", "arena", curArena);
        }
        else
        {
            OnRecordList();
        }
    }

    private void OnBtnLeft()
    {
        if (curArena > 1)
        {
            curArena--;
        }
        else
        {
            curArena = 5;
        }
        ShowRecordList();
    }

    private void OnBtnRight()
    {
        if (curArena < 5)
        {
            curArena++;
        }
        else
        {
            curArena = 1;
        }
        ShowRecordList();
    }

    /// <summary>
    /// The optional parameter lets this method serve both as the RecordList event handler and as a
    /// direct call.
    /// </summary>
    private void OnRecordList(WorldEvent oneEvent = null)
    {
        if (buildRoutine != null)
        {
            StopCoroutine(buildRoutine);
        }
        buildRoutine = StartCoroutine(BuildRecordList());
    }

    private IEnumerator BuildRecordList()
    {
        yield return null;
        if (WorldProxy.instance.arenaRecordList.ContainsKey(curArena))
        {
            int idx = 0;
            foreach (FightRecord fr in WorldProxy.instance.arenaRecordList[curArena])
            {
                // Items are spaced 328 units downward from y = 280, with one added per frame; the
                // scroll position resets only after all of them are placed.
                FightRecordItem item = FightRecordItem.Create(list.transform, new Vector3(0f, 280 - idx * 328), fr);
                idx++;
                yield return null;
            }
            list.ResetPosition();
        }
    }

    private void OnBtnClose()
    {
        Object.Destroy(base.gameObject);
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgPvp_TV");
    }
}
