using UnityEngine;
using PokeMon;

/// <summary>
/// Callback of a talk option button: the option tapped.
/// </summary>
public delegate void NpcTalkOptCallback(TalkOption opt);

/// <summary>
/// One option button of a talk list (prefab/NpcTalkOpt): SetOpt shows the option and returns the
/// width its text needs; SetWidth then widens the button to the list's common width.
/// </summary>
public class NpcTalkOpt : MonoBehaviour
{
	public UIButton btnOpt;
	public UISprite sprBg;
	public UISprite sprIcon;
	public UILabel labOpt;

	// Room around the text: the icon on the left and the margins.
	const int padding = 80;

	TalkOption myOpt;
	NpcTalkOptCallback callback;

	void Start()
	{
		btnOpt.onClick.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		callback(myOpt);
	}

	public int SetOpt(TalkOption opt, NpcTalkOptCallback func)
	{
		myOpt = opt;
		callback = func;
		labOpt.text = opt.label;
		labOpt.AssumeNaturalSize();
		sprIcon.spriteName = opt.icon;
		sprIcon.enabled = !string.IsNullOrEmpty(opt.icon);
		return labOpt.width + padding;
	}

	public void SetWidth(int width)
	{
		sprBg.width = width;
	}
}
