/*
 * A chat dialog with a public tab (index 0) and a whisper tab (index 1). Once created it stays
 * alive: hiding moves it to (2048, 2048), and the static cs holds the live instance. DoSend turns
 * [url=...][...][/url] tags into pet attachments before sending a Chat packet. OnChatPublic and
 * OnChatPrivate drop messages from blacklisted senders. wdCur holds the open whisper partner; it
 * is set by WhisperTo or TurnToWhisperTarget and read by DoSend and RefreshWhisperContent.
 */
using System;
using System.IO;
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgChat: MonitorBase
{
    /// <summary>
    /// Set in Awake only when empty and cleared in OnDestroy only by the same instance, so a second
    /// copy never replaces the first.
    /// </summary>
    public static DlgChat cs = null;

    public UIInput chatInput;
    public UIButton btnSend;
    public UIButton btnLaba;
    public UILabel labLabaCnt;
    public UIButton btnAttachment;

    public UILabel labNotice;
    public UIButton btnCloseNotice;
    public UIButton btnClose;

    public UIToggle[] channels;
    public UILabel[] tabText;
    public UIWidget[] tabContent;
    public UIScrollView[] tabList;
    public UISlider[] tabSlider;
    public UISprite bgCenter;
    public UILabel labTopTitle;

    public UIButton btnPetInBag;
    public UIButton btnPetInComputer;
    public UIButton btnItems;

    public UIWidget containerBot;

    int curTab = 0;
    bool bUseLaba;
    string[] tabName = new string[] { "公开(频道{0})", "私聊"};

    public GameObject goWhisperLeft;
    public GameObject goWhisperRight;

    public UILabel labWhisperTargetName;
    public UIButton btnBackToWhisperList;
    public UIScrollView listWhisperList;
    public UIScrollView listWhisperContent;

    // Use this for initialization
    void Awake()
    {
        if (cs == null)
        {
            cs = this;
        }
    }

    public override void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
        base.OnDestroy();
    }
	
    void Start()
    {
        labTopTitle.text = StrInfo.GetVal("聊天");
        chatInput.onSubmit.Add(new EventDelegate(OnBtnSend));
        chatInput.onChange.Add(new EventDelegate(OnInputChange));
        chatInput.label.supportEncoding = true;
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        btnSend.onClick.Add(new EventDelegate(OnBtnSend));
        btnLaba.onClick.Add(new EventDelegate(OnLaba));

        btnAttachment.onClick.Add(new EventDelegate(OnBtnAttach));
        btnPetInBag.onClick.Add(new EventDelegate(OnBtnPetInBag));
        btnPetInComputer.onClick.Add(new EventDelegate(OnBtnPetInComputer));
        btnItems.onClick.Add(new EventDelegate(OnBtnItems));
        btnBackToWhisperList.onClick.Add(new EventDelegate(OnBtnBackToWhisperList));
        btnCloseNotice.onClick.Add(new EventDelegate(DisableNotice));

        labNotice.gameObject.SetActive(false);
        // Sends a ChatWarning request carrying the current timestamp.
        WorldProxy.instance.SendDataToServer("ChatWarning", "ts", Timer.TimestampNow());

        // Each toggle is named after its index so OnChannelChanged can recover the tab from
        // UIToggle.current.name. channels may have at most two entries to match tabName, and
        // tabText needs as many.
        for (int i = 0; i < channels.Length; i++)
        {
            tabText[i].text = string.Format(StrInfo.GetVal(tabName[i]), UserBaseInfo.instance.myChannel);
            channels[i].name = i.ToString();
            channels[i].onChange.Add(new EventDelegate(OnChannelChanged));
        }

        MonitorEvent("ChatWarning");
        MonitorEvent("ItemData");
        RefreshLaba();
    }

    void OnItemData(WorldEvent oneEvent)
    {
        RefreshLaba();
    }

    void OnLaba()
    {
        DoSend(true);
    }

    int GetLabaCount()
    {
        // The item id comes from the laba_itemid constant, with 0 as the fallback.
        return WorldProxy.instance.mainRole.GetItemMgr().GetItemCount(ConstVal.GetVal("laba_itemid", 0));
    }

    void RefreshLaba()
    {
        labLabaCnt.text = GetLabaCount().ToString();
    }

    void OnChatWarning(WorldEvent oneEvent)
    {
        labNotice.text = oneEvent.GetJsonStr("msg");
        labNotice.gameObject.SetActive(true);
        // Each warning schedules its own hide after 10 seconds; the close button calls
        // DisableNotice directly.
        Invoke("DisableNotice", 10f);
    }

    void DisableNotice()
    {
        labNotice.gameObject.SetActive(false);
    }

    /// <summary>
    /// Derives the list height from where the bottom bar sits, on a 1280-high layout. With
    /// containerBot at y = -640, height = 640 - 208 - 86 + 640 = 986, and the background centre
    /// lands at 640 - 208 - 493 = -61. The content then gets 978 and the slider 938. With the bar
    /// raised to -520, the height is 866.
    /// </summary>
    void RecalcListHeight()
    {
        int TOP_HEIGHT = 208;
        int BOT_HEIGHT = 86;
        int height = 1280/2 - TOP_HEIGHT - BOT_HEIGHT - Convert.ToInt32(containerBot.transform.localPosition.y);

        bgCenter.height = height;
        bgCenter.transform.localPosition = new Vector3(0, 1280/2 - TOP_HEIGHT - height / 2);

        height -= 8;
        tabContent[curTab].height = height;
        tabList[curTab].panel.SetRect(0, 0, 1440/2, height);
        tabSlider[curTab].GetComponent<UIWidget>().height = height - 40;
    }

    void OnBtnPetInBag()
    {
        GameObject obj = DlgPetsInBag.ShowForChatAttach(new DelegateOnChoosePet(OnPetSel), null);
        // Parenting the picker under this dialog makes it move along when the chat is shifted off
        // screen.
        obj.transform.parent = transform;
    }

    /// <summary>
    /// A null pet is ignored. The tag holds the pet guid, which DoSend recognises by its
    /// 36-character length, and OnBtnAttach then toggles the attachment bar.
    /// </summary>
    void OnPetSel(PetData pet, object param)
    {
        if(null != pet)
        {
            Debug.Log("pet sel " + pet.guid);
            chatInput.value += "[url=" + pet.guid + "][" + pet.GetName() + "][/url]";
            OnBtnAttach();
        }
    }

    void OnBtnPetInComputer()
    {
        GameObject obj = DlgPetMgr.ShowForChatAttach(new DelegateOnChoosePet(OnPetSel), null);
        obj.transform.parent = transform;
    }

    void OnBtnItems()
    {
        Component obj = DlgItems.ShowForChatAttach(new DelegateIntParam(OnItemSel));
        obj.transform.parent = transform;
    }

    void OnItemSel(int itemId)
    {
        Debug.Log("item sel " + itemId);

        ItemInfo info = ItemInfo.GetInfo(itemId);
        // An int id is always shorter than 36 characters, so DoSend keeps these tags as text and
        // attaches nothing.
        chatInput.value += "[url=" + itemId + "][" + info.GetName() + "][/url]";
        OnBtnAttach();
    }

    void RefreshPublic()
    {
        NGUITools.DestroyChildren(tabList[0].transform);
        if (null == WorldProxy.instance.mainRole.chatHistory) return;
        foreach (ProtocolChat chat in WorldProxy.instance.mainRole.chatHistory)
        {
            OnChatPublic(chat);
        }
    }

    public void OnChatPublic(ProtocolChat prot)
    {
        if (prot.channel == EChannel.Local || prot.channel == EChannel.World)
        {
            if (null == WorldProxy.instance.mainRole.blacklist.FindById(prot.sender.serial))
            {
                ChatItem.Create(tabList[0], prot);
            }
        }
    }

    public void OnChatPrivate(WhisperData wd, ProtocolChat prot)
    {
        if (null == WorldProxy.instance.mainRole.blacklist.FindById(prot.sender.serial))
        {
            // A message is appended to the open conversation only when it belongs to wdCur. The
            // list row named WhisperItem plus the id is told to Refresh, and DontRequireReceiver
            // avoids an error if it has no such method.
            if (null != wdCur && wd.id == wdCur.id)
            {
                ChatItem.Create(listWhisperContent, prot);
            }
            GameObject obj = GameObject.Find("WhisperItem" + wd.id);
            if (null != obj)
            {
                obj.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Creates the dialog off screen so it exists without being visible; the caller then shows it.
    /// </summary>
    static GameObject CreateIfNotExist()
    {
        if (cs == null)
        {
            GameObject obj = DlgUtil.ShowDlg("Dlg/DlgChat", true);
            obj.transform.localPosition = new Vector3(2048, 2048);
            return obj;
        }
        return cs.gameObject;
    }

    public static void Show()
    {
        if (cs != null)
        {
            cs.TweenShow(true);
            return;
        }

        GameObject obj = DlgChat.CreateIfNotExist();
        obj.GetComponent<DlgChat>().TweenShow(true);
    }

    /// <summary>
    /// Visibility is just position: near x = 0 means shown and beyond 1024 means hidden, and each
    /// branch returns early when already in that state. Showing also hides the world dialog.
    /// Positions are set directly, with no tween.
    /// </summary>
    public void TweenShow(bool bShow)
    {
        if (bShow)
        {
            if (Mathf.Abs(transform.localPosition.x) < 2)
            {
                return;
            }

            transform.localPosition = Vector3.zero;
            DlgUtil.HideDlg("Dlg/DlgWorld");
        }
        else
        {
            if (Mathf.Abs(transform.localPosition.x) > 1024)
            {
                return;
            }
            transform.localPosition = new Vector3(2048, 2048);
        }
    }

    public void OnBtnClose()
    {
        TweenShow(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnInputChange()
    {
    }

    public void OnBtnSend()
    {
        DoSend(false);
    }

    /// <summary>
    /// Tab 0 sends to Local, or to World when the laba button was used and at least one laba item
    /// is held; with none, a message appears and the input is kept. Tab 1 whispers to wdCur: a
    /// positive id is a role whose card supplies the receiver, while zero or below becomes a bare
    /// serial.
    /// </summary>
    void DoSend(bool bUseLaba)
    {
        string input = chatInput.value;
        if (String.IsNullOrEmpty(input))
        {
            return;
        }

        ProtocolChat chat = new ProtocolChat();
        if (curTab == 0)
        {
            chat.channel = EChannel.Local;

            if (bUseLaba)
            {
                if (GetLabaCount() > 0)
                {
                    chat.channel = EChannel.World;
                }
                else
                {
                    DlgMsg.Show(StrInfo.GetFormatVal("缺少道具[喇叭]"), 3, null);
                    return;
                }
            }
        }
        else if (curTab == 1)
        {
            chat.channel = EChannel.Whisper;
            if (wdCur.id > 0)
            {
                RoleCard rc = WorldProxy.instance.GetRoleCard(wdCur.id);
                chat.receiver = rc.id;
            }
            else
            {
                chat.receiver = new EntityIdData();
                chat.receiver.serial = wdCur.id;
            }
        }

        chat.sender = WorldProxy.instance.mainRole.id;

        // Walks every [url=X][Name][/url] tag. Name is captured with its own brackets, so it is
        // empty only for [url=X][/url], and such a tag is stripped end marker first so pos0 stays
        // valid. For a[url=5][/url]b: pos0 = 1, pos1 = 7, pos2 = 8, and the name is empty. The
        // text becomes ab, and the search resumes at index 1.
        int pos0 = input.IndexOf("[url=");
        while (pos0 >= 0)
        {
            int pos1 = input.IndexOf("]", pos0);
            string url = input.Substring(pos0 + 5, pos1 - pos0 - 5);
            int pos2 = input.IndexOf("[/url]", pos1);
            string urlName = input.Substring(pos1 + 1, pos2 - pos1 - 1);
            Debug.Log("url=" + url);
            Debug.Log("urlName=" + urlName);
            if (String.IsNullOrEmpty(urlName))
            {
                input = input.Remove(pos2, 6);
                input = input.Remove(pos0, (pos1 - pos0 + 1));
                pos2 = pos0;
            }
            else if (url.Length == 36)
            {
                if (null == chat.attachments)
                {
                    chat.attachments = new JsonData();
                    chat.attachments.SetJsonType(JsonType.Array);
                }
                PetData pd = WorldProxy.instance.mainRole.petMgr.Find(url);
                if (null != pd)
                {
                    chat.attachments.Add(pd.ToJsonData());
                    Debug.Log("add pet to attachments " + pd.guid);
                }
            }
            pos0 = input.IndexOf("[url=", pos2);
        }

        chat.content = input;
        chat.dt = DateTime.Now;


        WorldProxy.instance.SendDataToServer("Chat", chat.ToJsonData());
        chatInput.value = string.Empty;
    }

    public void OnBtnEmote()
    {

    }

    /// <summary>
    /// Toggles the bottom bar: any position below -521 moves it up to -520, otherwise it drops back
    /// to -640.
    /// </summary>
    void OnBtnAttach()
    {
        chatInput.label.supportEncoding = true;
        TweenPosition.Begin(containerBot.gameObject, 0.2f,
            new Vector3(0, containerBot.transform.localPosition.y < -1280/2 + 119 ? -1280/2 + 120 : -1280/2 ));
    }

    public void OnBtnVoice()
    {

    }

    /// <summary>
    /// Turning on tab 1's toggle runs OnChannelChanged, which rebuilds the whisper list before the
    /// view slides to the conversation.
    /// </summary>
    public void WhisperTo(int roleId)
    {
        wdCur = WorldProxy.instance.mainRole.whisperMgr.GetWhisperData(roleId);
        if (curTab != 1)
        {
            channels[1].value = true;
        }
        TurnToWhisperTarget(wdCur);
    }

    /// <summary>
    /// Fires for both toggles on a switch. The one turned off gets a white label and hidden
    /// content. The one turned on gets a highlighted label, shown content and a rebuilt list.
    /// </summary>
    public void OnChannelChanged()
    {
        if (UIToggle.current.value == false)
        {
            int idx = Convert.ToInt32(UIToggle.current.name);
            tabText[idx].color = Color.white;
            tabContent[idx].gameObject.SetActive(false);
            return;
        }

        curTab = Convert.ToInt32(UIToggle.current.name);
        tabText[curTab].color = new Color32(0x59, 0x7b, 0xef, 0xff);
        tabContent[curTab].gameObject.SetActive(true);

        if (curTab == 0)
        {
            RefreshPublic();
            return;
        }

        if (curTab == 1)
        {
            RefreshWhispers();
        }
    }

    public void RefreshWhispers()
    {
        NGUITools.DestroyChildren(tabList[1].transform);
        System.Collections.Generic.List<WhisperData> wdList = WorldProxy.instance.mainRole.whisperMgr.GetSortedList();
        for (int i = 0; i < wdList.Count; i++)
        {
            // Skips blacklisted partners and conversations whose last message is not newer than
            // their delete time.
            if (null == WorldProxy.instance.mainRole.blacklist.FindById(wdList[i].id) 
                && wdList[i].GetLastChatTime() > wdList[i].GetDelTime())
            {
                WhisperItem.Create(tabList[1], wdList[i]);
            }
        }
        tabList[1].ResetPosition();
    }

    public void RefreshWhisperContent()
    {
        NGUITools.DestroyChildren(listWhisperContent.transform);
        // Ids of zero or below are group conversations and index groupWhisperName by their
        // negation, so id -2 reads entry 2.
        if (wdCur.id <= 0)
        {
            labWhisperTargetName.text = StrInfo.GetVal(WhisperItem.groupWhisperName[wdCur.id * -1]);
        }
        else
        {
            RoleCard rc = WorldProxy.instance.GetRoleCard(wdCur.id);
            labWhisperTargetName.text = rc.id.name;
        }

        foreach (ProtocolChat chat in wdCur.GetChatHistory())
        {
            ChatItem.Create(listWhisperContent, chat);
        }
        listWhisperContent.ResetPosition();
    }

    WhisperData wdCur;

    public void TurnToWhisperTarget(WhisperData wd)
    {
        Debug.Log("TurnToWhisperTarget ");
        wdCur = wd;
        // Sliding the tab content to x = -720 brings the conversation pane into view;
        // OnBtnBackToWhisperList slides it back to 0.
        TweenPosition.Begin(tabContent[1].gameObject, 0.2f, new Vector3(-720, 540));

        RefreshWhisperContent();
    }

    private void OnBtnBackToWhisperList()
    {
        TweenPosition.Begin(tabContent[1].gameObject, 0.2f, new Vector3(0, 540));
    }
}
