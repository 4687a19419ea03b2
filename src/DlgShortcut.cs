/*
 * Lists a role's shortcut items as tappable rows; ShowFor builds them right after ShowDlg. Only
 * the main role gets rows, and if it has no shortcuts the dialog shows a tip and destroys itself.
 * Tapping a ride item switches the ride through MainRoleCtrl.SetRide, and any tap closes the
 * dialog.
 */
using UnityEngine;
using PokeMon;

public class DlgShortcut : MonoBehaviour
{
    public UIButton btnBg;
    public UIButton btnClose;
    public UIScrollView listView;
    RoleProxy myRole;

    void Start()
    {
        btnBg.onClick.Add(new EventDelegate(OnBtnClose));
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
    }

    void OnBtnClose()
    {
        Destroy(gameObject);
    }

    void OnShortcutTap(int shortcutId)
    {
        // Non-ride items and non-main roles do nothing beyond closing the dialog.
        if (myRole.IsMainRole())
        {
            var info = ItemInfo.GetInfo(shortcutId);
            if (info.IsRide())
            {
                MainRoleCtrl.SetRide(shortcutId);
            }
        }
        Destroy(gameObject);
    }

    void Update()
    {

    }

    public void ShowFor(RoleProxy role)
    {
        myRole = role;
        GameObject prefab = Resources.Load("Dlg/DlgShortcut_Item") as GameObject;
        if (role.IsMainRole())
        {
            if (role.shortcutItems.Count == 0)
            {
                DlgTips.Show("你尚未设置快捷栏。\n可以在背包中选择物品放入快捷栏");
                Destroy(gameObject);
                return;
            }
            for (int i = 0; i < role.shortcutItems.Count; ++i)
            {
                ItemInfo info = ItemInfo.GetInfo(role.shortcutItems[i]);
                var go = Instantiate(prefab);
                go.transform.parent = listView.transform;
                go.transform.localScale = Vector3.one;
                // Rows go down 100 units each, starting from 0.
                go.transform.localPosition = new Vector3(0, -i * 100, 0);
                string text = info.GetName();
                if (info.IsRide())
                {
                    // The ride suffix depends on whether role.move.ride equals this item's id, so
                    // a tap toggles the current ride state.
                    if (role.move.ride == info.id)//已坐骑
                    {
                        text += " 关";
                    }
                    else
                    {
                        text += " 开";
                    }
                }
                go.GetComponent<DlgShortcut_Item>().SetShortcut(role.shortcutItems[i], text, OnShortcutTap);
            }
            listView.ResetPosition();
        }
    }

    public static void Show(RoleProxy role)
    {
        var go = DlgUtil.ShowDlg("Dlg/DlgShortcut");
        go.GetComponent<DlgShortcut>().ShowFor(role);
    }
}
