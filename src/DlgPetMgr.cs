/*
 * Pet storage screen: it shows the party bag (box 0, one row of up to six pets) above one numbered
 * storage box, lets the player select a pet, move it between bag and box, release it and page
 * through boxes. Each pet gets an icon object named by its guid, so later steps find it again with
 * GameObject.Find to move, redraw or destroy it. Turning an icon's toggle on sets curPet and feeds
 * the shared detail panel. Moves go to the role's pet data first, and the icons are then tweened
 * to match. showForWhat, set by the static openers, decides which buttons appear.
 */
using UnityEngine;
using System;
using PokeMon;
using LitJson;

public class DlgPetMgr : MonoBehaviour {
  /// <summary>
  /// Selected pet; SetBox clears it when it lives in a box, because that box's icons are rebuilt.
  /// </summary>
  PetData curPet;
  PetDetail petDetail;

  public GameObject petsInBag;
  public UIButton btnBack;
  public UIButton btnFind;
  public UIButton btnRemove;
  public UIButton btnLeft;
  public UIButton btnRight;

  public GameObject goBox;
  /// <summary>
  /// Box shown in the lower grid; the arrow buttons keep it between 1 and the box_count value.
  /// </summary>
  public int curBox = 1;
  public UILabel labBox;
  public UIButton btnSetPos;

  /// <summary>
  /// Relies on InitDlg and the static openers having set curBox and showForWhat before Start runs.
  /// The select button appears only in chat-attach mode, while moving and releasing appear only in
  /// mode 0.
  /// </summary>
  void Start() {
    ResMgr.PlaySndForCond("地图打开电脑");
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    btnFind.onClick.Add(new EventDelegate(OnBtnFind));
    btnRemove.onClick.Add(new EventDelegate(OnBtnRemove));
    btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
    btnRight.onClick.Add(new EventDelegate(OnBtnRight));
    btnSetPos.onClick.Add(new EventDelegate(OnBtnSetPos));

    RebuildPetsInBag();
    SetBox(curBox);

    btnSelForAttach.onClick.Add(new EventDelegate(OnBtnSelForAttach));
    btnSelForAttach.gameObject.SetActive(showForWhat==SHOW_FOR_CHAT_ATTACH);
    btnSetPos.gameObject.SetActive(showForWhat==0);
    btnRemove.gameObject.SetActive(showForWhat==0);
  }

  public UIButton btnSelForAttach;

  /// <summary>
  /// Destroy is deferred to the end of the frame, so the callback still runs and receives the pet
  /// selected at that moment.
  /// </summary>
  void OnBtnSelForAttach() {
    Destroy(gameObject);
    onSelCallback(curPet, onSelCallbackParam);
  }

  /// <summary>
  /// Rebuilds icons for bag slots 0 to 5 and skips empty slots. While no pet is selected, each new
  /// icon has its toggle turned on so that a pet becomes selected.
  /// </summary>
  void RebuildPetsInBag() {
    petMgr = WorldProxy.instance.mainRole.petMgr;
    NGUITools.DestroyChildren(petsInBag.transform);
    GameObject prefIcon = Resources.Load("Dlg/prefab/peticonincomputer") as GameObject;
    for(int s=0; s<6; s++) {
      PetData pet = null;
      if(petMgr.bag.ContainsKey(s)) {
        pet = petMgr.bag[s];
      }
      if(pet==null)
        continue;

      GameObject go = GameObject.Instantiate(prefIcon) as GameObject;
      go.transform.parent = petsInBag.transform;
      go.transform.localScale = Vector3.one;
      go.transform.localPosition = GetPetLocation(pet);
      go.name = pet.guid;
      go.GetComponent<PetIconInComputer>().SetPet(pet);
      go.GetComponent<UIToggle>().onChange.Add(
        new EventDelegate(OnPetChanged));
      if(curPet==null) {
        go.GetComponent<UIToggle>().value = true;
      }
    }
  }

  /// <summary>
  /// Moves the selected pet to the other side: from the bag into the first free slot of the shown
  /// box, or from a box into the first free bag slot. The bag must keep at least one pet and can
  /// hold at most six, so each direction is refused with a message at its limit. A negative result
  /// from GetEmptyPosInBox means the shown box is full. Afterwards the button label is set to match
  /// the pet's new side.
  /// </summary>
  void OnBtnSetPos() {
    if(curPet!=null) {
      if(curPet.box==0) {
        if(petMgr.PetCountInBox(0)==1) {
          DlgMsg.Show(StrInfo.GetFormatVal("至少需要一只随行精灵。"),5,null);
        } else { 
          // pick a pos
          int pos=petMgr.GetEmptyPosInBox(curBox);
          if(pos<0) {
            DlgMsg.Show(StrInfo.GetFormatVal("当前盒子没有空位了"), 5, null);
          } else {
            int oriPos = curPet.pos;
            // reflect into data
            WorldProxy.instance.mainRole.SetPetPos(curPet, pos);
            // move to pos
            TweenToRightPos(curPet);
            // When the pet left from a position within the remaining bag count, all bag icons are
            // re-tweened to their current positions.
            if(oriPos <= petMgr.PetCountInBox(0)) {
              RefreshPetsInBag();
            }
          }
        }
      } else {
        if(petMgr.BoxIsFull(0)) {
          DlgMsg.Show(StrInfo.GetFormatVal("最多只能6只随行精灵"), 5, null);
        } else {
          // reflect into data
          WorldProxy.instance.mainRole.SetPetPos(curPet, petMgr.GetEmptyPosInBox(0));
          // move to pos
          TweenToRightPos(curPet);
        }
      }
      btnSetPos.GetComponentInChildren<UILabel>().text = 
          StrInfo.GetVal(curPet.box==0?"放入盒子":"携带随行");
    }
  }

