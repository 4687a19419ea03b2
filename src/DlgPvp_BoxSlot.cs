/*
 * Draws one box slot in one of four states (empty, locked, unlocking, ready) and routes taps
 * according to that state. Create instantiates the prefab under a parent and sets the slot index,
 * and Start then wires the tap and calls Refresh. Refresh is public so the slot can be redrawn,
 * and it re-reads the role's PvP data each time it runs.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_BoxSlot:MonoBehaviour {
	public UISprite sprBox;			
	public UISprite sprCD;			
	public UILabel labCD;			
	public UISprite sprOpen;		
	public UILabel 	labOpenCost;	
	public UIButton btnSlot;		

	public UILabel labUnlock;		
	public UILabel labUnlockTime;   
	
	public UILabel labBoxLv;
	public UILabel labOpen;
	
	public GameObject containerLock;
	public GameObject containerUnlocking;
	
	RolePvpData pvpData = null;
	int mySlot = 0;
	void Start () {
		btnSlot.onClick.Add(new EventDelegate(OnTap));
		Refresh();

	}
	
	/// <summary>
	/// Empty slots ignore taps. Locked and still-counting slots open the detail dialog, and slots
	/// whose t_open has passed are opened directly.
	/// </summary>
	void OnTap(){
		if(pvpData.slots[mySlot].box == 0){			
		}else if(pvpData.slots[mySlot].t_open == 0){
			DlgPvp_BoxDetail.Show(mySlot);
		}else if(pvpData.slots[mySlot].t_open <= Timer.TimestampNow()){
			WorldProxy.instance.SendDataToServer("OpenBox", "slot",mySlot);
		}else{
			DlgPvp_BoxDetail.Show(mySlot);	
		}
	}

	void Update () {
	
	}
	
	/// <summary>
	/// State is chosen from the slot's box and t_open. A box of 0 means empty, t_open 0 means
	/// locked, and t_open at or before now means ready. Anything else means unlocking.
	/// </summary>
	public void Refresh(){		
		pvpData = WorldProxy.instance.mainRole.pvpData;
				
		if(pvpData.slots[mySlot].box==0){
			labOpen.gameObject.SetActive(false);
			sprBox.gameObject.SetActive(false);
			
			containerLock.SetActive(false);
			containerUnlocking.SetActive(false);
			
			btnSlot.normalSprite = "battle_chest_base_blank";		
		}else{
			btnSlot.normalSprite = "battle_chest_base2";		
			PvpBoxInfo boxInfo = PvpBoxInfo.GetInfo(pvpData.slots[mySlot].box);
			sprBox.spriteName = "chest"+boxInfo.color.ToString();
			sprBox.MakePixelPerfect();
			// Slots draw the chest at 0.4 scale. The detail dialog uses 0.5.
			sprBox.transform.localScale = 0.4f*Vector3.one;
			
			labBoxLv.text = boxInfo.GetName();
			labUnlockTime.text = boxInfo.h.ToString()+StrInfo.GetVal("小时");
			
			if(pvpData.slots[mySlot].t_open==0){
				labOpen.gameObject.SetActive(false);
				sprBox.gameObject.SetActive(true);
				
				containerLock.SetActive(true);
				containerUnlocking.SetActive(false);

				sprBox.transform.localPosition = new Vector3(0,2);
			}else if(pvpData.slots[mySlot].t_open <= Timer.TimestampNow()){
				labOpen.gameObject.SetActive(true);
				sprBox.gameObject.SetActive(true);
				
				containerLock.SetActive(false);
				containerUnlocking.SetActive(false);
				
				// The ready state raises the chest and shows labOpen instead of either container.
				sprBox.transform.localPosition = new Vector3(0,12);
			}else{
				labOpen.gameObject.SetActive(false);
				sprBox.gameObject.SetActive(true);
				
				containerLock.SetActive(false);
				containerUnlocking.SetActive(true);
				
				// Only the unlocking state shows the remaining time and the cost to open at once.
				// These values are refreshed only when Refresh runs.
				labCD.text = Timer.Seconds2String(pvpData.slots[mySlot].SecondsToOpen(),2);
				labOpenCost.text = pvpData.slots[mySlot].OpenCost().ToString();
			}
		}		
	}
	
	/// <summary>
	/// Loads and parents the slot prefab, resetting scale and position. mySlot is set before Start
	/// runs, so the first Refresh reads the right slot.
	/// </summary>
	public static DlgPvp_BoxSlot Create(Transform tParent,Vector3 pos,int slot){
		GameObject prefabObj = Resources.Load("Dlg/prefab/DlgPvp_BoxSlot") as GameObject;	
		GameObject listItem = (GameObject)Object.Instantiate(prefabObj); 	
		listItem.transform.parent = tParent;
		listItem.transform.localScale = Vector3.one;
		listItem.transform.localPosition = pos;
		DlgPvp_BoxSlot slotDlg = listItem.GetComponent<DlgPvp_BoxSlot>();
		slotDlg.mySlot = slot;
		return slotDlg;
	}
}
