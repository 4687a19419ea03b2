/*
 * Lists the map rectangles picked by a tap as toggles and shows the intro text for the selected
 * one from MapInfo.dictWorldMapIntro. Show opens the dialog only for a non-empty list and passes
 * that list to SetTapList; Start hooks each toggle to OnBtn.
 */
using UnityEngine;
using Tiled2Unity;
using System.Collections.Generic;
using PokeMon;

public class DlgWorldMapIntro : MonoBehaviour {

    public UIButton btnBack;
    public UIToggle[] btns;
    public UILabel labIntro;

	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        foreach (UIToggle btn in btns)
        {
            btn.onChange.Add(new EventDelegate(OnBtn));
        }
	}

    void OnBtnBack()
    {
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Reacts only when a toggle turns on, using its GameObject name, set by SetTapList, as the
    /// lookup key; a name without an entry clears the text.
    /// </summary>
    void OnBtn()
    {
        if (UIToggle.current.value)
        {
            string mapName = UIToggle.current.name;
            Debug.Log("tap " + mapName);
            if (MapInfo.dictWorldMapIntro.ContainsKey(mapName))
            {
                labIntro.text = MapInfo.dictWorldMapIntro[mapName];
            }
            else
            {
                labIntro.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Fills one toggle per rectangle in order and hides the rest, so rectangles beyond btns.Length
    /// are not shown. The first name that has intro text is selected and its text shown.
    /// </summary>
    void SetTapList(List<RectangleObject> tapList)
    {
        labIntro.text = string.Empty;
        for (int i = 0; i < btns.Length; i++)
        {
            if (i < tapList.Count)
            {
                btns[i].gameObject.SetActive(true);
                btns[i].name = tapList[i].name;
                btns[i].GetComponentInChildren<UILabel>().text = tapList[i].name;
                if (string.IsNullOrEmpty(labIntro.text) && MapInfo.dictWorldMapIntro.ContainsKey(tapList[i].name))
                {
                    btns[i].value = true;
                    labIntro.text = MapInfo.dictWorldMapIntro[tapList[i].name];
                }
            }
            else
            {
                btns[i].gameObject.SetActive(false);
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}

    public static void Show(List<RectangleObject> tapList)
    {
        if (tapList.Count == 0)
        {
            return;
        }
        GameObject go=DlgUtil.ShowDlg("Dlg/DlgWorldMapIntro",false);
        go.GetComponent<DlgWorldMapIntro>().SetTapList(tapList);
    }
}
