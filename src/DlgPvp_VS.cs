/*
 * Shows a four-second versus screen for a fight. The watched side's portrait and name fill the
 * first container and label, and the opponent's fill the second, with the opponent's portrait
 * flipped by a negative x scale. Destroying the dialog opens PanelFight.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvp_VS : MonoBehaviour
{
    public UISprite sprBg;

    public GameObject[] container;

    public GameObject[] balls0;

    public GameObject[] balls1;

    public UILabel[] labName;

    private FightProxy fight;

    private void Start()
    {
        RoleLihuiInDlg rlSelf = RoleLihuiInDlg.Create(container[0].transform, 0.64f * Vector3.one, Vector3.zero);
        rlSelf.SetAlpha(0.7f);
        StartCoroutine(rlSelf.RefreshRoleLihui(fight.personList[fight.monitorFightSide].lihui));
        RoleLihuiInDlg rlEnemy = RoleLihuiInDlg.Create(container[1].transform, new Vector3(-0.64f, 0.64f), Vector3.zero);
        rlEnemy.SetAlpha(0.7f);
        // Using 1 minus monitorFightSide as the opponent index relies on the two sides being
        // numbered 0 and 1.
        StartCoroutine(rlEnemy.RefreshRoleLihui(fight.personList[1 - fight.monitorFightSide].lihui));
        labName[0].text = fight.personList[fight.monitorFightSide].id.name;
        labName[1].text = fight.personList[1 - fight.monitorFightSide].id.name;
        // Only the ball whose index equals the team size is hidden: with 4 pets that is balls0[4],
        // and a full team of six hides none.
        if (fight.fighters[fight.monitorFightSide].team.pets.Count < 6)
        {
            balls0[fight.fighters[fight.monitorFightSide].team.pets.Count].SetActive(false);
        }
        if (fight.fighters[1 - fight.monitorFightSide].team.pets.Count < 6)
        {
            balls1[fight.fighters[1 - fight.monitorFightSide].team.pets.Count].SetActive(false);
        }
        Object.Destroy(base.gameObject, 4f);
    }

    private void OnDestroy()
    {
        DlgUtil.ShowDlg("PanelFight");
    }

    private void Update()
    {
    }

    public static void Show(FightProxy fight)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_VS");
        go.GetComponent<DlgPvp_VS>().fight = fight;
    }
}
