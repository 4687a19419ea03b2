/*
 * Region picker for the handbook. Show refuses, with a message, until the FIND_HANDBOOK quest is
 * done. Start adds a HandbookGenItem row for each region with a positive total, plus a global
 * button. Tapping a row parses the tapped button's name as a region id and opens DlgHandbookArea
 * for it.
 */
using UnityEngine;

// 显示图鉴界面
public class DlgHandbook : MonoBehaviour {
  public UIButton btnBack;
  public UIButton btnGlobal; // 全部查看界面
  public UIScrollView listArea; // 地区列表

	// Use this for initialization
	void Start () {
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    btnGlobal.onClick.Add(new EventDelegate(OnBtnGlobal));
    btnGlobal.GetComponent<HandbookGenItem>().SetGlobal();

    GameObject prefab = Resources.Load("Dlg/Prefab/HandbookGenItem") as GameObject;
    int cnt = 0;
    foreach(PokeMon.RegionInfo info in PokeMon.InfoMgr<PokeMon.RegionInfo>.table.Values)
    {
      // Empty regions take no slot because cnt advances only for rows that are placed, so the
      // third row placed sits at y 84 (256 − 2×86).
      if (info.total <= 0) continue;
      GameObject row = GameObject.Instantiate(prefab) as GameObject;
      row.transform.parent = listArea.transform;
      row.transform.localScale = Vector3.one;
      row.transform.localPosition = new Vector3(0, 256 - cnt*86, 0);
      cnt++;
      row.GetComponent<HandbookGenItem>().SetRegion(info);
      row.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapArea));
    }
	}

  void OnBtnBack()
  {
    Destroy(this.gameObject);
    ResMgr.PlaySndForCond("关闭界面");
  }

  void OnBtnGlobal() // 查看全部界面
  {
    DlgHandbookGlobal.Show();
  }

  void OnTapArea()
  {
    string name = UIButton.current.name;
    // A button name that is not a number makes Convert.ToInt32 throw.
    int region = System.Convert.ToInt32(name);
    Debug.Log("region="+region);
    DlgHandbookArea.Show(region);
  }
	
	// Update is called once per frame
	void Update () {
	}

  static public void Show()
  {
    if (!PokeMon.WorldProxy.instance.mainRole.questMgr.QuestDone((int)PokeMon.QuestState.FIND_HANDBOOK))
    {
      DlgMsg.Show(PokeMon.StrInfo.GetFormatVal("我还没有获得图鉴，所以现在还没有办法查看"), 5.0f, null);
      return;
    }
    DlgUtil.ShowDlg("Dlg/DlgHandbook", true);
  }
}
