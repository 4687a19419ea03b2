/*
 * A button that opens the main menu dialog when clicked.
 */
using UnityEngine;

public class UIMainBall : MonoBehaviour {

	private void OnBtnMainBall() {
		DlgMainMenu.Show ();
	}

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBtnMainBall));
	}
}
