/*
 * Shows a detail dialog for one arena. Show creates the dialog and stores the ArenaInfo, and
 * Start, which Unity runs on a later frame, reads it to fill the name, bp, box counts and a grid
 * of unlockable cookie icons. The arena must therefore be assigned before Start runs.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpArenaDetail : MonoBehaviour
{
    public UILabel labName;

    public UILabel[] labCnt;

    public UILabel labBp;

    public GameObject box7;

    public UIButton btnClose;

    public UIScrollView listView;

    public GameObject goUnlock;

    private ArenaInfo myArena;

    private void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        // Arena 5 is treated as the top one: box7 appears only there, while the unlock panel
        // appears only below it.
        box7.SetActive(myArena.arena == 5);
        labName.text = myArena.GetName();
        goUnlock.SetActive(myArena.arena < 5);
        labBp.text = myArena.bp.ToString();
        // labCnt and boxId are indexed together, so boxId needs at least as many entries as there
        // are labels; an id of zero or less blanks its label.
        for (int i = 0; i < labCnt.Length; i++)
        {
            if (myArena.boxId[i] > 0)
            {
                PvpBoxInfo info = PvpBoxInfo.GetInfo(myArena.boxId[i]);
                labCnt[i].text = info.tz_total.ToString();
            }
            else
            {
                labCnt[i].text = string.Empty;
            }
        }
        GameObject original = Resources.Load(string.Empty) as GameObject;
        for (int idx = 0; idx < myArena.unlockCookies.Count; idx++)
        {
            CookieInfo cInfo = myArena.unlockCookies[idx];
            TieZhiInBox box = TieZhiInBox.Create(listView.transform, cInfo.id);
            // Icons are placed six per row, 100 units apart: idx 7 is column 1 of row 1, so x =
            // -250 + 100 = -150 and y = 100 - 100 = 0.
            box.transform.localPosition = new Vector3(-250 + 100 * (idx % 6), 100 - 100 * (idx / 6));
            box.sprFrame.width = 100;
            box.sprFrame.height = 100;
            box.sprTieZhi.width = 80;
            box.sprTieZhi.height = 80;
        }
    }

    private void OnBtnClose()
    {
        Object.Destroy(base.gameObject);
    }

    private void Update()
    {
    }

    public static void Show(ArenaInfo arenaInfo)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvpArenaDetail");
        go.GetComponent<DlgPvpArenaDetail>().myArena = arenaInfo;
    }
}
