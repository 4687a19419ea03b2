/*
 * One medal row. Create loads and parents the prefab, places it by the parent's child count, fills
 * it through SetMedal and stores the tap callback, which OnTap calls with the medal id. SetMedal
 * greys the icon and background for medals the main role does not own and sets them to white
 * otherwise.
 */
using UnityEngine;
using PokeMon;

public class DlgMedal_Item : MonoBehaviour
{
    public UISprite sprIcon;
    public UILabel labName;
    public UISprite sprBg;

    DelegateIntParam callback;
    int myMedal;
    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap()
    {
        callback(myMedal);
    }

    public void SetMedal(int medalId)
    {
        myMedal = medalId;
        MedalInfo info = InfoMgr<MedalInfo>.GetInfo(medalId);
        sprIcon.spriteName = info.icon;
        labName.text = info.GetName();
        if (WorldProxy.instance.mainRole.medalMgr.FindById(medalId) == null)
        {
            sprBg.color = Color.gray;
            sprIcon.color = Color.gray;
        }
        else
        {
            sprBg.color = Color.white;
            sprIcon.color = Color.white;
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    public static DlgMedal_Item Create(Transform tParent, int medal, DelegateIntParam callback)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Dlg/prefab/DlgMedal_item")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        // After parenting, childCount already includes this row, so in an empty list the first row
        // sits at 450 - 90 = 360 and each following row 90 lower.
        go.transform.localPosition = new Vector3(0.0f, 450 - tParent.childCount * 90);
        DlgMedal_Item item = go.GetComponent<DlgMedal_Item>();
        item.SetMedal(medal);
        item.callback = callback;
        return item;
    }
}
