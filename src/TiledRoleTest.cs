/*
 * Moves a sprite with the arrow keys and moves its parent map the opposite way, so the sprite
 * stays fixed on screen while the map scrolls.
 */
using UnityEngine;
using System;

public class TiledRoleTest : MonoBehaviour {
    /// <summary>
    /// Local units per second. The MoveTowards target is 10 units away, so a frame moves min(speed
    /// × deltaTime, 10), e.g. 100 × 0.016 = 1.6.
    /// </summary>
    float speed = 100;
    public SpriteRenderer render;
    public GameObject mapRoot;
	// Use this for initialization
	void Start () {
        mapRoot = transform.parent.gameObject;	
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(-10, 0, 0), Time.deltaTime * speed);
            // The order is the negated, rounded y, so y 12.4 gives -12 and lower sprites draw in
            // front of higher ones.
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(10, 0, 0), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(0, 10, 0), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(0, -10, 0), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
         
        // Offsets the parent by the sprite's negated position, so the sprite's position relative
        // to the map's parent stays at zero.
        mapRoot.transform.localPosition = new Vector3( - transform.localPosition.x, -transform.localPosition.y,0);

    }
}