  /// <summary>
  /// Redraws the icon of a changed pet, found by its guid name, and also the detail panel when that
  /// pet is the selected one.
  /// </summary>
  public void PetItemChanged(PetData pet) {
    GameObject go = GameObject.Find(pet.guid);
    go.GetComponent<PetIconInComputer>().SetPet(pet);
    if(pet==this.curPet) {
      petDetail.RefreshPetItem();
    }
  }

  /// <summary>
  /// Releasing the only pet left in the bag is refused. Otherwise a confirm dialog opens and
  /// receives curPet as its parameter.
  /// </summary>
  void OnBtnRemove() {
    if(curPet!=null) {
      if(curPet.box==0 && WorldProxy.instance.mainRole.petMgr.PetCountInBox(0)==1) {
        DlgMsg.Show(StrInfo.GetFormatVal("不能放生仅剩的一只随行精灵。"), 5, null);
      } else {
        DlgConfirm.Show(string.Format(StrInfo.GetFormatVal("确定要放生{0}吗？"),
            curPet.GetName()), new OnDlgConfirmReturn(OnConfirmRemove), curPet);
      }
    }
  }

  /// <summary>
  /// On Yes the server is told first, then the pet is dropped locally, the selection is cleared and
  /// both icon areas are rebuilt, which selects another pet.
  /// </summary>
  void OnConfirmRemove(object param, int resp) {
    if(resp==(int)EnumConfirmResponse.Yes) {
      PetData pet = param as PetData;

      JsonData jd = new JsonData();
      jd["pet"] = pet.guid;
      WorldProxy.instance.SendDataToServer("RemovePet", jd);

      WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
      curPet = null;
      RebuildPetsInBag();
      SetBox(curBox);
    }
  }

  public void RefreshPetsInBag() {
    foreach(PetData pet in WorldProxy.instance.mainRole.petMgr.bag.Values) {
      TweenToRightPos(pet);
    }
  }

  /// <summary>
  /// Finds the icon by guid and reparents it to the bag or to the shown box. A pet now in a box
  /// that is not shown has no place here, so its icon is destroyed. Otherwise the icon tweens over
  /// 0.2 seconds to GetPetLocation.
  /// </summary>
  void TweenToRightPos(PetData pet) {
    GameObject go = GameObject.Find(pet.guid);
    // move it to right container
    Transform parent = GetPetIconParent(pet);
    if(parent==null) {
      // not exist any more
      Destroy(go);
      return;
    }
    go.transform.parent = parent;
    go.SetActive(false);
    go.SetActive(true);
    TweenPosition.Begin(go, 0.2f, GetPetLocation(pet));
  }

  public Transform GetPetIconParent(PetData pet) {
    if(pet.box==0) {
      return petsInBag.transform;
    } else if(pet.box==curBox) {
      return goBox.transform;
    } else {
      return null;
    }
  }

  /// <summary>
  /// Bag slots lie on one row, 100 apart from x=-250, so slot 5 is at x=250. Box slots run seven
  /// per row downward from (-300,100). Index 9 gives column 2, row 1, so (-100,0,0).
  /// </summary>
  public static Vector3 GetPetLocation(PetData pet) {
    if(pet.box==0) {
      return new Vector3(-250+100*pet.idxInBox, 0,0);
    } else {
      return new Vector3(-300+100*(pet.idxInBox%7),100-100*(pet.idxInBox/7),0);
    }
  }

  /// <summary>
  /// Inverse of the box layout in GetPetLocation, rounding to the nearest cell. For example,
  /// (-100,0) gives col 2 and row -1, so 2 - 7*(-1) = 9.
  /// </summary>
  public static int LocationToIdxInBox(Vector3 pos) {
    int col = Convert.ToInt32((pos.x+300)/100f);
    int row = Convert.ToInt32((pos.y-100)/100f);
    return col - 7*row;
  }

  /// <summary>
  /// Icon names are pet guids, so both pets are looked up from the objects' names before the role
  /// swaps their positions.
  /// </summary>
  public void SwapPetPos(GameObject go1, GameObject go2) {
    PetData pet1 = WorldProxy.instance.mainRole.petMgr.Find(go1.name);
    PetData pet2 = WorldProxy.instance.mainRole.petMgr.Find(go2.name);
    Debug.Log("swap " + pet1.pos + " with " + pet2.pos);
    WorldProxy.instance.mainRole.SwapPetPos(pet1, pet2);
    Debug.Log("done " + pet1.pos + " with " + pet2.pos);
  }

