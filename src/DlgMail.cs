/*
 * Mail dialog. The static Show opens the prefab through DlgUtil.ShowDlg, and Start hooks the back
 * button and the get button to their handlers.
 */
using UnityEngine;
using PokeMon;

public class DlgMail : MonoBehaviour
{
    public UILabel labMailCnt;
    public UILabel labTitle;
    public UILabel labRemainTime;
    public UILabel labBtnGet;
    public UIButton btnGet;
    public UILabel labItemName;
    public UISprite sprIcon;
    public UILabel labItemCnt;
    public UILabel labContent;

    public UIScrollView listMail;
    public UIButton btnBack;

    Mail curMail;

	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnGet.onClick.Add(new EventDelegate(OnBtnGet));
	}

    void OnBtnBack()
    {
        // Closing only destroys this dialog object and plays no sound.
        Destroy(this.gameObject);
    }

    void OnBtnGet()
    {

    }
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMail");
    }
}
