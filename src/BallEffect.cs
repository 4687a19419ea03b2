using UnityEngine;

/// <summary>
/// The pet ball flying in a fight: FlyIn before a side's new pet comes out (FighterCtrl shows the
/// pet 1 s later), FlyOut when a side's pet goes back into its ball. The effect prefab
/// (Resources "SE/BallFlyIn" / "SE/BallFlyOut") is shown under that side's effect parent and
/// removed after 1 s.
/// </summary>
public static class BallEffect
{
	const float lifeSeconds = 1f;

	public static GameObject FlyIn(int side)
	{
		return Play("BallFlyIn", side);
	}

	public static GameObject FlyOut(int side)
	{
		return Play("BallFlyOut", side);
	}

	static GameObject Play(string res, int side)
	{
		FightMonitor fm = FightMonitor.cs;
		GameObject prefab = Resources.Load("SE/" + res) as GameObject;
		if (fm == null || prefab == null)
		{
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = res;
		go.transform.parent = fm.GetSeParent(side).transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		Object.Destroy(go, lifeSeconds);
		return go;
	}
}
