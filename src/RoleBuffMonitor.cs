/*
 * Shows the main role's buffs as a grid of icons. It subscribes to the RoleBuffData and BuffMgr
 * events, and on either event or on enable BuildList clears the scroll view and creates one
 * StateIcon per entry in the buff table.
 */
using UnityEngine;
using PokeMon;

public class RoleBuffMonitor : MonitorBase
{
    public UIScrollView listIcon;

    // Use this for initialization
    void Start()
    {
        MonitorEvent("RoleBuffData");
        MonitorEvent("BuffMgr");
    }

    void OnBuffMgr(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnRoleBuffData(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnEnable()
    {
        BuildList();
    }

    void BuildList()
    {
        //清空列表
        for (int i = 0; i < listIcon.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while the
            // loop visits every child.
            GameObject.Destroy(listIcon.transform.GetChild(i).gameObject);
        }

        if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null)
            return;

        GameObject stateIconPrefab = Resources.Load("Dlg/Prefab/StateIcon") as GameObject;

        //依次创建列表
        int idx = 0;
        foreach (RoleBuffData buff in WorldProxy.instance.mainRole.buffMgr.table.Values)
        {
            GameObject go = GameObject.Instantiate(stateIconPrefab) as GameObject;
            go.transform.parent = listIcon.transform;
            go.transform.localScale = Vector3.one;
            // Icons fill four per row, right to left from x 90 in 60-unit steps, with rows going
            // down from y 30, so index 5 lands at (30, -30).
            go.transform.localPosition = new Vector3(90 - (idx % 4) * 60, 30 - (idx / 4) * 60, 0);
            go.GetComponent<StateIcon>().SetState(buff);
            idx++;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
