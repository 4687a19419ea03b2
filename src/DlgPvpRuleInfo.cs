/*
 * A close-only dialog that fills one label with the localized text stored under the pvp_rule key
 * and destroys itself when the close button is pressed.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpRuleInfo : MonoBehaviour
{
    public UILabel labRule;

    public UIButton btnClose;

    private void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        labRule.text = StrInfo.GetVal("pvp_rule");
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
        DlgUtil.ShowDlg("Dlg/DlgPvpRuleInfo");
    }
}
