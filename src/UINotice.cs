/*
 * Shows a server notice line that clears itself. Start subscribes to Notice events, and OnNotice
 * passes only normal notices, with their life in seconds, to ShowContent. Update counts the life
 * down and empties the label when it reaches zero.
 */
using UnityEngine;
using  SLua;
using PokeMon;

[CustomLuaClass]
public class UINotice : MonoBehaviour {
	private static UINotice cs;
	public UIButton btnChat;
	public UISprite sprBg;
	public UILabel labNotice;

	private float lifeSeconds = 0;
	// Use this for initialization
	void Awake () {
		cs = this;
		btnChat.onClick.Add(new EventDelegate(OnBtnChat));
	}

	void OnBtnChat() {
		DlgChat.Show();
	}

	void Start() {
		Debug.Log("uinotice width = " + sprBg.width);
		labNotice.text = string.Empty;
		WorldHost.cs.MonitorEvent("Notice", gameObject);
	}

	void OnNotice(WorldEvent oneEvent) {
		int type = (int)oneEvent.json["type"];
		string content = (string)oneEvent.json["content"];
		int life = (int)oneEvent.json["life"];
		if (type == (int)EnStoNotice.Ntf_Normal) {
			ShowContent(content, life);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A life of 0 or less never counts down, so the text stays until another notice replaces
		// it.
		if (lifeSeconds > 0) {
			lifeSeconds -= Time.deltaTime;
			if (lifeSeconds <= 0) {
				// time out
				labNotice.text = string.Empty;
			}
		}
	}

	void ShowContent(string text, float lifeTime) {
		labNotice.text = text;
		lifeSeconds = lifeTime;
	}

	public static void ShowNotice(string text) {
		// Uses the last instance that ran Awake and shows the text for 15 seconds.
		cs.ShowContent(text, 15);
	}
}
