/*
 * Picks a berry to plant. Show collects the held berries with a count above zero. With none it
 * shows a message, with one it sends PlantAt for that berry at once, and with more it opens this
 * dialog. Tapping an option there sends PlantAt with that item's id and closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;

public class DlgPlant : MonoBehaviour {
  public UIScrollView listView;
  public UIButton btnBg;

  void Start() {
    // Push here and Pop in OnDestroy are paired over the dialog's lifetime.
    KeyInputMgr.Push(this);
    btnBg.onClick.Add(new EventDelegate(OnBtnBg));
  }
  void OnDestroy() {
    KeyInputMgr.Pop(this);
  }

  void OnBtnBg() {
    Destroy(gameObject);
  }

  void OnTapOpt(TalkOption opt) {
    WorldProxy.instance.SendDataToServer("PlantAt", "what", opt.opt_id);
    Destroy(gameObject);
  }

  /// <summary>
  /// Stacks one option per item, 70 apart, then gives every option the width of the widest, with
  /// 120 as the floor. For example, options 100, 150 and 90 wide all become 150.
  /// </summary>
  void ShowOptions(List<ItemData> listItems) {
    GameObject template = Resources.Load("prefab/NpcTalkOpt") as GameObject;
    
    int maxWidth = 120;
    List<GameObject> list = new List<GameObject>();
    foreach(ItemData item in listItems) {
      GameObject go = Instantiate(template)as GameObject;
      go.transform.parent = listView.transform;
      go.transform.localScale = Vector3.one;
      go.transform.localPosition = new Vector3(0,list.Count*70,0);
      
      TalkOption opt = new TalkOption();
      opt.opt_id = item.id;
      opt.icon = item.id.ToString();
      opt.label = item.info.GetName(); 
      int width = go.GetComponent<NpcTalkOpt>().SetOpt(opt, OnTapOpt);
      if(width > maxWidth) {
        maxWidth = width;
      }
      
      list.Add(go);
    }
    foreach(GameObject go in list) {
      go.GetComponent<NpcTalkOpt>().SetWidth(maxWidth);
    }
    listView.ResetPosition();
  }

  public static void Show() {
    List<ItemData> listCanPlant = new List<ItemData>();
    ItemMgr im = WorldProxy.instance.mainRole.itemMgr;
    foreach(ItemData item in im.table.Values) {
      if(item.cnt>0 && item.info.IsBerry()) {
        listCanPlant.Add(item);
      }
    }
    if(listCanPlant.Count==0) {
      // no berry, just show msg and return
      DlgMsg.Show(StrInfo.GetVal("没有可以用于种植的树果。"),5,null);
    } else if(listCanPlant.Count==1) {
      // what to plant
      WorldProxy.instance.SendDataToServer("PlantAt","what",listCanPlant[0].id);
    } else {
      GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgPlant");
      DlgPlant dlg = goDlg.GetComponent<DlgPlant>();
      dlg.ShowOptions(listCanPlant);
    }
  }
}
