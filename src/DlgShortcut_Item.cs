/*
 * One shortcut row: SetShortcut stores the item id, label text and callback, and a tap passes the
 * id to that callback. SetShortcut must therefore run before the first tap.
 */
using UnityEngine;
using PokeMon;

public class DlgShortcut_Item : MonoBehaviour
{
    public UILabel labText;
    int myId;
    DelegateIntParam myCallback;

    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap()
    {
        myCallback(myId);
    }

    void Update()
    {

    }

    public void SetShortcut(int item_id, string title, DelegateIntParam callback)
    {
        myId = item_id;
        labText.text = title;
        myCallback = callback;
    }
}
