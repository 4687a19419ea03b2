/*
 * Shows one box slot's details and offers either to start unlocking it or to open it at once for
 * currency. Show instantiates the prefab and sets mySlot. Start then reads the slot from the
 * player's PvP data and chooses which controls to show, so mySlot must be set before Start runs.
 * Opening at once goes through a confirm dialog and a balance check before the request is sent.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_BoxDetail:MonoBehaviour {
	public UIButton btnBg;			
	public UIButton btnUnlock;		
	public UIButton btnOpenNow;		
	public UISprite sprArrow;		
	public UISprite sprBox;			
	public UILabel labBoxName;		
	public UILabel labBoxColor;		
	public UILabel labBpCnt;		
	public UILabel labTieZhiCnt;    
	public UILabel labXiYouTieZhiCnt;   
	public UILabel labTimeRemain;       
	public UILabel labGemOpen;          
	public UILabel labUnlockTime;      
	public UILabel labAnotherUnlocking; 
	
	public GameObject goAtLast;         
	
	/// <summary>
	/// Index into pvpData.slots. It is assigned by Show right after the prefab is created.
	/// </summary>
	int mySlot;			
	RolePvpData pvpData = null;
	
	void Start () {
		btnBg.onClick.Add(new EventDelegate(OnTapBg));
		btnUnlock.onClick.Add(new EventDelegate(OnBtnUnlock));
		btnOpenNow.onClick.Add(new EventDelegate(OnBtnOpenNow));
		
		pvpData = WorldProxy.instance.mainRole.pvpData;
		
		PvpBoxInfo boxInfo = PvpBoxInfo.GetInfo(pvpData.slots[mySlot].box);
		// goAtLast is hidden when both tz[0] and tz[2] are zero, which is the same sum shown in
		// labXiYouTieZhiCnt.
		if(boxInfo.tz[0]==0 && boxInfo.tz[2]==0){
			goAtLast.SetActive(false);
		}
		labBoxName.text = boxInfo.GetName();
		labBoxColor.text = string.Empty;

		// Places the arrow under the slot, 160 units apart, starting at -240, so slot 0 is at -240
		// and slot 3 is at 240.
		sprArrow.transform.localPosition = new Vector3(-240+mySlot*160,-191);
		
		sprBox.spriteName = "chest"+boxInfo.color;
		sprBox.MakePixelPerfect();
		sprBox.transform.localScale = 0.5f*Vector3.one;
		labBpCnt.text = boxInfo.bp.ToString();
		// When bp_max is set, shows a range such as "10~20" instead of a single value.
		if(boxInfo.bp_max>0){
			labBpCnt.text +="~"+boxInfo.bp_max.ToString();
		}		
		labTieZhiCnt.text = "x"+boxInfo.tz_total.ToString();
		labXiYouTieZhiCnt.text = "x"+(boxInfo.tz[0]+boxInfo.tz[2]).ToString();
		
		labUnlockTime.text = boxInfo.h.ToString() + "小时";
		labAnotherUnlocking.gameObject.SetActive(false);
		
		// A t_open of 0 means the box has not started unlocking. If another slot is already
		// unlocking, only the pay-to-open button is offered.
		if(pvpData.slots[mySlot].t_open==0){
			if(pvpData.BoxIdxUnlocking()>=0){
				labAnotherUnlocking.gameObject.SetActive(true);
				btnOpenNow.transform.parent.gameObject.SetActive(true);
				btnUnlock.transform.parent.gameObject.SetActive(false);
				
				labGemOpen.text = pvpData.slots[mySlot].OpenCost().ToString();
				labTimeRemain.transform.parent.gameObject.SetActive(false);				
			}else{
				btnOpenNow.transform.parent.gameObject.SetActive(false);
				btnUnlock.transform.parent.gameObject.SetActive(true);
				labUnlockTime.gameObject.SetActive(true);
			}
		}else{
			// t_open is set, so the box is counting down. The remaining time and the cost to open
			// at once are shown.
			btnOpenNow.transform.parent.gameObject.SetActive(true);
			btnUnlock.transform.parent.gameObject.SetActive(false);
			
			labGemOpen.text = pvpData.slots[mySlot].OpenCost().ToString();
			labTimeRemain.text = Timer.Seconds2String(pvpData.slots[mySlot].SecondsToOpen(),2);
			labTimeRemain.transform.parent.gameObject.SetActive(true);
		}
	}
	
	void OnTapBg(){
		GameObject.Destroy(gameObject);		
	}
	
	void OnBtnUnlock(){
		
		WorldProxy.instance.SendDataToServer("UnlockBox","slot",mySlot);
		GameObject.Destroy(gameObject);

	}
	
	void OnBtnOpenNow(){
		DlgConfirm.Show(string.Format(StrInfo.GetFormatVal("确定要花费{0}{1}直接打开宝箱吗？"),ItemInfo.GetInfo(990001).GetName(),pvpData.slots[mySlot].OpenCost()),
			OnConfirm);
	}
	
	void OnConfirm(object param,int resp){
		if(resp ==(int)EnumConfirmResponse.Yes){
			// Checks the balance against the slot's current OpenCost at confirm time, not the cost
			// shown when the dialog opened.
			if(WorldProxy.instance.mainRole.itemMgr.P<pvpData.slots[mySlot].OpenCost()){
				DlgMsg.Show(StrInfo.GetFormatVal("零花钱不足！"),5);
			}else{
				LitJson.JsonData jd = new LitJson.JsonData();
            	jd["slot"] = mySlot;
            	jd["gem"] = 1;

            	WorldProxy.instance.SendDataToServer("OpenBox", jd);
            	GameObject.Destroy(gameObject);
			}	
		}				
	}
	
	void Update () {		
	}
	
	/// <summary>
	/// Sets mySlot after creating the dialog. Start, which reads mySlot, runs later in Unity's
	/// lifecycle.
	/// </summary>
	public static void Show(int slot){
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_BoxDetail",true);
		DlgPvp_BoxDetail dlg = go.GetComponent<DlgPvp_BoxDetail>();
		dlg.mySlot = slot;
	}
}
