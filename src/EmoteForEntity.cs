/*
 * Pops up a short-lived emote icon over an entity. ShowForEntity creates the prefab under the
 * entity's "BoxAndName" child. It raises the popup 20 units when a visible name tag is found, on a
 * RoleMonitor or otherwise on an NpcMonitor. ShowEmote then picks the sprite by number and
 * destroys the popup after two seconds.
 */
using UnityEngine;

public class EmoteForEntity : MonoBehaviour
{
    public UISprite sprEmote;

    void Start()
    {
        // This halves the emote sprite's own scale, separate from the popup root scale of one set
        // in ShowForEntity.
        sprEmote.gameObject.transform.localScale = Vector3.one * 0.5f;
    }

    void Update()
    {

    }

    void ShowEmote(int what)
    {
        // The emote number is the sprite name, so 5 selects the sprite named "5".
        sprEmote.spriteName = what.ToString();
        Destroy(gameObject, 2);
    }

    static public void ShowForEntity(GameObject goEntity, int what)
    {
        Debug.Log("ShowEmoteForEntity " + what);
        GameObject go = Object.Instantiate(Resources.Load("prefab/emoteforentity")) as GameObject;
        go.transform.parent = goEntity.transform.Find("BoxAndName");
        Vector3 pt = Vector3.zero;
        RoleMonitor role = goEntity.GetComponent<RoleMonitor>();
        // A RoleMonitor is checked first; NpcMonitor is consulted only when no RoleMonitor is
        // present. Without a visible tag the popup stays at the origin.
        if (role != null)
        {
            if (role.sprNameTag != null && role.sprNameTag.gameObject.activeInHierarchy)
            {
                pt = new Vector3(0, 20, 0);
            }
        }
        else
        {
            NpcMonitor npc = goEntity.GetComponent<NpcMonitor>();
            if (npc != null)
            {
                if (npc.sprNameTag != null && npc.sprNameTag.gameObject.activeInHierarchy)
                {
                    pt = new Vector3(0, 20, 0);
                }
            }
        }
        

        go.transform.localPosition = pt;
        go.transform.localScale = Vector3.one;
        go.GetComponent<EmoteForEntity>().ShowEmote(what);
    }
}
