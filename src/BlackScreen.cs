using UnityEngine;
using System.Collections;

public class BlackScreen : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
    {
    }

	public void Play(string param)
	{
		StartCoroutine(DoEffect());
	}

	/// <summary>
	/// The object lives about two seconds after BeginDark: a one-second wait, two frames, then a
	/// Destroy delayed by one second.
	/// </summary>
	IEnumerator DoEffect()
	{
        DlgDarking.BeginDark(1);
		yield return new WaitForSeconds(1);
        yield return null;
        yield return null;
        Destroy(gameObject,1);
	}
}
