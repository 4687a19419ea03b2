// Stand-in for the NGUI widget library: EventDelegate, the callback lists (onClick, onChange, onSubmit, onFinished...) widgets run.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One entry of a widget's event list: either a C# callback or a target behaviour plus the name
/// of a method on it (the form a prefab wires).
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }

	public void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = call == null ? null : call.Method.Name;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// A delegate whose target behaviour has been destroyed does nothing, as in Unity, where the
	/// dead object no longer receives calls.
	/// </summary>
	public bool isValid
	{
		get
		{
			if (mCallback != null)
				return !(mCallback.Target is Object) || (Object)mCallback.Target != null;
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		MethodInfo m = mTarget.GetType().GetMethod(mMethodName,
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
			return false;
		}
		m.Invoke(mTarget, null);
		return true;
	}

	public bool Equals(Callback call)
	{
		return mCallback != null && mCallback.Equals(call);
	}

	public override string ToString()
	{
		return (mTarget != null ? mTarget.GetType().Name + "/" : string.Empty) + mMethodName;
	}

	/// <summary>Runs every delegate of the list; ones added while running wait for the next time.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		EventDelegate[] copy = list.ToArray();
		for (int i = 0; i < copy.Length; ++i)
		{
			if (copy[i] != null) copy[i].Execute();
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list)
			if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		return list.Remove(ev);
	}
}
