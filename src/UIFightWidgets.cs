using UnityEngine;

/// <summary>
/// UIFight's widgets are [NonSerialized], so no prefab fills them; this component, placed before
/// UIFight on the same object, holds them as the prefab wires them and hands them to UIFight when
/// it wakes, before UIFight's own Awake uses them.
/// </summary>
public class UIFightWidgets : MonoBehaviour
{
	public UIButton btnClose;
	public UIButton btnPause;
	public UISprite sprPause;
	public UISprite[] srpSpeed;
	public UIButton btnChat;
	public UIButton btnFight;
	public UIButton btnBag;
	public UIButton btnEscape;
	public UIButton btnPet;
	public UIButton btnBall;
	public UIButton btnPoison;
	public UIButton btnReport;
	public GameObject goCanNotOperate;
	public UIButton btnSpeed;
	public UILabel labSpeed;
	public UISprite sprWeatherIcon;
	public UISprite sprBall;
	public GameObject goWeatherParent;

	void Awake()
	{
		UIFight ui = GetComponent<UIFight>();
		ui.btnClose = btnClose;
		ui.btnPause = btnPause;
		ui.sprPause = sprPause;
		ui.srpSpeed = srpSpeed;
		ui.btnChat = btnChat;
		ui.btnFight = btnFight;
		ui.btnBag = btnBag;
		ui.btnEscape = btnEscape;
		ui.btnPet = btnPet;
		ui.btnBall = btnBall;
		ui.btnPoison = btnPoison;
		ui.btnReport = btnReport;
		ui.goCanNotOperate = goCanNotOperate;
		ui.btnSpeed = btnSpeed;
		ui.labSpeed = labSpeed;
		ui.sprWeatherIcon = sprWeatherIcon;
		ui.sprBall = sprBall;
		ui.goWeatherParent = goWeatherParent;
	}
}
