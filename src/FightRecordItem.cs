/*
 * Displays one fight record row. Create instantiates the prefab under a parent and calls
 * SetRecord, which fills the kill score, both sides' names, a placeholder guild, the fight time,
 * the view count and six pet slots per side. Refresh then marks rows whose guid is in
 * recordAlreadyView. The view button plays the record, raises the shown view count and sends the
 * guid to the server.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class FightRecordItem : MonoBehaviour {
    
    public UISprite[] sprGuild;
    
    public UILabel labStarVs;
    public UILabel[] labName;
    public UILabel[] labGuild;

    public UISprite[] sprMyPets;
    public UISprite[] sprEnemyPets;

    public UILabel[] labMyPetsLv;
    public UILabel[] labEnemyPetsLv;

    public UILabel labPlayTimes;
    public UILabel labFightTime;

    public UIButton btnView;

    FightRecord thisRecord;

    // Use this for initialization
    void Start()
    {
        btnView.onClick.Add(new EventDelegate(OnBtnView));
    }

    void OnBtnView() {
        WorldProxy.instance.OnPlayFightRecord(thisRecord.ToJsonData());
        FightMonitor.Show(WorldProxy.instance.fightRecord);
        // The count is raised only locally; the server is sent just the guid through ViewRecord.
        thisRecord.play_times += 1;
        labPlayTimes.text = string.Format(StrInfo.GetFormatVal("{0}次观看"), thisRecord.play_times);

        JsonData jsaddview = new JsonData();
        jsaddview["guid"] = thisRecord.guid;
        WorldProxy.instance.SendDataToServer("ViewRecord", jsaddview);
    }
	// Update is called once per frame
	void Update () {
	
	}

    void SetRecord(FightRecord fr) {
        // The GameObject is named after the record's guid.
        name = fr.guid;
        thisRecord = fr;

        labStarVs.text = string.Format("{0} - {1}", thisRecord.kill[0], thisRecord.kill[1]);
        // Index 0 fills the My arrays and index 1 the Enemy arrays throughout.
        for (int i = 0; i < 2; i++)
        {
            labName[i].text = thisRecord.side[i].name;
            labGuild[i].text = StrInfo.GetVal("无公会");
            sprGuild[i].spriteName = "battle_tv_emptyleague";
        }

        labFightTime.text = Timer.ToDateTime(thisRecord.t).ToString("yyyy-MM-dd HH:mm:ss");
        labPlayTimes.text = string.Format(StrInfo.GetFormatVal("{0}次观看"), fr.play_times);

        thisRecord.RestorePersonData();

        // Covers slots 0 to 5 for each side. An empty slot hides the parent object of its icon
        // sprite; a filled slot gets the icon and "lv." plus the level, such as "lv.35".
        for (int j = 0; j < 6; j++)
        {
            for (int i = 0; i < 2; i++)
            {
                PetData pet = thisRecord.teams[i].GetByIdx(j);
                if (pet == null)
                {
                    if (i == 0)
                    {
                        sprMyPets[j].transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        sprEnemyPets[j].transform.parent.gameObject.SetActive(false);
                    }
                    continue;
                }

                if (i == 0)
                {
                    sprMyPets[j].spriteName = pet.IconName();
                    labMyPetsLv[j].text = "lv." + pet.lv;
                }
                else
                {
                    sprEnemyPets[j].spriteName = pet.IconName();
                    labEnemyPetsLv[j].text = "lv." + pet.lv;
                }
            }
        }

        Refresh();
    }

    void Refresh() {
        // Viewed records show the score panel and switch to the battle_tv_bg2 background; other
        // rows hide the panel and keep the prefab's sprite.
        bool isview = WorldProxy.instance.recordAlreadyView.Contains(thisRecord.guid);
        labStarVs.transform.parent.gameObject.SetActive(isview);
        if (isview)
        {
            GetComponent<UISprite>().spriteName = "battle_tv_bg2";
        }
    }

   public static FightRecordItem Create(Transform tParent, Vector3 pos, FightRecord fr) {
       
       GameObject go =  GameObject.Instantiate(Resources.Load("Dlg/prefab/FightRecordItem")) as GameObject;
       go.transform.parent = tParent;
       go.transform.localScale = Vector3.one;
       go.transform.localPosition = pos;
       
       FightRecordItem item = go.GetComponent<FightRecordItem>();
       item.SetRecord(fr);
       return item;
   }
}
