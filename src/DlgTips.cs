/*
 * Popup with a name and a description that closes on its button or is destroyed 3 seconds after
 * Show.
 */
using UnityEngine;
using PokeMon;

public class DlgTips : MonoBehaviour {

    public UILabel labName = null;
    public UILabel labDesc = null;
    public UIButton btnClose = null;

	// Use this for initialization
	void Start () {
        btnClose.onClick.Add(new EventDelegate(this.OnBtnClose));
	}

    void OnBtnClose()
    {
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}

    void SetTips(string name, string desc)
    {
        // The name is prefixed with a yellow color code in the label.
        labName.text = "[ffff00]" + StrInfo.GetFormatVal(name);
        labDesc.text = StrInfo.GetFormatVal(desc);
    }

    static public void Show(string name, string desc)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgTips");
        go.GetComponent<DlgTips>().SetTips(name, desc);

        Destroy(go, 3.0f);
    }

    static public void Show(string desc)
    {
        DlgTips.Show(string.Empty, desc);
    }
}
