/*
 * Runs the PvP shop dialog. Start asks WorldProxy to load the shop, listens for ShowPvpShop to
 * rebuild the item grid and for today to refresh each item in place, and updates a countdown label
 * every second. Tapping an item either shows a message that it was already bought or opens a
 * confirmation. Only a Yes answer sends PvpShopBuy with the item's index and id.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgPvp_Shop : MonitorBase {
	public UILabel labRefreshTime;
	public UIButton btnInfo;
	public UISprite sprBg;
	public UIWidget tParent;
	// Use this for initialization
	void Start () {
		labRefreshTime.text = string.Empty;
		InvokeRepeating("RefreshTime", 1, 1);
        
        btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
        WorldProxy.instance.LoadPvpShop();
        
        MonitorEvent("ShowPvpShop");
        MonitorEvent("today");
        
        Refresh();

	}

	void Ontoday(WorldEvent oneEvent){
		for(int i=0; i<tParent.transform.childCount; ++i){
			// DontRequireReceiver means children without a Refresh method are skipped without an
			// error.
			tParent.transform.GetChild(i).SendMessage("Refresh",SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnShowPvpShop(WorldEvent oneEvent){
		Refresh();
	}
    void OnBtnInfo(){
		DlgTips.Show(PokeMon.StrInfo.GetFormatVal("PvpShopDesc"));
    }
	// Update is called once per frame
	void Update () {
	
	}
	void RefreshTime(){
		// The countdown runs from now until the next local midnight; e.g. at 23:00 it shows 3600
		// seconds.
		labRefreshTime.text = StrInfo.Format ("商品刷新时间 {0}", Timer.Seconds2String(System.Convert.ToInt32((System.DateTime.Today.AddDays(1) - System.DateTime.Now).TotalSeconds), 2));
	}
	public void Refresh(){
		// Children are cleared first; if the shop has not loaded yet, the grid stays empty until a
		// later Refresh.
		NGUITools.DestroyChildren (tParent.transform);

		if (WorldProxy.instance.pvpShop == null) {
            return;
		}
		
		GameObject goPref = Resources.Load ("Dlg/dlgpvpshop_item") as GameObject;
		for (int i = 0; i < WorldProxy.instance.pvpShop.items.Count; ++i) {
			GameObject go = Instantiate(goPref) as GameObject;
			DlgPvpShop_Item comp = go.GetComponent<DlgPvpShop_Item>();
			
			go.transform.parent = tParent.transform;
			go.transform.localScale = Vector3.one;
			// The grid has three columns 200 apart (x -200, 0, 200) and rows 320 apart starting at
			// y 260; e.g. item 4 lands at (0, -60).
			go.transform.localPosition = new Vector3(-200 + (i%3) * 200, 260-(i/3)*320);
			
			comp.SetShopItem(i,OnTapItem);
		}
		// The row count rounds up; e.g. 7 items give (7+2)/3 = 3 rows and a height of 148 + 960 =
		// 1108.
		sprBg.height = 148 + ((tParent.transform.childCount + 2) / 3 ) * 320;
	}
	void OnTapItem(int idx){
		// A positive today value for PvpShopBuy plus the index means the item was already bought
		// today, so no confirmation is shown.
		if (WorldProxy.instance.mainRole.today.GetVal ("PvpShopBuy" + idx) > 0) {
			DlgMsg.Show ("售罄", 3f, null);
			return;
		}
		
		PvpShopItem item = WorldProxy.instance.pvpShop.items [idx];
		StaticInfo si = null;
		// If t is 0, the id is looked up as a cookie key; any other t uses the item table.
		if (item.t == 0) {
			si = CookieInfo.GetInfoByKey (item.item_id);
		} else {
			si = ItemInfo.GetInfo (item.item_id);
		}
		
		// idx is passed through the dialog as its parameter and comes back as param in
		// OnConfirmBuy.
		DlgConfirm.Show (StrInfo.Format ("确定要花费{0}对战点数购买{1}份{2}吗？", item.price, item.item_cnt, si.GetName()), OnConfirmBuy, idx);
	}
	void OnConfirmBuy(object param, int resp){
		if (resp == (int)EnumConfirmResponse.Yes) {
			int idx = System.Convert.ToInt32(param);
			PvpShopItem item = WorldProxy.instance.pvpShop.items[idx];
			
			JsonData jd = new JsonData ();
			jd ["idx"] = idx;
			jd ["item"] = item.item_id;
			WorldProxy.instance.SendDataToServer("PvpShopBuy", jd);
		}
	}
}
