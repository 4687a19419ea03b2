using UnityEngine;

/// <summary>
/// One line of the fight report; the prefab needs a UILabel on the same object.
/// </summary>
public class FightReportLine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	public void SetContent (string content)
	{
		this.GetComponent<UILabel> ().text = content;
	}
}
