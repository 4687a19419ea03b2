/*
 * Shows the player's progress in a PvP activity: wins, losses, current and next box rewards, a
 * progress bar with award lines, and a panel for claiming an award. Show calls SetActivity, which
 * loads the activity info and data and then calls Refresh. Refresh also runs from
 * OnRoleActivityData, so it rebuilds its state from scratch each time while reusing the award
 * lines it has already created. Buttons open the rules dialog, the search dialog, or send an award
 * claim.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;
using System;
using LitJson;

public class DlgPvp_ActivityProg:MonitorBase {
	public UILabel labTitle;       
	public UIButton btnRule;          
	
	public UILabel labWinTimes;          
	public GameObject[] goLose;          
	                                     
	public UILabel labCurAwardP;         
	public UILabel labCurAwardCard;      
	public UISprite sprCurAwardCard;     
	
	public UILabel labNextAwardP;        
	public UILabel labNextAwardCard;     
	public UISprite sprNextAwardCard;    
	                                     
	public UIProgressBar bar;            
	public UILabel labWinProg;           
	
	public UIButton btnFight;            
	public UIButton btnBgClose;          

	public GameObject goGetCurAward;     
	
	public UISprite sprCurAwardCurrency; 
	public UISprite sprCurAwardTiezhi;   
	public UISprite sprCurAwardItem;     
	public UILabel labCurAwardCnt;       
	public UIButton btnGetNow;           
	
	public GameObject goGetNowArrow;     
	public GameObject goGetNowFrame;   
	
	public GameObject goContrainerType1;

	PvpActivityInfo myInfo;
    RoleActivityData myData;
	
	List<PrefabPvpActivityAwardLine> lines = new List<PrefabPvpActivityAwardLine>();
	
    void Start() {
		
		btnBgClose.onClick.Add(new EventDelegate(OnBtnClose));
		btnFight.onClick.Add(new EventDelegate(OnBtnFight));
		btnRule.onClick.Add(new EventDelegate(OnBtnRule));
		btnGetNow.onClick.Add(new EventDelegate(OnBtnGetNow));
		
		MonitorEvent("RoleActivityData");
	}

	/// <summary>
	/// Redraws the whole dialog from myInfo and myData. Refresh is written to be called repeatedly.
	/// </summary>
	void OnRoleActivityData(WorldEvent evt)	{
		Refresh();
	}
	
	void OnBtnGetNow(){
		
		JsonData param = new JsonData();
		param["act"] = myInfo.id;
		// Claims the award level that AwardGetable reports, which is the same value Refresh uses
		// to show the claim panel.
		param["win"] = myData.AwardGetable() ;

		WorldProxy.instance.SendDataToServer("ActivityGetAward",param);
	}
	
	void OnBtnRule(){
		DlgPvp_ActivityInfo.Show(myInfo.id);
	}
	
	void OnBtnFight(){
		DlgPvpSearch.Show(myInfo.id);
		GameObject.Destroy(gameObject);
	}
	
	void OnBtnClose(){
		GameObject.Destroy(gameObject);
	}

	void SetActivity(int actId){
		myInfo = PvpActivityInfo.GetInfo(actId);
		myData = WorldProxy.instance.mainRole.GetActivityData(actId);
		Refresh();
	}
	
	void Refresh(){
		labTitle.text = myInfo.GetName();
		labWinTimes.text = myData.win.ToString();
		
		// Free activities hide the second container and show an enlarged, centred win count. Paid
		// activities show the container and move the win count aside.
		if(myInfo.cost==0){
			goContrainerType1.SetActive(false);
			labWinTimes.transform.localPosition = new Vector3(0,0);
			labWinTimes.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		}else{
			goContrainerType1.SetActive(true);
			labWinTimes.transform.localPosition = new Vector3(-150,60);
			labWinTimes.transform.localScale = new Vector3(1,1,1);
		}
		
		Debug.Log("boxId="+myInfo.boxs[myData.win]);
		// boxs is indexed by the current win count, from 0 to maxWin.
		PvpBoxInfo curBoxInfo = PvpBoxInfo.GetInfo(myInfo.boxs[myData.win]);		
		Debug.Log("boxInfo="+curBoxInfo);
		if(curBoxInfo != null){
			labCurAwardP.text = "+"+curBoxInfo.bp.ToString();
			labCurAwardCard.text = "x"+curBoxInfo.tz_total.ToString();
		}
		// Clamps the index so that at maxWin the next reward shows the same box as the current
		// one.
		PvpBoxInfo nextBoxInfo = PvpBoxInfo.GetInfo(myInfo.boxs[Mathf.Min(myData.win+1,myInfo.maxWin)]);
		if(nextBoxInfo != null){
			labNextAwardP.text = "+"+nextBoxInfo.bp.ToString();
			labNextAwardCard.text = "x"+nextBoxInfo.tz_total.ToString();
		}
				
		labWinProg.text = string.Format(StrInfo.GetFormatVal("胜场：{0}/{1}"),myData.win,myInfo.maxWin);
				
		// Fill is win/maxWin minus an offset that shrinks to zero as wins approach maxWin. With
		// maxWin 12 and 6 wins, the fill is 0.5 - 6*30/12/600 = 0.475. At 12 wins it is exactly 1.
		bar.value = (myData.win*1.0f/myInfo.maxWin) - (myInfo.maxWin-myData.win)*30.0f/myInfo.maxWin/600.0f;

        int awardGetable = myData.AwardGetable();

		for(int i=1;i<=myInfo.maxWin;i++){
			PrefabPvpActivityAwardLine apIns = null;
			
			if(i>lines.Count){
				// Lines are parented to the bar and created in the progress mode (true), unlike
				// the rules dialog.
				apIns = PrefabPvpActivityAwardLine.Create(bar.transform,myInfo,i, true);
                lines.Add(apIns);
			}
			else{
				apIns = lines[i-1];
				apIns.SetAwardIdx(myInfo,i, true);
			}
	
			// The line matching the claimable level fills the claim panel and positions the arrow
			// and frame.
			if(awardGetable==i){
				DlgPvp_ActivityInfo.SetAwardSprites(sprCurAwardTiezhi,myInfo,awardGetable,null,sprCurAwardCurrency,sprCurAwardItem, 90);				
				labCurAwardCnt.text = myInfo.awards[awardGetable*2-1];
				
				float posX = apIns.transform.localPosition.x;
				goGetNowArrow.transform.localPosition = new Vector3(posX,-136);
				float frameX = posX;				
				// The frame follows the arrow but is held between -230 and 230.
				if(frameX >230) frameX = 230;
				if(frameX <-230) frameX = -230;				
				goGetNowFrame.transform.localPosition = new Vector3(frameX,-20);
			}
		}
		
		// Lights one loss marker for each loss, up to the number of markers.
		for(int i=0;i<goLose.Length;i++){
			if(i<myData.lose )
				goLose[i].SetActive(true);
			else
				goLose[i].SetActive(false);

		}
		
		// An AwardGetable result of 0 or less means nothing is claimable, so the claim panel is
		// hidden.
		goGetCurAward.SetActive(awardGetable > 0);
	}

    void Update() {
    }
	
	/// <summary>
	/// Reads the activity id as a string under "param". Convert.ToInt32 throws if the string is not
	/// numeric.
	/// </summary>
	void InitDlg(LitJson.JsonData json){
		string actidstr = (string)json["param"];
		SetActivity(System.Convert.ToInt32(actidstr));					
	}
	
	public static DlgPvp_ActivityProg Show(int activityId){
		GameObject go = DlgUtil.ShowDlg("dlg/dlgpvp_activityprog",true);
		DlgPvp_ActivityProg dlg = go.GetComponent<DlgPvp_ActivityProg>();
		dlg.SetActivity(activityId);
		return dlg;
	}
}
