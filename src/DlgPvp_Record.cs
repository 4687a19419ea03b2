/*
 * Lists the player's recent PvP fight records. If WorldProxy has no cached records, Start asks the
 * server for five; otherwise it draws the cache at once. In both cases it listens for
 * MyRecordList, so the list is drawn when the data arrives.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_Record : MonitorBase {
	public UIScrollView listRecord;
	public UIButton btnClose;
	public UIButton btnBg;
	// Use this for initialization
	void Start () {
		btnBg.onClick.Add(new EventDelegate(OnBtnClose));
		btnClose.onClick.Add(new EventDelegate(OnBtnClose));
		if(WorldProxy.instance.myRecordList==null || WorldProxy.instance.myRecordList.Count == 0){
			//向服务器请求数据
			WorldProxy.instance.SendDataToServer("PvpMyRecord", "cnt", 5);
		}else{
			//马上显示出来
			OnMyRecordList(null);
		}
		MonitorEvent("MyRecordList");
	}
	void OnMyRecordList(WorldEvent oneEvent){
		// A null record list draws nothing and leaves the scroll view as it is.
		if(WorldProxy.instance.myRecordList!=null){
			int idx=0;
			foreach(FightRecord fr in WorldProxy.instance.myRecordList){
				// Items are stacked 420 units apart, going down from y 280: 280, -140, -560, and
				// so on.
				MyFightRecordItem item = MyFightRecordItem.Create(listRecord.transform,new Vector3(0,280-idx*420),fr);
				idx ++;
			}
			listRecord.ResetPosition();
		}
	}
	void OnBtnClose(){
		Destroy(this.gameObject);
	}
	// Update is called once per frame
	void Update () {
	}
	public static void Show(){
		DlgUtil.ShowDlg("Dlg/DlgPvp_Record", true);
	}
}
