/*
 * Lists every TitleInfo, shows the selected title's name, unlock text and buff, and lets the
 * player wear or remove it. Selection comes from a tap on a TitleItem or, on first build, from the
 * first title traversed. Activating changes the role's title locally, sends it to the server, and
 * asks the self-info dialog to refresh.
 */
using System;
using PokeMon;
using UnityEngine;

public class DlgTitle : MonoBehaviour
{
    private void Start()
    {
        this.btnBack.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnBack)));
        this.btnActive.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnActive)));
        this.RefreshList();
    }

    private void OnBtnBack()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void OnBtnActive()
    {
        // Pressing on the title already worn sets 0, which clears it. Otherwise the selected title
        // is worn.
        if (WorldProxy.instance.mainRole.visual.title == this.curTitle.id)
        {
            WorldProxy.instance.mainRole.visual.title = 0;
        }
        else
        {
            WorldProxy.instance.mainRole.visual.title = this.curTitle.id;
        }
        WorldProxy.instance.SendDataToServer("SetTitle", "tid", WorldProxy.instance.mainRole.visual.title);
        this.RefreshCurTitle();
        DlgUtil.RefreshDlg("Dlg/DlgSelfInfo");
    }

    private void OnTapTitle(TitleInfo info)
    {
        this.curTitle = info;
        this.RefreshCurTitle();
    }

    private void RefreshCurTitle()
    {
        this.labCurTitle.text = this.curTitle.GetName();
        this.labUnlock.text = this.curTitle.GetDesc();
        this.labEffect.text = this.curTitle.buff;
        Title title = WorldProxy.instance.mainRole.titleMgr.FindById(this.curTitle.id);
        // The button shows when the title is owned or currently worn, so a worn title can still be
        // removed.
        this.btnActive.gameObject.SetActive(title != null || WorldProxy.instance.mainRole.visual.title == this.curTitle.id);
        if (WorldProxy.instance.mainRole.visual.title == this.curTitle.id)
        {
            this.labActive.text = StrInfo.GetVal("取消激活");
        }
        else
        {
            this.labActive.text = StrInfo.GetVal("激活");
        }
    }

    private void RefreshList()
    {
        // Builds only when the list has no children, and the first title traversed becomes the
        // default selection.
        if (this.list.transform.childCount == 0)
        {
            InfoMgr<TitleInfo>.Traversal(delegate (TitleInfo info)
            {
                TitleItem titleItem = TitleItem.Create(this.list.transform, info, new TitleItem.TitleTapCallback(this.OnTapTitle));
                if (this.curTitle == null)
                {
                    this.curTitle = info;
                    this.RefreshCurTitle();
                }
            });
        }
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgTitle", true);
    }

    public UILabel labCurTitle;

    public UILabel labUnlock;

    public UILabel labEffect;

    public UIButton btnActive;

    public UILabel labActive;

    public UIButton btnBack;

    public UIScrollView list;

    private TitleInfo curTitle;
}
