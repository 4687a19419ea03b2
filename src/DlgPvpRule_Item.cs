/*
 * One arena row in the rule list: SetArena fills its labels and images, and the info button opens
 * the detail dialog for the same arena.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgPvpRule_Item : MonoBehaviour
{
    public UILabel labName;

    public UILabel labCups;

    public UIButton btnInfo;

    public UITexture texArena;

    public UISprite sprLv;

    public GameObject goSplit;

    private ArenaInfo myArena;

    private void Start()
    {
        btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
    }

    private void OnBtnInfo()
    {
        DlgPvpArenaDetail.Show(myArena);
    }

    private void Update()
    {
    }

    public void SetArena(ArenaInfo info)
    {
        myArena = info;
        labName.text = myArena.GetName();
        labCups.text = myArena.cups + "+";
        texArena.mainTexture = Resources.Load("pvp/battle_sports" + myArena.arena) as Texture2D;
        // The sprite name joins arena and sec, e.g. arena 2 with sec 3 gives battle_sports2_3;
        // arena id 13 also shows the separator.
        sprLv.spriteName = string.Format("battle_sports{0}_{1}", myArena.arena, myArena.sec);
        goSplit.SetActive(myArena.id == 13);
    }
}
