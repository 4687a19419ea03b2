/*
 * Arranges the main role's pet teams: a 3x7 grid of box icons and a row of six team icons let the
 * player page through teams 1 to 5 and boxes 0 to 40, pick a pet, add or remove it from the
 * current team, and move it one slot left or right. A selection comes in through OnPetChanged,
 * which uses the toggle name as the pet guid, and goes to SetPet, which updates the detail panel,
 * the add-button label and the swap arrows. Each team edit goes through teamMgr, then the icons
 * are redrawn and SaveTeamToServer sends the team as JSON. Show calls InitDlg right after
 * instantiating, before Start, so the first SetTeam runs while the icon lists are still empty and
 * the icons appear only when Start calls InitBox.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using PokeMon;

public class DlgTeamMgr : MonoBehaviour
{
    /// <summary>
    /// Selected pet; null means nothing is selected, and RefreshTeam then switches every team
    /// icon's toggle on.
    /// </summary>
    public PetData curPet = null;

    public GameObject petsInTeam = null;
    public GameObject petsPool = null;
    public UIButton btnBack = null;

    PetDetail petDetail = null;

    /// <summary>
    /// Last started instance, assigned in Start.
    /// </summary>
    public static DlgTeamMgr cs = null;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        cs = this;
        btnBack.onClick.Add(new EventDelegate(this.OnBtnBack));

        btnAdd.onClick.Add(new EventDelegate(this.OnBtnAdd));
        btnTeamPrev.onClick.Add(new EventDelegate(this.OnTeamPrev));
        btnTeamNext.onClick.Add(new EventDelegate(this.OnTeamNext));
        btnBoxLeft.onClick.Add(new EventDelegate(this.OnBtnBoxLeft));
        btnBoxRight.onClick.Add(new EventDelegate(this.OnBtnBoxRight));

        btnSwapLeft.onClick.Add(new EventDelegate(this.OnBtnSwapLeft));
        btnSwapRight.onClick.Add(new EventDelegate(this.OnBtnSwapRight));

        // PetDetail.Create receives this dialog's transform.
        petDetail = PetDetail.Create(this.transform);

        // Creates all box and team icons once and starts on box 0.
        InitBox(0);
    }

    /// <summary>
    /// Finds the selected pet among the first six team slots and moves it one slot earlier, e.g.
    /// [A,B,C] with C selected (index 2) becomes [A,C,B]. A pet already in slot 0 or not found (-1)
    /// leaves the team unchanged. Reads curPet.guid, so a pet must be selected.
    /// </summary>
    void OnBtnSwapLeft()
    {
        var teamMgr = WorldProxy.instance.mainRole.teamMgr;

        var team = teamMgr.FindById(curTeam);
        int idx = -1;
        for (int i = 0; i < 6 && i < team.pets.Count; i++)
        {
            if (team.pets[i] == curPet.guid)
            {
                idx = i;
                break;
            }
        }

        if (idx > 0)
        {
            team.pets.RemoveAt(idx);
            team.pets.Insert(idx - 1, curPet.guid);
            RefreshTeam();
            RefreshGoSwap();
            SaveTeamToServer();
        }
    }

    /// <summary>
    /// Mirror of OnBtnSwapLeft that moves the pet one slot later, e.g. [A,B,C] with A selected
    /// becomes [B,A,C].
    /// </summary>
    void OnBtnSwapRight()
    {
        var teamMgr = WorldProxy.instance.mainRole.teamMgr;

        var team = teamMgr.FindById(curTeam);
        int idx = -1;
        for (int i = 0; i < 6 && i < team.pets.Count; i++)
        {
            if (team.pets[i] == curPet.guid)
            {
                idx = i;
                break;
            }
        }

        // A pet in the last slot fails this test and stays put.
        if (idx < team.pets.Count - 1)
        {
            team.pets.RemoveAt(idx);
            team.pets.Insert(idx + 1, curPet.guid);
            RefreshTeam();
            RefreshGoSwap();
            SaveTeamToServer();
        }
    }

    /// <summary>
    /// Icon scripts created by InitBox; they are refreshed in place and never recreated.
    /// </summary>
    private List<PetIconInTeamMgr> iconsInBox = new List<PetIconInTeamMgr>();
    private List<PetIconInTeamMgr> iconsInTeam = new List<PetIconInTeamMgr>();

    /// <summary>
    /// Lays out 21 box icons in 3 rows of 7 with 100-unit spacing from (-300,100), each told its
    /// index i*7+j (row 1, column 2 is index 9 at (-100,0)), then 6 team icons at x = -250 to 250
    /// for slots 0 to 5.
    /// </summary>
    void InitBox(int idx)
    {
        curBox = idx;

        var go = Resources.Load("Dlg/prefab/peticoninteammgr") as GameObject;

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                var petIcon = GameObject.Instantiate(go) as GameObject;
                petIcon.transform.parent = box.transform;
                petIcon.transform.localScale = Vector3.one;
                petIcon.transform.localPosition = new Vector3(-300 + j * 100, 100 - i * 100, 0);

                var script = petIcon.GetComponent<PetIconInTeamMgr>();
                script.SetPetInBox(i * 7 + j, this);

                iconsInBox.Add(script);
            }
        }

        for (int x = 0; x < 6; x++)
        {
            var petIcon = GameObject.Instantiate(go) as GameObject;
            petIcon.transform.parent = petsInTeam.transform;
            petIcon.transform.localScale = Vector3.one;
            petIcon.transform.localPosition = new Vector3(-250 + 100 * x, 0, 0);

            var script = petIcon.GetComponent<PetIconInTeamMgr>();
            script.SetPetInTeam(x, this);

            iconsInTeam.Add(script);
        }
    }

    /// <summary>
    /// Wraps team 1 back to 5.
    /// </summary>
    void OnTeamPrev()
    {
        --curTeam;
        if (curTeam <= 0)
            curTeam = 5;

        SetTeam(curTeam);
    }

    /// <summary>
    /// Wraps team 5 back to 1.
    /// </summary>
    void OnTeamNext()
    {
        ++curTeam;
        if (curTeam > 5)
            curTeam = 1;

        SetTeam(curTeam);
    }


    /// <summary>
    /// Sends the whole current team as JSON under the "SetTeam" message.
    /// </summary>
    void SaveTeamToServer()
    {
        WorldProxy.instance.SendDataToServer("SetTeam", WorldProxy.instance.mainRole.teamMgr.FindById(curTeam).ToJsonData());
    }

    /// <summary>
    /// Adds the selected pet to the current team or removes it, saves, and redraws the team, box
    /// and button.
    /// </summary>
    void OnBtnAdd()
    {
        if (curPet == null)
            return;

        WorldProxy.instance.mainRole.teamMgr.TogglePetInTeam(curPet.guid, curTeam);

        // curPet is cleared when the pet left the team, so RefreshBtnAdd below offers adding.
        if (!WorldProxy.instance.mainRole.teamMgr.FindById(curTeam).pets.Contains(curPet.guid))
        {
            curPet = null;
        }

        SaveTeamToServer();

        RefreshTeam();
        RefreshBox();
        RefreshBtnAdd();

    }

    /// <summary>
    /// Box 0 replaces the numbered label with its own text key.
    /// </summary>
    void RefreshBox()
    {
        labBoxId.text = string.Format(StrInfo.GetVal("盒子{0}"), curBox);
        if (curBox == 0)
        {
            labBoxId.text = StrInfo.GetVal("随行");
        }

        foreach (var icon in iconsInBox)
        {
            // Each icon redraws itself from its own index and this dialog.
            icon.Refresh();
        }
    }

    /// <summary>
    /// Public so icons can request a redraw.
    /// </summary>
    public void RefreshTeam()
    {
        foreach (var icon in iconsInTeam)
        {
            icon.Refresh();
            if (curPet == null)
            {
                icon.tog.value = true;
                Debug.Log("SetToggleTrue" + icon.tog.name);
            }
        }
    }


    /// <summary>
    /// Toggle callback: only a toggle switching on counts, and a guid that petMgr cannot find is
    /// ignored.
    /// </summary>
    public void OnPetChanged()
    {
        if (UIToggle.current.value)
        {
            string guid = UIToggle.current.name;
            PetData pet = PokeMon.WorldProxy.instance.mainRole.petMgr.Find(guid);
            if (pet != null)
                SetPet(pet);
        }
    }


    /// <summary>
    /// Places the swap arrows under the selected pet's slot using the team-icon spacing (slot 2
    /// gives x = -50) and hides them when the pet is not in the first six slots. Reads curPet.guid,
    /// so a pet must be selected.
    /// </summary>
    void RefreshGoSwap()
    {
        var teamMgr = WorldProxy.instance.mainRole.teamMgr;

        var team = teamMgr.FindById(curTeam);
        for (int i = 0; i < 6 && i < team.pets.Count; i++)
        {
            if (team.pets[i] == curPet.guid)
            {
                goSwap.gameObject.SetActive(true);
                goSwap.transform.localPosition = new Vector3(-250 + i * 100, -80);
                goSwap.transform.localScale = 0.8f * Vector3.one;
                return;
            }
        }
        goSwap.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates the current team through InitTeam if it does not exist yet, so the Contains check
    /// below has a list to search.
    /// </summary>
    void RefreshBtnAdd()
    {
        var teamMgr = WorldProxy.instance.mainRole.teamMgr;
        var team = teamMgr.FindById(curTeam);
        if (team == null)
        {
            team = teamMgr.InitTeam(curTeam);
        }

        if (curPet != null && team.pets.Contains(curPet.guid))
        {
            labBtnAdd.text = StrInfo.GetVal("移出队伍");
        }
        else
        {
            labBtnAdd.text = StrInfo.GetVal("加入队伍");
            // A pet outside the team cannot be swapped, so the arrows are hidden.
            goSwap.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Order matters: curPet is set first because RefreshBtnAdd and RefreshGoSwap both read it.
    /// </summary>
    public void SetPet(PetData pet)
    {
        curPet = pet;
        petDetail.SetPet(curPet, true);
        RefreshBtnAdd();
        RefreshGoSwap();
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
        ResMgr.PlaySndForCond("地图关闭电脑");
    }

    public UILabel labTeamId;
    public UIButton btnTeamPrev;
    public UIButton btnTeamNext;
    public UIButton btnAdd;
    public UILabel labBtnAdd;

    public UILabel labBoxId;
    public UIButton btnBoxLeft;
    public UIButton btnBoxRight;
    public UIWidget box;
    public UIButton btnSwapLeft;
    public UIButton btnSwapRight;
    public UIWidget goSwap;

    /// <summary>
    /// Team number, cycled from 1 to 5 by the prev and next buttons.
    /// </summary>
    public int curTeam = 1;
    /// <summary>
    /// Box number, cycled from 0 to 40 by the box buttons.
    /// </summary>
    public int curBox = 0;

    /// <summary>
    /// Wraps box 0 to 40.
    /// </summary>
    void OnBtnBoxLeft()
    {
        curBox--;
        if (curBox < 0)
            curBox = 40;

        RefreshBox();
    }

    /// <summary>
    /// Wraps box 40 to 0.
    /// </summary>
    void OnBtnBoxRight()
    {
        curBox++;
        if (curBox > 40)
            curBox = 0;

        RefreshBox();
    }

    /// <summary>
    /// Picks the team from "tid", then lets a non-empty "param" string override it. A non-numeric
    /// param makes Convert.ToInt32 throw. A null json keeps the current curTeam.
    /// </summary>
    void InitDlg(JsonData json)
    {
        if (json != null)
        {
            if (json.Keys.Contains("tid"))
            {
                curTeam = (int)json["tid"];
            }

            if (json.Keys.Contains("param"))
            {
                string param = (string)json["param"];
                if (!string.IsNullOrEmpty(param))
                {
                    curTeam = System.Convert.ToInt32(param);
                }
            }
        }

        SetTeam(curTeam);
    }

    /// <summary>
    /// Switching team clears the selection and hides the swap arrows before the redraw.
    /// </summary>
    void SetTeam(int t)
    {
        curTeam = t;
        labTeamId.text = string.Format(StrInfo.GetVal("队伍{0}"), t);
        curPet = null;
        goSwap.gameObject.SetActive(false);
        RefreshTeam();
        RefreshBox();
    }


    // Update is called once per frame
    void Update()
    {

    }

    private Dictionary<string, GameObject> goList = new Dictionary<string, GameObject>();

    /// <summary>
    /// Opens the dialog without the open sound and hands it the team id as "tid".
    /// </summary>
    public static void Show(int teamId)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgTeamMgr", false);
        JsonData json = new JsonData();
        json["tid"] = teamId;
        var script = go.GetComponent<DlgTeamMgr>();
        script.InitDlg(json);
    }


}
