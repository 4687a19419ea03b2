/*
 * Shows or hides a map object's first child by its proxy's state: SetEntity caches the proxy and
 * that child, and both it and OnPropChanged run RefreshState, which shows the child only while
 * state is 0.
 */
using UnityEngine;
using PokeMon;

public class MapObjMonitor : MonoBehaviour {

	private GameObject childObj;

	private MapObjProxy owner;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void SetEntity(EntityProxy ent)
	{
		owner = ent as MapObjProxy;
		if (transform.childCount > 0) {
			childObj = transform.GetChild (0).gameObject;
		}
		RefreshState ();
	}

	void OnPropChanged()
	{
		RefreshState ();
	}

	public void RefreshState()
	{
		if (childObj != null) {
			childObj.SetActive (owner.state == 0);
			childObj.GetComponentInChildren<MeshRenderer>(true).sortingLayerName = "sl-role2";
		}
	}
}
