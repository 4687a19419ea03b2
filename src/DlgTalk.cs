/*
 * Plays an NPC talk one section at a time and reports the outcome to the server. Show opens the
 * dialog and passes it the NpcTalkData. Each section sets the speaker name, facing and text, and
 * the last section also lists the talk's options if it has any. Sections advance on a tap, or on a
 * timer when auto_seconds is positive, which also blocks taps. Moving past the last section or
 * picking an option sends NpcTalkDone and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using PokeMon;
using SLua;
using System.Collections.Generic;

[CustomLuaClassAttribute]
public class DlgTalk : MonoBehaviour
{
    public UIButton btnContent;
    public UILabel labContent;
    public GameObject goBubble;
    public GameObject options;
    public UIScrollView listBig;
    UIScrollView listView;
    public GameObject goAttach;
    public GameObject goNpcName;
    public UILabel labNpcName;
    public GameObject goArrow;
    /// <summary>
    /// Null until ShowTalk runs; Update and taps read it, so ShowTalk must be called before the
    /// first Update.
    /// </summary>
    NpcTalkData talk;
    int curSection;
    int npc_id;
    float curSectionTime;

    void Start()
    {
        KeyInputMgr.Push(this);
        btnContent.playSndOnClick = false;
        btnContent.onClick.Add(new EventDelegate(OnTapContent));
    }

    void OnDestroy()
    {
        KeyInputMgr.Pop(this);
    }

    void OnTapContent()
    {
        // Timed talks ignore taps, so only the timer moves them on.
        if (talk.auto_seconds > 0)
        {
            return;
        }
        ResMgr.PlaySndForCond("界面点击");
        ShowNextSection();
    }

    void ShowNextSection()
    {
        curSectionTime = 0;
        curSection++;
        // Going past the last section ends the talk as if no option were chosen.
        if (curSection >= talk.sections.Count)
        {
            OnTapOpt(null);
        }
        else
        {
            ShowCurSection();
        }
    }

    void ShowTalk(NpcTalkData info)
    {
        Debug.Log("talk " + info.talk_id + ", sections " + info.sections.Count);
        talk = info;
        ShowCurSection();
        if (!string.IsNullOrEmpty(talk.attach))
        {
            goAttach.SetActive(true);
            UITexture ut = goAttach.GetComponentInChildren<UITexture>();
            StartCoroutine(SetTexture(ut, talk.attach));
        }
        else
        {
            goAttach.SetActive(false);
        }
    }

    IEnumerator SetTexture(UITexture tex, string texName)
    {
        if (ResMgr.cs.AssetBundleNeedPrepare(texName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(texName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(texName,true);
        if (ab != null)
        {
            // The asset name is the part after the last '/': a/b/pic loads pic, and with no '/'
            // the index is -1 + 1 = 0, so the whole string is used.
            tex.mainTexture = ab.LoadAsset<Texture2D>(texName.Substring(texName.LastIndexOf('/') + 1));
            tex.MakePixelPerfect();
        }
    }

    void OnTapOpt(TalkOption opt)
    {
        TalkResponse tr = new TalkResponse();
        tr.talk_id = talk.talk_id;
        tr.talk_param = talk.callbackParam;
        if (opt == null)
        {
            // No chosen option is reported as option 0 with an empty parameter.
            tr.sel_opt = 0;
            tr.opt_param = string.Empty;
        }
        else
        {
            tr.sel_opt = opt.opt_id;
            tr.opt_param = opt.ex;
        }
        tr.npc_id = npc_id;
        tr.obj_id = talk.npcSerial;
        WorldProxy.instance.SendDataToServer("NpcTalkDone", tr.ToJsonData());
        Destroy(gameObject);
    }

    public static string Parse(string content)
    {
        return ParseTalkContent(content);
    }

    public static string ParseTalkContent(string content)
    {
        // Only the {RoleName} placeholder is replaced, with the main role's name.
        return content.Replace("{RoleName}", WorldProxy.instance.mainRole.id.name);
    }

    void ShowCurSection()
    {
        Debug.Log("curSection=" + curSection);
        curSectionTime = 0;
        TalkSection section = talk.sections[curSection];
        // A speaker of 0 or less means the main role speaks: its name is shown, and the section's
        // target becomes the npc_id reported at the end.
        npc_id = section.speaker;
        if (section.speaker <= 0)
        {
            goNpcName.SetActive(true);
            labNpcName.text = WorldProxy.instance.mainRole.id.name;
            npc_id = section.target;
        }
        else
        {
            NpcProxy speaker = WorldProxy.instance.curMap.FindNpcById(section.speaker);
            // The name bar is hidden when the speaker is not found on the current map or its
            // hide_name is nonzero.
            goNpcName.SetActive(speaker != null && speaker.infoBase.hide_name == 0);
            if (speaker != null)
            {
                labNpcName.text = speaker.id.name;
                // A target of 0 makes the speaker and the main role face each other; otherwise the
                // speaker and that target face each other if the target is on the map.
                if (section.target == 0)
                {
                    speaker.FaceToMainRole();
                    WorldProxy.instance.mainRole.FaceTo(speaker);
                }
                else
                {
                    NpcProxy target = WorldProxy.instance.curMap.FindNpcById(section.target);
                    if (target != null)
                    {
                        speaker.FaceTo(target);
                        target.FaceTo(speaker);
                    }
                }
            }
        }
        labContent.text = "[000000]" + ParseTalkContent(section.content);
        // Options appear only on the last section and only if the talk has any.
        if (curSection == talk.sections.Count - 1 && talk.options.Count > 0)
        {
            options.SetActive(true);
            listBig.transform.parent.gameObject.SetActive(true);
            listView = listBig;

            GameObject prefab = Resources.Load("prefab/NpcTalkOpt") as GameObject;
            List<GameObject> optList = new List<GameObject>();
            // Every option is widened to the widest one, at least 120: widths 90, 150 and 130 all
            // become 150.
            int maxWidth = 120;
            for (int i = 0; i < talk.options.Count; ++i)
            {
                var go = Instantiate(prefab);
                go.transform.parent = listView.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, -i * 70, 0);
                int width = go.GetComponent<NpcTalkOpt>().SetOpt(talk.options[i], OnTapOpt);
                if (width > maxWidth)
                    maxWidth = width;
                optList.Add(go);
            }
            foreach (var go in optList)
            {
                go.GetComponent<NpcTalkOpt>().SetWidth(maxWidth);
            }
            listView.ResetPosition();
        }
        else
        {
            goArrow.SetActive(true);
            options.SetActive(false);
        }
    }

    void Update()
    {
        curSectionTime += Time.deltaTime;
        // The comparison is strictly greater than: with auto_seconds 3, a section advances on the
        // first frame after more than 3 seconds have passed.
        if (talk.auto_seconds > 0 && curSectionTime > talk.auto_seconds)
        {
            ShowNextSection();
        }
    }

    public static void Show(NpcTalkData td)
    {
        var go = DlgUtil.ShowDlg("Dlg/Dlgtalk",false);
        go.GetComponent<DlgTalk>().ShowTalk(td);
    }
}
