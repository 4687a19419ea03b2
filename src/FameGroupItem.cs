/*
 * Acts as a collapsible group header in a list whose rows are 100 units apart. Opening pushes
 * every sibling below it down by one row per group entry and adds FameItem rows underneath;
 * closing destroys those rows and tweens the lower siblings back up by the same amount.
 */
using UnityEngine;
using PokeMon;
using System.Collections.Generic;

public class FameGroupItem : MonoBehaviour {

    public UILabel labGroup;
    public UISprite sprArrowR;
    public UISprite sprArrowDown;
    public UIButton btn;

    bool bOpen;
    FameInfo myInfo;

    List<GameObject> subItems=new List<GameObject>();

	// Use this for initialization
	void Start () {
        btn.onClick.Add(new EventDelegate(OnTap));
        RefreshArrow();
	}

    void OnTap() {
        bOpen = !bOpen;
        RefreshArrow();

        if (bOpen)
        {
            List<FameInfo> sames = myInfo.GetAllInSameGroup();

            // Siblings are shifted before the new rows are parented, so the new rows are not
            // moved. A header at y 420 with three entries pushes the lower rows down 300 and
            // places its own rows at 320, 220 and 120.
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y)
                {
                    transform.parent.GetChild(i).localPosition += new Vector3(0, -sames.Count * 100);
                }
            }

            GameObject itemPrefab = Resources.Load("dlg/prefab/fameitem") as GameObject;
            int idx = 0;
            foreach (FameInfo info in sames)
            {
                GameObject go = GameObject.Instantiate(itemPrefab) as GameObject;
                go.transform.parent = transform.parent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = transform.localPosition + new Vector3(0, -100 * ++idx);
                go.GetComponent<FameItem>().SetFame(info);
                subItems.Add(go);
            }
        }
        else
        {
            foreach (GameObject go in subItems)
            {
                GameObject.Destroy(go);
            }

            for (int i = 0; i < transform.parent.childCount; i++)
            {
                if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y)
                {
                    // The shift back uses subItems.Count, so subItems is cleared only after this
                    // loop.
                    TweenPosition.Begin(transform.parent.GetChild(i).gameObject, 0.2f, transform.parent.GetChild(i).localPosition + new Vector3(0, subItems.Count * 100));
                }
            }
            subItems.Clear();
    }
    }

    void RefreshArrow() {
        sprArrowDown.enabled = bOpen;
        sprArrowR.enabled = !bOpen;
    }

	// Update is called once per frame
	void Update () {
	
	}

    public void SetGroup(FameInfo g) {
        myInfo = g;
        // The group label is picked by the current StrInfo.language.
        labGroup.text = g.g[StrInfo.language];
        RefreshArrow();
    }

    /// <summary>
    /// The item is parented before childCount is read, so it counts itself: the first header sits
    /// at 620 - 100 = 520.
    /// </summary>
    public static void Create(Transform tParent, FameInfo g) {
        GameObject itemPrefab = Resources.Load("Dlg/Prefab/FameGroupItem") as GameObject;
        GameObject go = GameObject.Instantiate(itemPrefab) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 620 - tParent.childCount * 100);
        go.GetComponent<FameGroupItem>().SetGroup(g);
    }
}
