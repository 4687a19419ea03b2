/*
 * Lists the six bag slots as buttons and opens a detail page for a tapped pet. Opened through Show
 * it only browses. ChoosePet and ShowForChatAttach also store a callback and a mode: choosing a
 * pet in the detail page then calls the callback with that pet and closes, while Back calls it
 * with null. The list is rebuilt from current pet data on start, on OnPetData and after a
 * dismissal.
 */
using UnityEngine;
using PokeMon;
using LitJson;


public class DlgPetsInBag : MonitorBase {


  /// <summary>
  /// Last started instance, set in Start.
  /// </summary>
  public static DlgPetsInBag cs;

  public GameObject goPetsParent;
  public UIButton btnBack;
  public GameObject goBg;
  public PetData curPet;
  public GameObject panelDrag;

  void Start() {
    cs = this;
    btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    goBg.transform.localScale = DlgUtil.bgScale;

    RefreshList();
    MonitorEvent("PetData");
  }

  void OnPetData(WorldEvent oneEvent) {
    RefreshList();
  }

  public void OnDismissPet(PetData pet) {
    JsonData jd = new JsonData();
    jd["pet"] = pet.guid;
    WorldProxy.instance.SendDataToServer("RemovePet", jd);
    WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
    RefreshList();
  }

  /// <summary>
  /// Destroy is deferred, so the child count stays fixed while the loop runs. All six slots get a
  /// button even when empty, with null passed for an empty slot. Rows step 180 down from y=427, so
  /// slot 5 sits at y=-473.
  /// </summary>
  void RefreshList() {
    for(int s=0; s<goPetsParent.transform.childCount; s++) {
      Destroy(goPetsParent.transform.GetChild(s).gameObject);
    }
    GameObject prefPetBtn = Resources.Load("Dlg/prefab/PetBtnInBag") as GameObject;
    PetMgr petMgr = WorldProxy.instance.mainRole.petMgr;

    for(int s=0; s<6; s++) {
      GameObject go = GameObject.Instantiate(prefPetBtn) as GameObject;
      go.transform.parent = goPetsParent.transform;
      go.transform.localScale = Vector3.one;
      go.transform.localPosition = new Vector3(0,427-s*180,0);

      PetData pet = null;
      if(petMgr.bag.ContainsKey(s)) {
        pet = petMgr.bag[s];
      }

      go.GetComponent<PetBtnInBag>().SetPet(pet, OnTapPet, this);
    }
  }

  public int GetShowForWhat() {
    return showForWhat;
  }

  /// <summary>
  /// A null pet tells the caller that nothing was chosen.
  /// </summary>
  void OnBtnBack() {
    if(callback!=null) {
      callback(null, callbackParam);
    }
    CloseDlg();
  }

  /// <summary>
  /// The detail page gets a choose callback only when this dialog has one, so plain browsing cannot
  /// choose. The detail object is parented under this dialog.
  /// </summary>
  void OnTapPet(object obj) {
    PetData pet = obj as PetData;
    this.curPet = pet;
    Debug.Log("Tap pet "+pet.name + "  lv " + pet.lv);
    DelegateOnChoosePet localCallback = OnChoosePetInDetailPage;
    if(callback==null) {
      localCallback = null;
    }
    GameObject goDetail = DlgPetDetail.ShowFor(showForWhat, pet, localCallback, callbackParam);
    goDetail.transform.parent = transform;
  }

  void OnChoosePetInDetailPage(PetData pet, object param) {
    OnChangePet(pet);
  }

  public void OnChangePet(PetData myPet) {
    if(callback!=null) {
      callback(myPet, callbackParam);
    }
    CloseDlg();
  }

  void CloseDlg() {
    Destroy(gameObject);
  }

  void Update() {
  }

  public static GameObject Show() {
    return DlgUtil.ShowDlg("Dlg/DlgPetsInBag");
  }

  // series for choose pet
  public static GameObject ChoosePet(DelegateOnChoosePet callback, object callbackParam) {
    GameObject goDlg = Show();
    DlgPetsInBag dlg = goDlg.GetComponent<DlgPetsInBag>();
    dlg.showForWhat = SHOW_FOR_CHOOSE_PK;
    dlg.callback = callback;
    dlg.callbackParam = callbackParam;
    // Back is hidden, so this list cannot be left through Back.
    dlg.btnBack.gameObject.SetActive(false);
    return goDlg;
  }

  // series for show for chat attach
  public static GameObject ShowForChatAttach(DelegateOnChoosePet callback, object callbackParam) {
    GameObject goDlg = Show();
    DlgPetsInBag dlg = goDlg.GetComponent<DlgPetsInBag>();
    dlg.showForWhat = SHOW_FOR_CHAT_ATTACH;
    dlg.callback = callback;
    dlg.callbackParam = callbackParam;
    // Depth is raised by 500, so this panel draws over panels with lower depth.
    goDlg.GetComponent<UIPanel>().depth += 500;
    return goDlg;
  }

  public DelegateOnChoosePet callback;
  object callbackParam;

  const int SHOW_FOR_CHOOSE_PK = 1;
  const int SHOW_FOR_CHAT_ATTACH = 2;
  int showForWhat = 0;
}
