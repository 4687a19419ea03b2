/*
 * Shows a matchmaking wait screen for one activity. On start it tells the server the search has
 * begun (state 1), circles an icon and shows a random tip. It closes itself when a FightStart
 * event arrives, or when cancel sends state 0. Show sets the activity id right after creation, so
 * it is in place before Start sends it.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpSearch : MonitorBase
{
    public GameObject goSearch;

    public UILabel labTips;

    public UIButton btnCancel;

    public UIButton btnNextTip;

    private int posIdx;

    /// <summary>
    /// Eight unit-circle points 45 degrees apart, running clockwise from the top.
    /// </summary>
    private Vector3[] circlePos = new Vector3[8]
    {
        new Vector3(0f, 1f, 0f),
        new Vector3(0.707f, 0.707f),
        new Vector3(1f, 0f),
        new Vector3(0.707f, -0.707f),
        new Vector3(0f, -1f),
        new Vector3(-0.707f, -0.707f),
        new Vector3(-1f, 0f),
        new Vector3(-0.707f, 0.707f)
    };

    private float circleR = 8f;

    private int myActivityId;

    private void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
        btnNextTip.onClick.Add(new EventDelegate(OnBtnNextTip));
        OnBtnNextTip();
        // Stepping one point every 0.1 s completes a lap of radius circleR in 0.8 s.
        InvokeRepeating("CircleIcon", 0.1f, 0.1f);
        UpdateStateToServer(1);
        MonitorEvent("FightStart");
    }

    private void OnFightStart(WorldEvent oneEvent)
    {
        Object.Destroy(base.gameObject);
    }

    private void UpdateStateToServer(int newState)
    {
        JsonData jsonData = new JsonData();
        jsonData["state"] = newState;
        jsonData["activity"] = myActivityId;
        WorldProxy.instance.SendDataToServer("PvpSearch", jsonData);
    }

    private void OnBtnCancel()
    {
        UpdateStateToServer(0);
        Object.Destroy(base.gameObject);
    }

    private void OnBtnNextTip()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("tips");
        // Splitting on both newline characters and dropping empty entries yields one tip per
        // non-blank line, whichever line-ending style the text uses.
        string[] tips = textAsset.text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
        labTips.text = tips[MyRandom.Rand(tips.Length)];
    }

    private void CircleIcon()
    {
        goSearch.transform.localPosition = circleR * circlePos[posIdx];
        if (++posIdx >= circlePos.Length)
        {
            posIdx = 0;
        }
    }

    private void Update()
    {
    }

    private void SetActivityId(int aId)
    {
        myActivityId = aId;
    }

    public static void Show(int activityId)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvpSearch");
        go.GetComponent<DlgPvpSearch>().SetActivityId(activityId);
    }
}
