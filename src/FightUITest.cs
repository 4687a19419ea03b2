using UnityEngine;

public class FightUITest : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // This passes null, so FightMonitor.Show must accept a missing argument.
        FightMonitor.Show(null);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
