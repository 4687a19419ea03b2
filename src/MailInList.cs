/*
 * One entry in the mail list. It shows the title, an icon taken from the first attached item or
 * else the first attached pet, and the remaining time. It calls the given callback when its toggle
 * turns on.
 */
using UnityEngine;

public class MailInList : MonoBehaviour {
	public UILabel labTitle;
	public UILabel labTime;
	public UISprite sprIcon;
	PokeMon.Mail myMail;
	SelMailDelegate selCallback;

	// Use this for initialization
	void Start () {
		GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnSelChange));
	}

	void OnSelChange() {
		if (UIToggle.current.value)
			selCallback(myMail);
	}
	// Update is called once per frame
	void Update () {
	}

	public void SetMail(PokeMon.Mail mail, SelMailDelegate OnSel) {
		myMail = mail;
		selCallback = OnSel;
		labTitle.text = mail.title;
		if (myMail.attachItems.Count > 0) {
			sprIcon.spriteName = myMail.attachItems[0].info.icon;
		}
		else if (myMail.attachPets.Count > 0) {
			PetDetail.SetPetIcon(myMail.attachPets[0], sprIcon, 80);
		}
		else sprIcon.spriteName = string.Empty;
		// Remaining time is the mail's dt plus one week (7*24*3600 = 604800 s) minus the current
		// timestamp, formatted by Seconds2String.
		labTime.text = string.Format("剩余:{0}", PokeMon.Timer.Seconds2String(myMail.dt + 7 * 24 * 3600 - PokeMon.Timer.TimestampNow(), 2));
	}
}
