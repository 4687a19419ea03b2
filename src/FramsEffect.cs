using UnityEngine;

/// <summary>
/// Frame-by-frame skill effect of a fight ("SkEff" node): Play shows the skill's effect prefab
/// (Resources "FramsEffect/&lt;skill id&gt;") under the frame effect parent of the side it plays on,
/// the watched side's being slot 0 like FightMonitor's other per-side parents. msDiff is how many
/// ms of it have already gone by; the rest of its 2 s then runs before it is removed. A skill with
/// no frame effect shows nothing.
/// </summary>
public static class FramsEffect
{
	const float lifeSeconds = 2f;

	public static GameObject Play(int sk, int where, int msDiff)
	{
		FightMonitor fm = FightMonitor.cs;
		GameObject prefab = Resources.Load("FramsEffect/" + sk.ToString()) as GameObject;
		if (fm == null || prefab == null)
		{
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = "FramsEffect" + sk.ToString();
		go.transform.parent = fm.frameSEParent[(where == fm.fight.monitorFightSide) ? 0 : 1].transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		Object.Destroy(go, Mathf.Max(0f, lifeSeconds - msDiff / 1000f));
		return go;
	}
}
