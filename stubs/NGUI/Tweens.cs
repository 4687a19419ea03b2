// Stand-in for the NGUI widget library: tweens (UITweener, TweenPosition, TweenScale, TweenAlpha) that move a value over time.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value from `from` to `to` over duration seconds (after delay) while enabled, a step
/// each Update by Time.deltaTime. Style Once stops at the end: it applies the end value, runs
/// onFinished with UITweener.current set and disables itself, unless a handler played it again.
/// PlayReverse runs the same way back to `from`.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mDelayLeft;
	float mDirection = 1f;
	float mFactor = 0f;

	/// <summary>How far the factor moves per second, negative while playing in reverse.</summary>
	public float amountPerDelta
	{
		get { return duration > 0f ? mDirection / duration : mDirection * 1000f; }
	}

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += 1f - Mathf.Floor(mFactor + 1f);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (duration == 0f || (mDirection > 0f && mFactor >= 0.9999f) || (mDirection < 0f && mFactor <= 0.0001f)))
		{
			mFactor = mDirection > 0f ? 1f : 0f;
			Sample(mFactor, true);
			bool finishedForward = mDirection > 0f;
			if (current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onFinished);
				}
				finally
				{
					current = null;
				}
			}
			// A handler that played it again (the other way, or from the start) keeps it running.
			if ((finishedForward && mFactor == 1f && mDirection > 0f) || (!finishedForward && mFactor == 0f && mDirection < 0f))
				enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Applies the value at the given point (0 = from, 1 = to).</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, the value applied, the delay to wait again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>The tween of type T on go (added when missing), restarted forward from its start.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mDelayLeft = 0f;
		comp.delay = 0f;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween of no duration jumps to its end at once.</summary>
	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f, true);
		enabled = false;
	}
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the alpha of the widget or panel on the object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set { if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.FinishIfInstant();
		return comp;
	}
}
