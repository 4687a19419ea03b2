using UnityEngine;

/// <summary>
/// Spins an object (a pet ball toggle) once about its z axis: AttachGameObject turns it by angle
/// degrees over seconds, then the spin removes itself and leaves the object at its start angle
/// plus angle.
/// </summary>
public class RotationBall : MonoBehaviour
{
	float angle;
	float seconds;
	float elapsed;
	Vector3 startAngles;

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = seconds > 0 ? Mathf.Clamp01(elapsed / seconds) : 1f;
		transform.localEulerAngles = new Vector3(startAngles.x, startAngles.y, startAngles.z + angle * t);
		if (t >= 1f)
		{
			Destroy(this);
		}
	}

	public static RotationBall AttachGameObject(GameObject go, float angle, float seconds)
	{
		// A spin still running on the object is replaced, starting from where it got to.
		RotationBall old = go.GetComponent<RotationBall>();
		if (old != null)
		{
			DestroyImmediate(old);
		}
		RotationBall rb = go.AddComponent<RotationBall>();
		rb.angle = angle;
		rb.seconds = seconds;
		rb.startAngles = go.transform.localEulerAngles;
		return rb;
	}
}
