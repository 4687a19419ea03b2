/*
 * Single reusable prompt showing a message and an optional action button. Show reuses the live
 * instance in cs or creates one, then replaces its text and callback. OnDestroy clears cs so the
 * next Show creates a new dialog.
 */
using UnityEngine;
using PokeMon;

public class DlgWhatToDo : MonoBehaviour
{
    public UIButton btnDo = null;
    public UILabel labWhat = null;
    public UILabel labDo = null;

    DelegateNoParam callback = null;

    // Use this for initialization
    void Start()
    {
        // Set only in Start, so Show sees null until the new dialog's first frame.
        cs = this;
        btnDo.onClick.Add(new EventDelegate(this.OnBtnDo));
    }

    void OnBtnDo()
    {
        if (callback != null) callback();
    }

    void OnDestroy()
    {
        if (cs == this)
            cs = null;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void SetWhatToDo(string what, string toDo)
    {
        labWhat.text = what;
        // An empty or null action text hides the button.
        if (string.IsNullOrEmpty(toDo))
        {
            btnDo.gameObject.SetActive(false);
        }
        else
        {
            btnDo.gameObject.SetActive(true);
            labDo.text = toDo;
        }
    }

    static public DlgWhatToDo cs = null;
    static public DlgWhatToDo Show(string what, string toDo, DelegateNoParam callback)
    {
        DlgWhatToDo script = cs;
        if (cs == null)
        {
            var go = DlgUtil.ShowDlg("Dlg/DlgWhatToDo");
            script = go.GetComponent<DlgWhatToDo>();
        }

        script.SetWhatToDo(what, toDo);
        // Each Show replaces the callback held by the reused dialog.
        script.callback = callback;

        return script;
    }
}
