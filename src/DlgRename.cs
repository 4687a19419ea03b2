/*
 * Asks for text input described by a JSON request and replies on close. OK writes the text into
 * val and sets resp to 1, and cancel sets resp to 0. OnDestroy then sends the JSON to the proto
 * named in the request and calls the optional callback.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgRename : MonoBehaviour
{
    public UILabel labTitle;

    public UIInput input;

    public UIButton btnOK;

    public UIButton btnCancel;

    public DelegateObjParam callback;

    private JsonData json;

    private void Start()
    {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
    }

    private void OnBtnOK()
    {
        json["val"] = input.value;
        json["resp"] = 1;
        Object.Destroy(base.gameObject);
    }

    private void OnBtnCancel()
    {
        json["resp"] = 0;
        Object.Destroy(base.gameObject);
    }

    private void OnDestroy()
    {
        WorldProxy.instance.SendDataToServer((string)json["proto"], json);
        if (callback != null)
        {
            callback(json);
        }
    }

    private void Update()
    {
    }

    private void Init(JsonData jsonIn)
    {
        json = jsonIn;
        labTitle.text = (string)json["t"];
        // A c value of zero or less makes an answer mandatory: cancel is hidden and OK is moved to
        // the horizontal centre.
        if ((int)json["c"] <= 0)
        {
            btnCancel.gameObject.SetActive(false);
            btnOK.gameObject.transform.localPosition = new Vector3(0f, btnOK.transform.localPosition.y, 0f);
        }
    }

    public static void ShowRename(JsonData json, DelegateObjParam callback = null)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgRename");
        go.GetComponent<DlgRename>().Init(json);
        go.GetComponent<DlgRename>().callback = callback;
    }
}
