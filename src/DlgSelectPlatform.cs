/*
 * Shows a set of platform buttons; tapping any of them stores that button's GameObject name in
 * GameStart.pt and closes the dialog.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgSelectPlatform : MonoBehaviour
{
    public UIButton[] btns;

    private void Start()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].onClick.Add(new EventDelegate(OnPlatformBtnTap));
        }
    }

    private void OnPlatformBtnTap()
    {
        // UIButton.current identifies which button fired, so one handler serves every button.
        GameStart.pt = UIButton.current.name;
        Object.Destroy(base.gameObject);
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSelectPlatform");
    }
}
