using UnityEngine;
using PokeMon;
using System.Collections.Generic;

/// <summary>
/// The role's reputations, one FameGroupItem header per reputation group; a header opens to the
/// group's FameItem rows.
/// </summary>
public class DlgFame : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listFame;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        // One header per group, in table order, made from the group's first reputation.
        List<string> groups = new List<string>();
        foreach (FameInfo info in InfoMgr<FameInfo>.table.Values)
        {
            if (groups.Contains(info.g[0]))
                continue;
            groups.Add(info.g[0]);
            FameGroupItem.Create(listFame.transform, info);
        }
        listFame.ResetPosition();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgFame");
    }
}
