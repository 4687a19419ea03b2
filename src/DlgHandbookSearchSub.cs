using UnityEngine;
using PokeMon;

/// <summary>
/// The options of one search criterion as HandbookSearchItemSub rows; tapping one sets it in
/// DlgHandbookSearch and closes.
/// </summary>
public class DlgHandbookSearchSub : MonoBehaviour
{
    public UIButton btnBack;
    public UILabel labTitle;
    public UIScrollView listOpts;

    int myItemIdx;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        labTitle.text = DlgHandbookSearch.searchTitle[myItemIdx];

        string[] opts = DlgHandbookSearch.cs.GetSearchOpts(myItemIdx);
        GameObject prefab = Resources.Load("Dlg/Prefab/HandbookSearchItemSub") as GameObject;
        for (int i = 0; i < opts.Length; i++)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            // Rows are named after their option index.
            go.name = i.ToString();
            go.transform.parent = listOpts.transform;
            go.transform.localScale = Vector3.one;
            // Rows run down 80 units apart from y=0.
            go.transform.localPosition = new Vector3(0, -i * 80, 0);
            go.GetComponent<HandbookSearchItemSub>().SetSearchItemOpts(this, myItemIdx, i);
        }
        listOpts.ResetPosition();
    }

    public void OnTapSubItem(int idx)
    {
        DlgHandbookSearch.cs.SetSearchOpt(myItemIdx, idx);
        Destroy(gameObject);
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show(int itemIdx)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgHandbookSearchSub");
        go.GetComponent<DlgHandbookSearchSub>().myItemIdx = itemIdx;
    }
}
