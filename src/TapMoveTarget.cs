/*
 * Create instantiates the TapMoveTarget prefab under the map monitor only while no instance has
 * registered itself in Start; OnDestroy clears that registration only for the registered instance.
 */
using UnityEngine;

public class TapMoveTarget : MonoBehaviour
{
    static TapMoveTarget cs;
    void Start()
    {
        cs = this;
    }

    private void OnDestroy()
    {
        if(cs==this)
        {
            cs = null;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Create()
    {
        if(cs==null)
        {
            GameObject target = GameObject.Instantiate(Resources.Load("TapMoveTarget")) as GameObject;
            target.transform.parent = MapMonitor.cs.transform;
            target.transform.localScale = Vector3.one;
        }
    }
}
