/*
 * Shows the black transition effect, which opens the fight panel 1.5 seconds after it starts and
 * is destroyed after two seconds.
 */
using UnityEngine;

public class SE_BlackToFight : MonoBehaviour
{
    void Start()
    {
        Invoke("ShowFight", 1.5f);
    }

    // Update is called once per frame
    void Update()
    {

    }
    void ShowFight()
    {
        DlgUtil.ShowDlg("PanelFight", true);
    }
    public static void DoEffect()
    {
        GameObject go = DlgUtil.ShowDlg("Se/SE_BlackToFight", true);
        Destroy(go, 2);
    }
}
