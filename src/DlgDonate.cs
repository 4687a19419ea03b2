using UnityEngine;
using PokeMon;

/// <summary>
/// Lists the purchase packs as donation buttons. Each row (DonateItem) sends its own OnTapIap
/// request when tapped.
/// </summary>
public class DlgDonate : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listItems;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        GameObject prefab = Resources.Load("Dlg/Prefab/DonateItem") as GameObject;
        int idx = 0;
        InfoMgr<IapInfo>.Traversal((IapInfo info) =>
        {
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = listItems.transform;
            go.transform.localScale = Vector3.one;
            // Rows run down 100 units apart from y=0.
            go.transform.localPosition = new Vector3(0, -idx * 100, 0);
            ++idx;
            go.GetComponent<DonateItem>().SetItem(this, info);
        });
        listItems.ResetPosition();
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgDonate");
    }
}