  public void OnBtnLeft() {
    if(curBox>1) {
      SetBox(curBox-1);
    }
  }

  public void OnBtnRight() {
    // The upper box bound comes from the box_count constant, with 40 passed as its default.
    if(curBox < ConstVal.GetVal("box_count", 40)) {
      SetBox(curBox+1);
    }
  }


  /// <summary>
  /// Only a toggle turning on acts; its object name is the pet guid.
  /// </summary>
  void OnPetChanged() {
    if(UIToggle.current.value) {
      PetData pet = WorldProxy.instance.mainRole.petMgr.Find(UIToggle.current.name);

      SetPet(pet);
    }
  }


  PetMgr petMgr;

  /// <summary>
  /// Creates the detail panel once and reuses it, passing the mode along before showing the pet.
  /// </summary>
  void SetPet(PetData pet) {
    curPet = pet;
    if(petDetail==null) {
      petDetail = DlgPetDetail.CreatePetDetail(transform);
    }

    petDetail.showForWhat = showForWhat;

    petDetail.SetPet(curPet, true);

    btnSetPos.GetComponentInChildren<UILabel>().text = 
    StrInfo.GetVal(curPet.box==0?"放入盒子":"携带随行");

  }

  /// <summary>
  /// Reports the current box to the server before closing.
  /// </summary>
  void OnBtnBack() {
    WorldProxy.instance.SendDataToServer("PetMgrBox","box",curBox);
    Destroy(gameObject);
    ResMgr.PlaySndForCond("地图关闭电脑");
  }

  void OnBtnFind() {
  }
  void OnBtnBox() {
  }

  /// <summary>
  /// Reads the starting box from the string field "param". A null json or an empty param leaves box
  /// 1, and Convert.ToInt32 throws on non-numeric text.
  /// </summary>
  void InitDlg(JsonData json) {
    int box = 1;
    if(json!=null) {
      string param = (string)json["param"];
      if(!String.IsNullOrEmpty(param)) {
        box = Convert.ToInt32(param);
      }
    }
    curBox = box;
  }

  /// <summary>
  /// The box icons are destroyed and rebuilt, so a selection inside a box is dropped first. If
  /// nothing is selected after the rebuild, the pet that GetInBagByIdx(0) returns is selected,
  /// which needs that bag pet to exist.
  /// </summary>
  void SetBox(int idx) {
    petMgr = WorldProxy.instance.mainRole.petMgr;
    if(curPet != null && curPet.box>0) {
      curPet = null;
    }
    this.curBox = idx;
    labBox.text = string.Format(StrInfo.GetVal("盒子{0}"), this.curBox);

    NGUITools.DestroyChildren(goBox.transform);

    GameObject prefIcon = Resources.Load("Dlg/prefab/peticonincomputer") as GameObject;
    // re-fill box
        foreach(PetData pet in petMgr.boxs[curBox].Values) {
          GameObject go = GameObject.Instantiate(prefIcon) as GameObject;
          go.transform.parent = goBox.transform;
          go.transform.localScale = Vector3.one;
          go.transform.localPosition = GetPetLocation(pet);
          
          go.GetComponent<PetIconInComputer>().SetPet(pet);
          go.name = pet.guid;
          go.GetComponent<UIToggle>().onChange.Add(
        new EventDelegate(OnPetChanged));
          if(curPet==null) {
            go.GetComponent<UIToggle>().value = true;
          }
        }

    if(curPet == null) {
      GameObject.Find(petMgr.GetInBagByIdx(0).guid).GetComponent<UIToggle>().value = true;
    }
  }

  void Update() {
  }


  /// <summary>
  /// Opens at box 1 in mode 0.
  /// </summary>
  public static void Show() {
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetMgr",false);
    go.GetComponent<DlgPetMgr>().InitDlg(null);    
  }

  // series for show for chat attach
  public static GameObject ShowForChatAttach(DelegateOnChoosePet callback, object param) {
    // The fields set here take effect in Start, which runs after this method returns.
    GameObject go = DlgUtil.ShowDlg("Dlg/DlgPetMgr",false);
    DlgPetMgr dlg = go.GetComponent<DlgPetMgr>();
    dlg.InitDlg(null);
    dlg.onSelCallback = callback;
    dlg.onSelCallbackParam = param;
    dlg.showForWhat = SHOW_FOR_CHAT_ATTACH;
    return go;
  }
  DelegateOnChoosePet onSelCallback;
  object onSelCallbackParam;
  /// <summary>
  /// Mode 2 is chat attach; 0 is the plain manager mode.
  /// </summary>
  const int SHOW_FOR_CHAT_ATTACH = 2;
  int showForWhat = 0;

}
