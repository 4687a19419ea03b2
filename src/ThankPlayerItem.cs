/*
 * Adds one name row under a parent from a prefab, with no reference kept or returned.
 */
using UnityEngine;
using PokeMon;

public class ThankPlayerItem : MonoBehaviour {

	public static void Create(Transform tParent, string playerName) {
		GameObject go = Instantiate(Resources.Load("Dlg/Prefab/ThankPlayerItem")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// childCount already counts the new row, so the first one sits at 340.
		go.transform.localPosition = new Vector3(0, 380 - tParent.childCount*40);
		ThankPlayerItem tpi = go.GetComponent<ThankPlayerItem>();
		tpi.labName.text = playerName;
	}

	public UILabel	labName;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
