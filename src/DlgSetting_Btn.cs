/*
 * One DlgSetting option button: SetOpt stores the parent dialog and option index, and a tap calls
 * the parent's OnTapBtn with that index.
 */
using UnityEngine;
using PokeMon;

public class DlgSetting_Btn : MonoBehaviour
{
    public UILabel labBtn;
    private DlgSetting dlgParent;
    private int myOpt;

    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBtnTap));
    }

    void OnBtnTap()
    {
        dlgParent.OnTapBtn(myOpt);
    }

    void Update()
    {

    }

    public void SetOpt(DlgSetting dlg, int opt,string lab,Color cr)
    {
        dlgParent = dlg;
        myOpt = opt;
        labBtn.text = StrInfo.GetVal(lab);
    }
}
