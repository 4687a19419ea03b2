/*
 * Builds a scrollable list of every arena, one prefab item per arena, adding one item per frame.
 * It then scrolls so that the player's current arena, looked up from their cup count, is in view.
 */
using LitJson;
using PokeMon;
using System.Collections;
using UnityEngine;

public class DlgPvpRule : MonoBehaviour
{
    public UIButton btnBack;

    public UIScrollView listView;

    private void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(BuildList());
    }

    private void OnBtnBack()
    {
        Object.Destroy(base.gameObject);
    }

    private IEnumerator BuildList()
    {
        GameObject prefab = Resources.Load("Dlg/DlgPvpRule_Item") as GameObject;
        ArenaInfo curArena = ArenaInfo.GetByCups(WorldProxy.instance.mainRole.pvpData.cup);
        GameObject curItem = null;
        float curArenaY = 0f;
        yield return null;
        foreach (ArenaInfo info in ArenaInfo.table.Values)
        {
            GameObject item = Object.Instantiate(prefab);
            item.transform.parent = listView.transform;
            item.transform.localScale = Vector3.one;
            // childCount already includes the new item, so the first item sits at 1000 - 800 = 200
            // and the second at -600.
            item.transform.localPosition = new Vector3(0f, 1000 - listView.transform.childCount * 800);
            item.GetComponent<DlgPvpRule_Item>().SetArena(info);
            if (curArena == info)
            {
                curArenaY = 1000 - listView.transform.childCount * 800;
                curItem = item;
            }
            yield return null;
        }
        // Moving the view and the clip offset by opposite amounts keeps the clipped region over
        // the current arena's item; if no arena matched, curArenaY stays 0.
        listView.transform.localPosition = new Vector3(0f, -curArenaY);
        listView.panel.clipOffset = new Vector2(0f, curArenaY);
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgPvpRule");
    }
}
