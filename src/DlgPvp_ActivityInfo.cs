/*
 * Shows the rules and award ladder of one PvP activity, and lets the player join it. Show opens
 * the dialog prefab and calls SetActivity, which loads the static activity info and the player's
 * activity data. Refresh then draws everything from those two objects and the selected win count,
 * curWin. Tapping an award line calls OnTapAward, which changes curWin and redraws. The static
 * SetAwardSprites is also called by DlgPvp_ActivityProg to draw a single award into three sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;
using System;
using LitJson;

public class DlgPvp_ActivityInfo:MonoBehaviour {
    public UILabel labTitle;
	public UILabel labIntro;
	
	public UISprite sprBoxFrame;
	public UISprite sprTz;
	public UISprite sprCurrency;
	public UISprite sprItem;			
	
	public UILabel 	labCnt;
	
	public UILabel labFinalWin; 

	public UILabel lab0;
	public UILabel lab12;
	public GameObject goBar;

	public UISprite sprTiezhi0;
	public UISprite sprTiezhi12;

	public UILabel labP0;
	public UILabel labP12;

	public UILabel labTiezhi0;
    public UILabel labTiezhi12;
	
	public UIButton btnJoin;
	public UIButton btnQuestion;

	public UILabel labTime;
	public UILabel labJoin;
	public UILabel labCost;
	public UISprite sprCost;

	public UIButton btnBgClose;
	
	public GameObject goArrow;
	
	/// <summary>
	/// Both fields are assigned in SetActivity; Refresh and OnBtnJoin dereference them, so
	/// SetActivity must run first, which Show ensures.
	/// </summary>
	private PvpActivityInfo myInfo;
	private RoleActivityData myData;

	/// <summary>
	/// Zero means no award is selected, and Refresh then picks the top award, maxWin.
	/// </summary>
	private int curWin = 0;

	/// <summary>
	/// Award-line prefabs created by Refresh. They are kept and re-pointed on later refreshes
	/// rather than created again.
	/// </summary>
	List<PrefabPvpActivityAwardLine> lines = new List<PrefabPvpActivityAwardLine>();
    void Start() {
		btnBgClose.onClick.Add(new EventDelegate(OnBtnClose));
		btnJoin.onClick.Add(new EventDelegate(OnBtnJoin));
	}
	
	void OnBtnJoin(){
		// Joining is allowed only when entry is free (dt == 0) or when a paid activity has at
		// least 3 losses. These are the same two cases in which Refresh shows btnJoin.
		if(myData.dt==0 ||(myInfo.cost>0 && myData.lose >= 3)){
			if(myData.dt>0 ){
				// Only a paid re-entry (dt > 0) checks the player's balance P against the cost.
				if( WorldProxy.instance.mainRole.itemMgr.P<myInfo.cost){
					DlgMsg.Show(StrInfo.GetFormatVal("零花钱不足！"),3);
					return;						
				}
			}

			WorldProxy.instance.SendDataToServer("PvpActivityJoin",
			                "act",myInfo.id);
			
			// The dialog closes as soon as the request is sent, without waiting for the server's
			// reply.
			GameObject.Destroy(gameObject);
		}
	}
	
	void OnBtnClose(){
		GameObject.Destroy(gameObject);
	}
	
	void SetActivity(int actId){
		myInfo = PvpActivityInfo.GetInfo(actId);
		myData = WorldProxy.instance.mainRole.GetActivityData(actId);
		Refresh();
	}
	
	void OnTapAward(int win){
		curWin = win;
		Refresh();
	}
	
	/// <summary>
	/// Draws the award for win count `win` from info.awards, a flat array of pairs. The item is at
	/// win*2-2 and its count is at win*2-1, so win 1 reads indexes 0 and 1. All three sprites are
	/// cleared first, then the matching one is set, then each non-null sprite is shrunk to fit in
	/// maxWid.
	/// </summary>
	public static void SetAwardSprites(UISprite  sprTiezhi,PvpActivityInfo info,int win,
	                                   UISprite sprFrame, UISprite sprCurrency,UISprite sprItem,int maxWid=50)
    {
		string[] frame_color = { "whit_", "yellow_", "purple_", "rainbow_" };
		
		sprTiezhi.spriteName = " ";
		sprCurrency.spriteName = " ";
		sprItem.spriteName = " ";
				
		string itemStr = info.awards[(win * 2 - 2)];
		
		// Awards written as text containing 贴纸 carry a two-character colour four characters from
		// the end of the string. That colour selects the currency sprite and the frame.
		if(info.awards[win*2-2].Contains("贴纸")){
			int color_idx = 0;
			string color = itemStr.Substring(itemStr.Length-4,2);
			if(color=="紫色") color_idx=2;
			else if(color=="橙色") color_idx = 1;
			else if(color=="彩色") color_idx = 3;
			else color_idx = 0;
			
			sprCurrency.spriteName = frame_color[color_idx]+"d";
			if(sprFrame!=null)
				sprFrame.spriteName = frame_color[color_idx]+"frame";			
		}else{
			// If the parse fails, TryParse leaves itemId at 0, so the entry falls into the chest
			// branch below.
			int itemId = 0;
			if(!int.TryParse(info.awards[win*2-2],out itemId)){
				Debug.Log("InvalidItemId "+(win*2-2)+", "+info.awards[win*2-2]);
			}
			
			// Ids under 10 are chest colours. Ids 2 to 5 use frame_color[itemId-2]; any other id
			// uses the first frame.
			if( itemId<10 ){				
				PvpBoxInfo cbInfo = PvpBoxInfo.GetInfo(
					WorldProxy.instance.mainRole.pvpData.GetCurArenaBox(itemId));
				sprCurrency.spriteName = "chest"+itemId;
				if(sprFrame!=null)
					sprFrame.spriteName = frame_color[(itemId>=2 && itemId<=5) ? itemId-2 : 0]+"frame";							
			}else if(itemId>100 && itemId < 99999){ //贴纸
				int color_idx = 0;
				Debug.Log("itemId="+itemId);
				CookieInfo ci = CookieInfo.GetInfoByKey(itemId);
				if(ci!=null){
					color_idx = ci.color;
				}
				
				// Splits the id into a three-digit prefix and the remainder. For example, 12345
				// gives "123_45" and 1203 gives "012_3".
				sprTiezhi.spriteName = string.Format("{0}_{1}",
				                    (itemId/100).ToString("D3"),(itemId%100));				
				if(sprFrame!=null)
					sprFrame.spriteName = frame_color[color_idx]+"frame";
			}	//以下为竞技奖励特殊处理 2014.2.17
			else if(itemId == 990005){ //宝石
				sprCurrency.spriteName = "battle_chest_stone";
				if(sprFrame!=null)
					sprFrame.spriteName = frame_color[0]+"frame";							
			}else if(itemId == 990001){ //零花钱
				sprCurrency.spriteName = "battle_chest_coin";
				if(sprFrame!=null)
					sprFrame.spriteName = frame_color[0]+"frame";							
			}else{				
				if(sprItem!=null) sprItem.spriteName = itemId.ToString();
				if(sprFrame!=null)
					sprFrame.spriteName = frame_color[0]+"frame";			
			}
		}
		
		// MakePixelPerfect restores the native size, and the sprite is then scaled down uniformly
		// if either side exceeds maxWid. For example, 180x90 with maxWid 90 gives a ratio of
		// min(0.5, 1) = 0.5, so the result is 90x45.
		if(sprTiezhi!=null){
			sprTiezhi.MakePixelPerfect();
			float wid = sprTiezhi.width;
			float hei = sprTiezhi.height;
			if(wid>maxWid || hei>maxWid){
				float ratio = Mathf.Min(maxWid/wid,maxWid/hei);
				sprTiezhi.width = System.Convert.ToInt32(wid*ratio);
				sprTiezhi.height = System.Convert.ToInt32(hei*ratio);
			}	
		}
		
		if(sprItem != null){
			sprItem.MakePixelPerfect();
			float wid = sprItem.width;
			float hei = sprItem.height;
			if(wid>maxWid || hei>maxWid){
				float ratio = Mathf.Min(maxWid/wid,maxWid/hei);
				sprItem.width = System.Convert.ToInt32(wid*ratio);
				sprItem.height = System.Convert.ToInt32(hei*ratio);
			}	
		}
		
		if(sprCurrency!=null){
			sprCurrency.MakePixelPerfect();
			float wid = sprCurrency.width;
			float hei = sprCurrency.height;
			if(wid>maxWid || hei>maxWid){
				float ratio = Mathf.Min(maxWid/wid,maxWid/hei);
				sprCurrency.width = System.Convert.ToInt32(wid*ratio);
				sprCurrency.height = System.Convert.ToInt32(hei*ratio);
			}	
		}	
	}
	
	void Refresh(){
		// The first refresh selects the last rung of the ladder by default.
		if(curWin==0) curWin = myInfo.maxWin;
		
		// Spreads maxWin steps across 600 units using integer division. With maxWin 12, lineWid is
		// 50. curWin 12 puts the arrow at 50*(12-6)-24 = 276, and curWin 6 puts it at -24.
		int lineWid = 600/myInfo.maxWin;
		goArrow.transform.localPosition = new Vector3(lineWid*(curWin-myInfo.maxWin/2)-24,-168);

		labTitle.text = myInfo.GetName();
		labIntro.text = myInfo.intro[StrInfo.language];
		
		SetAwardSprites(sprTz,myInfo,curWin,sprBoxFrame,sprCurrency,sprItem, 90);		
		// The count paired with the item that SetAwardSprites drew.
		labCnt.text = myInfo.awards[2*curWin-1];
		
		labFinalWin.text = string.Format(StrInfo.GetFormatVal("{0}胜奖励"),curWin);
		
		lab0.text = string.Format(StrInfo.GetFormatVal("胜场 {0}"),0);
		lab12.text = string.Format(StrInfo.GetFormatVal("胜场 {0}"),myInfo.maxWin);
		
		PvpBoxInfo boxInfo0 = PvpBoxInfo.GetInfo(myInfo .boxs[0]);
		if(boxInfo0!=null){
			labP0.text = boxInfo0.bp.ToString();
			labTiezhi0.text = boxInfo0.tz_total.ToString();
		}
		
		// Indexes boxs by win count, so boxs must hold maxWin+1 entries (0 to maxWin).
		PvpBoxInfo boxInfo12 = PvpBoxInfo.GetInfo(myInfo .boxs[myInfo.maxWin]);
		if(boxInfo12!=null){
			labP12.text = boxInfo12.bp.ToString();
			labTiezhi12.text = boxInfo12.tz_total.ToString();
		}
		
		// Lines are numbered from 1 to maxWin. Line i is stored at lines[i-1], so only the missing
		// ones are created and each gets OnTapAward as its callback.
		for(int i=1;i<=myInfo.maxWin;i++){
			PrefabPvpActivityAwardLine apIns = null;
			
			if(i>lines.Count){
				apIns = PrefabPvpActivityAwardLine.Create(goBar.transform,myInfo,i, false);
				apIns.callback = OnTapAward;
                lines.Add(apIns);
			}
			else{
				apIns = lines[i-1];
				apIns.SetAwardIdx(myInfo,i, false);
			}
		}
		
		// The join button shows only while the activity is running and one of the two join cases
		// applies.
		if(myData.GetBeginTime()>System.DateTime.Now){
			labTime.text = string.Format(StrInfo.GetFormatVal("距离开始还有：{0}"),myData.Time2Begin());
			btnJoin.gameObject.SetActive(false);
		}else if(myData.GetEndTime()<System.DateTime.Now){
			labTime.text = StrInfo.GetVal("活动已经结束");
			btnJoin.gameObject.SetActive(false);
		}else{
			labTime.text = string.Format(StrInfo.GetFormatVal("距离结束还有：{0}"),myData.Time2End());
			
			if(myData.dt == 0){
				btnJoin.gameObject.SetActive(true);
				labCost.text = StrInfo.GetVal("免费");
			}else if(myInfo.cost>0 && myData.lose>=3){
				btnJoin.gameObject.SetActive(true);
				labCost.text = myInfo.cost.ToString();
			}else{
				btnJoin.gameObject.SetActive(false);
			}
		}		
		
	}

    void Update() {

    }
	
	/// <summary>
	/// Opens the dialog and initialises it at once. The caller may keep the returned component.
	/// </summary>
	public static DlgPvp_ActivityInfo Show(int activityId){
		GameObject go = DlgUtil.ShowDlg("dlg/dlgpvp_activityInfo",true);
		DlgPvp_ActivityInfo dlg = go.GetComponent<DlgPvp_ActivityInfo>();
		dlg.SetActivity(activityId);
		return dlg;
	}
}
