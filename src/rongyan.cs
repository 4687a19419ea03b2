using UnityEngine;

/// <summary>
/// Passes the real time since startup to the sprite's shader every frame as _fRunTime.
/// </summary>
public class rongyan : MonoBehaviour {
	private SpriteRenderer rend;
	private float runTime;
	// Use this for initialization
	void Start () {
		this.rend=GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		runTime = Time.realtimeSinceStartup;
        // Reading rend.material gives this renderer its own material instance, so the value does
        // not reach other sprites.
        rend.material.SetFloat("_fRunTime", runTime);
	}
}
