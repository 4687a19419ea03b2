/*
 * Shows a ring of actions around a role. ShowForRole loads the Dlg/UIRoleOperation prefab and
 * calls SetRole, which places it at the role's screen position through its RoleMonitor. For the
 * main role, the one active button toggles riding. For any other role, a tap sends a Role2Role
 * request with the target's ID and the operation number. Any tap, or the close button, destroys
 * the menu.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class UIRoleOperation : MonoBehaviour {
	public UIButton[] btns;
	public UISprite[] sprCircle;
	public GameObject goContainer;
	public UIButton btnClose;
	/// <summary>
	/// Set by SetRole; OnBtnTap reads it, so the menu is opened through ShowForRole rather than by
	/// instancing the prefab alone.
	/// </summary>
	private RoleProxy owner = null;

	void Start() {
		KeyInputMgr.Push(this);
		btnClose.onClick.Add(new EventDelegate(OnBtnClose));
		foreach (var btn in btns) {
			btn.onClick.Add(new EventDelegate(OnBtnTap));
		}
	}

	void OnBtnTap() {
		string name = UIButton.current.name;
		// The operation number follows the first three characters of the name, e.g. btn3 gives 3.
		int opId = System.Convert.ToInt32(name.Substring(3));
		Debug.Log("Btn " + opId);
		if (owner.IsMainRole()) {
			if (opId == 0 && owner.IsMainRole()) {
				MainRoleCtrl.cs.ToggleRide();
			}
		} else {
			// The switch only logs; the request below is sent for every operation number,
			// including ones outside 0 to 4.
			switch (opId) {
			case 0:
				Debug.Log("请求查看 " + owner.id.name + " 的信息");
				break;
			case 1:
				Debug.Log("请求和 " + owner.id.name + " 交流");
				break;
			case 2:
				Debug.Log("请求和 " + owner.id.name + " 组队");
				break;
			case 3:
				Debug.Log("请求加 " + owner.id.name + " 为好友");
				break;
			case 4:
				Debug.Log("请求和 " + owner.id.name + " 交易");
				break;
			}
			JsonData msgReq = new JsonData();
			msgReq["to"] = owner.id.ToJsonData();
			msgReq["op"] = opId;
			WorldProxy.instance.SendDataToServer("Role2Role", msgReq);
		}
		OnBtnClose();
	}

	void OnDestroy() {
		KeyInputMgr.Pop(this);
	}

	void OnBtnClose() {
		Destroy(gameObject);
	}

	void SetRole(RoleProxy role) {
		owner = role;
		// Circles use one sprite for the main role and another for other roles, then resize to the
		// sprite's native size.
		foreach (var circle in sprCircle) {
			if (owner.IsMainRole()) {
				circle.spriteName = "ui_choose-4";
			} else {
				circle.spriteName = "ui_choose_2-4";
			}
			circle.MakePixelPerfect();
		}

		// SetRole expects role.view to be a GameObject carrying a RoleMonitor.
		GameObject obj = role.view as GameObject;
		RoleMonitor rm = obj.GetComponent<RoleMonitor>();
		goContainer.transform.localPosition = rm.GetPosOnScreen();

		if (owner.IsMainRole()) {
			btns[0].GetComponentInChildren<UISprite>().spriteName = "231015";
			btns[0].gameObject.SetActive(true);
			btns[1].gameObject.SetActive(false);
			btns[2].gameObject.SetActive(false);
			btns[3].gameObject.SetActive(false);
			btns[4].gameObject.SetActive(false);
			btns[5].gameObject.SetActive(false);
			btns[6].gameObject.SetActive(false);
			btns[7].gameObject.SetActive(false);
		} else {
			// Buttons 1 to 7 get sprites but stay inactive, so btns needs at least eight entries.
			btns[0].GetComponentInChildren<UISprite>().spriteName = "142034";
			btns[0].gameObject.SetActive(true);
			btns[1].gameObject.SetActive(false);
			btns[1].GetComponentInChildren<UISprite>().spriteName = "100002";
			btns[2].gameObject.SetActive(false);
			btns[2].GetComponentInChildren<UISprite>().spriteName = "100003";
			btns[3].gameObject.SetActive(false);
			btns[3].GetComponentInChildren<UISprite>().spriteName = "100004";
			btns[4].gameObject.SetActive(false);
			btns[4].GetComponentInChildren<UISprite>().spriteName = "142034";
			btns[5].gameObject.SetActive(false);
			btns[5].GetComponentInChildren<UISprite>().spriteName = "100001";
			btns[6].gameObject.SetActive(false);
			btns[6].GetComponentInChildren<UISprite>().spriteName = "100001";
			btns[7].gameObject.SetActive(false);
			btns[7].GetComponentInChildren<UISprite>().spriteName = "100001";
		}
	}

	void Update() {
	}

	public static void ShowForRole(RoleProxy role) {
		GameObject obj = DlgUtil.ShowDlg("Dlg/UIRoleOperation");
		obj.GetComponent<UIRoleOperation>().SetRole(role);
	}
}
