/*
 * Switches the attached camera to render a depth texture on Start, leaving any mode already set
 * untouched.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Set();
	}
	private void Set()
	{
		if( GetComponent<Camera>().depthTextureMode == DepthTextureMode.None )
		{
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
