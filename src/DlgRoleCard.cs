/*
 * Shows a player's profile card for a role id. Refresh reads the card from WorldProxy's cache and
 * fills in name, id, title, PvP level, cups, arena and head icon. If the card is not cached yet,
 * the dialog stays unfilled until a RoleCard event for the same role id arrives and triggers
 * Refresh again.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgRoleCard : MonitorBase
{
    public UIButton btnClose;

    public GameObject goIconParent;

    public UILabel labName;

    public UILabel labLv;

    public UITexture texArena;

    public UILabel labArena;

    public UILabel labId;

    public UILabel labTitle;

    public UILabel labTujian;

    public UILabel labCup;

    public UISprite sprGuild;

    public UILabel labGuild;

    private int myRoleId;

    private void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        MonitorEvent("RoleCard");
    }

    private void OnRoleCard(WorldEvent oneEvent)
    {
        if (oneEvent.GetJsonInt("roleid") == myRoleId)
        {
            Refresh();
        }
    }

    private void OnBtnClose()
    {
        Object.Destroy(base.gameObject);
    }

    private void SetRoleCard(int RoleId)
    {
        myRoleId = RoleId;
        Refresh();
    }

    private void Refresh()
    {
        RoleCard roleCard = WorldProxy.instance.GetRoleCard(myRoleId);
        if (roleCard == null)
        {
            return;
        }
        labName.text = roleCard.id.name;
        labId.text = StrInfo.GetVal("ID") + ":" + roleCard.id.serial;
        labTitle.text = StrInfo.GetVal("称号") + ":";
        if (roleCard.title > 0)
        {
            labTitle.text += TitleInfo.GetInfo(roleCard.title).GetName();
        }
        labTujian.text = StrInfo.GetVal("图鉴") + ":";
        labLv.text = roleCard.pvp.lv.ToString();
        labCup.text = StrInfo.GetNumberString(roleCard.pvp.cup);
        ArenaInfo arena = ArenaInfo.GetByCups(roleCard.pvp.cup);
        // Arena ids come in groups of three, e.g. id 5 gives num 2 and tier 2, and the tier
        // selects the arena texture.
        int num = 1 + (arena.id - 1) % 3;
        int tier = 1 + (arena.id - 1) / 3;
        labArena.text = arena.GetName();
        texArena.mainTexture = Resources.Load<Texture2D>("pvp/battle_sports" + tier);
        // The guild sprite and label are cleared on every Refresh.
        sprGuild.spriteName = string.Empty;
        labGuild.text = string.Empty;
        // Old head icons are removed first, because Refresh can run again on each matching event.
        NGUITools.DestroyChildren(goIconParent.transform);
        RoleLihuiInDlg.CreateHeadIcon(goIconParent.transform, roleCard.sex, roleCard.lihui);
    }

    private void Update()
    {
    }

    public static GameObject Show(int roleId)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgRoleCard");
        go.GetComponent<DlgRoleCard>().SetRoleCard(roleId);
        return go;
    }
}
