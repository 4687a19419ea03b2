using UnityEngine;
using PokeMon;

public class DonateItem : MonoBehaviour {

    public UILabel lab;
    public UIButton btn;

    IapInfo myInfo;

	// Use this for initialization
	void Start () {
        btn.onClick.Add(new EventDelegate(OnBtnTap));
	}

    /// <summary>
    /// myInfo is only set by SetItem, which must run before a tap.
    /// </summary>
    void OnBtnTap() {
        WorldProxy.instance.SendDataToServer("OnTapIap","iap",myInfo.id);
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void SetItem(DlgDonate cs,IapInfo info) {
        myInfo = info;
        lab.text = myInfo.GetName();
    }
}
