/*
 * Waiting popup that closes on the FightStart event, on its OK button, or when an optional
 * countdown reaches zero. The button and the timeout both run the caller's callback; FightStart
 * closes it without the callback.
 */
using UnityEngine;
using PokeMon;

public class DlgWaitPvp : MonitorBase
{
    public UIButton btnOK = null;
    public UILabel labelMsg = null;
    public UILabel labLifeTime = null;

    DelegateNoParam callback = null;

    /// <summary>
    /// Update counts down only when this is at most 999, so Init with a larger value shows no
    /// countdown.
    /// </summary>
    float lifeTime = 1000;

    // Use this for initialization
    void Start()
    {
        MonitorEvent("FightStart");
        btnOK.onClick.Add(new EventDelegate(this.OnBtnOK));
    }

    void OnFightStart()
    {
        Destroy(this.gameObject);
    }

    void OnBtnOK()
    {
        Destroy(this.gameObject);
        // Destroy is deferred, so the callback still runs in this frame.
        if (callback != null) callback();
    }

    // Update is called once per frame
    void Update()
    {
        if (lifeTime <= 999)
        {
            lifeTime -= Time.deltaTime;
            if (lifeTime < 0)
            {
                OnBtnOK();
            }
            else
            {
                // Convert.ToInt32 rounds to the nearest integer, e.g. 2.6 shows "3".
                labLifeTime.text = System.Convert.ToInt32(lifeTime).ToString();
            }
        }
    }

    void Init(string message, float seconds, DelegateNoParam func)
    {
        labelMsg.text = message;
        lifeTime = seconds;
        callback = func;
    }


    public static GameObject Show(string message, float secondsAutoClose, DelegateNoParam callback)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgWaitPvp");
        go.GetComponent<DlgWaitPvp>().Init(message, secondsAutoClose, callback);
        return go;
    }
}
