using UnityEngine;

/// <summary>
/// Makes the widgets under its object blink while Flash(true) is on (the fighter state panel of
/// a sleeping pet); Flash(false) stops it and shows them fully again.
/// </summary>
public class FlashContainer : MonoBehaviour
{
	// One blink: half the period dimmed, half shown.
	public float period = 1f;
	public float dimAlpha = 0.3f;

	bool flashing = false;
	float elapsed = 0f;

	public void Flash(bool on)
	{
		flashing = on;
		elapsed = 0f;
		if (!on)
		{
			SetAlpha(1f);
		}
	}

	void Update()
	{
		if (!flashing)
			return;
		elapsed += Time.deltaTime;
		SetAlpha((elapsed % period) < period / 2 ? dimAlpha : 1f);
	}

	void SetAlpha(float a)
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			w.alpha = a;
		}
	}
}
