/*
 * Keeps at most one busy overlay per registered instance: Show returns while cs is set, and the
 * instance clears cs when destroyed so a later Show can create a new one.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgBusy : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (cs == null)
        {
            cs = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
      
    }
    static DlgBusy cs = null;

    void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
    }

    public static void Show()
    {
        if (cs != null)
        {
            return;
        }

        GameObject obj = DlgUtil.ShowDlg("Dlg/DlgBusy", false);
        obj.name = "DlgBusy";
    }
    
    public static void Hide()
    {
        DlgUtil.HideDlg("DlgBusy");
    }
}
