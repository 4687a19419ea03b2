/*
 * Keeps a static stack of key handlers with the top at index 0; Push and Pop send OnLostFocus and
 * OnGetFocus by SendMessage, and Update forwards key activity to the top handler only.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyInputMgr : MonoBehaviour {

	static List<MonoBehaviour> keyInputHandlerStack = new List<MonoBehaviour>();
	
	public static void Push(MonoBehaviour script) {
		if(keyInputHandlerStack.Count > 0) {
			keyInputHandlerStack[0].SendMessage("OnLostFocus", SendMessageOptions.DontRequireReceiver);
		}
		keyInputHandlerStack.Insert(0, script);
	}
	
	public static void Pop(MonoBehaviour script) {
		keyInputHandlerStack.Remove(script);
		if(keyInputHandlerStack.Count > 0) {
			keyInputHandlerStack[0].SendMessage("OnGetFocus", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Arrow releases are tested on their own so that a frame where one is let go, with nothing
		// held, still reaches the handler.
		if(Input.anyKey || Input.anyKeyDown || Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.DownArrow)) {
			if(keyInputHandlerStack.Count > 0) {
				keyInputHandlerStack[0].SendMessage("HandlerKeyInput", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
