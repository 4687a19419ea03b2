using UnityEngine;

public class SortingUtil : MonoBehaviour {
    public int sortingLayerId = 0;
    public string sorttingLayerName;
    public int sortingOrder = 0;

    private Renderer myRender;
    // Use this for initialization
    void Start () {
        myRender = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
        // These values are copied from the renderer every frame, so edits to these fields never
        // reach the renderer.
        sortingLayerId = myRender.sortingLayerID;
        sortingOrder = myRender.sortingOrder;
        sorttingLayerName = myRender.sortingLayerName;
    }
}
