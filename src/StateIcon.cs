/*
 * Shows a buff's icon; a tap opens a tip with the buff's description plus a remaining count whose
 * kind depends on the buff's mode.
 */
using UnityEngine;
using PokeMon;
using LitJson;

/// <summary>
/// State icon.
/// </summary>
public class StateIcon : MonoBehaviour
{
	public UISprite sprIcon;

	RoleBuffData myBuff;

	void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapStateIcon));
	}

	void OnTapStateIcon()
	{
		string str = StrInfo.GetFormatVal(myBuff.info.GetDesc());
		str += "\n[7f7f00]";
		switch(myBuff.info.mode)
		{
		case 0:
			break;
		case 1:
			{
				// Steps taken since the buff began are subtracted from its duration: duration 100,
				// dt 40 and step 70 leave 70; a negative result is clamped to 0.
				int curStep = WorldProxy.instance.mainRole.propMgr.GetPropInt("step");
				curStep -= myBuff.dt;
				curStep = myBuff.info.duration - curStep;
				if (curStep < 0)
					curStep = 0;
				str += string.Format(StrInfo.GetVal("剩余步数: {0}"), curStep);
			}
			break;
		case 2:
			break;
		case 3:
			{
				// Mode 3 counts seconds against the server timestamp and mode 4 against the role's
				// "play" property; 125 left gives the arguments 2 and 5.
				int tmLeft = myBuff.info.duration - (WorldProxy.instance.SvrTimeStamp - myBuff.dt);
				if (tmLeft < 0)
					tmLeft = 0;
				str += string.Format(StrInfo.GetVal("剩余时间: {0}:{1}"), tmLeft / 60, tmLeft % 60);
			}
			break;
		case 4:
		{
			int tmLeft = myBuff.info.duration - (WorldProxy.instance.mainRole.propMgr.GetPropInt("play") - myBuff.dt);
			if (tmLeft < 0)
				tmLeft = 0;
			str += string.Format(StrInfo.GetVal("剩余时间: {0}:{1}"), tmLeft / 60, tmLeft % 60);
		}
			break;
		}
		DlgTips.Show(myBuff.info.GetName(), str);
	}
	
	void Update ()
	{
	
	}

	public void SetState(RoleBuffData state)
	{
		myBuff = state;
		sprIcon.spriteName = myBuff.info.icon;
	}
}
