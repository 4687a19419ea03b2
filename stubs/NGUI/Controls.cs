// Stand-in for the NGUI widget library: the controls that react to the NGUI messages (UIButton, UIToggle, UIInput, UIProgressBar/UISlider, UIEventTrigger, UIDragObject) and UICamera's event state.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>Tints the widget on the same object by state: normal, hover, pressed or disabled.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	Color mDefaultColor = Color.white;
	bool mDefaultSet;
	State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }

	/// <summary>The normal colour; the widget's own colour until one is given.</summary>
	public Color defaultColor
	{
		get
		{
			// The widget's colour is taken before any state colour replaces it.
			if (!mDefaultSet)
			{
				UIWidget w = GetComponent<UIWidget>();
				if (w != null) mDefaultColor = w.color;
				mDefaultSet = true;
			}
			return mDefaultColor;
		}
		set
		{
			mDefaultColor = value;
			mDefaultSet = true;
			if (mState == State.Normal) ApplyColor();
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mDefaultSet) mDefaultColor = defaultColor;
		mState = state;
		ApplyColor();
	}

	void ApplyColor()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		switch (mState)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = defaultColor; break;
		}
	}
}

/// <summary>
/// A button: the click (OnClick message, as UICamera sends it) runs onClick with
/// UIButton.current set, only while isEnabled. The game's own addition playSndOnClick plays the
/// game's tap sound ("界面点击", through ResMgr.PlaySndForCond) before the handlers.
/// </summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool playSndOnClick = true;

	bool mIsEnabled = true;

	/// <summary>Whether the button takes clicks: the component is enabled and not switched off, and a
	/// collider on its object is on (one that the code switched off lets no tap through).</summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled && GameLoop.TapReaches(gameObject); }
		set
		{
			if (mIsEnabled == value) return;
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	/// <summary>The sprite the button shows in its normal state (the UISprite on its object).</summary>
	public string normalSprite
	{
		get
		{
			UISprite sp = GetComponent<UISprite>();
			return sp == null ? null : sp.spriteName;
		}
		set
		{
			UISprite sp = GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}

	public virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			if (playSndOnClick) PlayClickSound();
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}

	public override string DescribeForTree()
	{
		// A button shown in the disabled state looks disabled even though NGUI still lets it click.
		return isEnabled && state != State.Disabled ? "button enabled" : "button disabled";
	}

	static bool sndLooked;
	static MethodInfo sndPlay;
	static FieldInfo sndOwner;

	/// <summary>
	/// The game's tap sound. The game's sound manager (global class ResMgr, whose static cs is the
	/// live instance) is found by name, since this library is built apart from the game.
	/// </summary>
	static void PlayClickSound()
	{
		if (!sndLooked)
		{
			sndLooked = true;
			foreach (Assembly asm in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				System.Type t = asm.GetType("ResMgr");
				if (t == null) continue;
				sndPlay = t.GetMethod("PlaySndForCond", BindingFlags.Public | BindingFlags.Static, null, new System.Type[] { typeof(string) }, null);
				sndOwner = t.GetField("cs", BindingFlags.Public | BindingFlags.Static);
				break;
			}
		}
		if (sndPlay == null || sndOwner == null || (Object)sndOwner.GetValue(null) == null) return;
		sndPlay.Invoke(null, new object[] { "界面点击" });
	}
}

/// <summary>
/// A checkbox or tab. Toggles sharing a non-zero group are exclusive: switching one on switches
/// the others off (each firing its own onChange first), and the one on can't be switched off
/// unless optionCanBeNone. Until Start, a value set is only recorded in startsActive; Start then
/// sets a toggle that starts active on, firing onChange with the handlers added in the meantime.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	public static List<UIToggle> list = new List<UIToggle>();

	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mStarted;
	bool mIsActive;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted || group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		mStarted = true;
		if (startsActive) Set(true);
	}

	public void OnClick()
	{
		if (enabled) value = !value;
	}

	public void Set(bool state)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			foreach (UIToggle t in list.ToArray())
			{
				if (t != this && t != null && t.group == group && t.value) t.Set(false);
			}
		}
		mIsActive = state;
		UIToggle prev = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = prev;
		}
	}

	public override string DescribeForTree()
	{
		return value ? "toggle on" : "toggle off";
	}
}

/// <summary>
/// A text box. value shows on its label (the defaultText while empty, stars for a password); a
/// change runs onChange and Enter runs onSubmit, each with UIInput.current set. The console's
/// `type PATH TEXT` and `submit PATH` arrive as the OnConsoleType / OnConsoleSubmit messages.
/// </summary>
public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = string.Empty;
	string mDefaultText;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = string.Empty;
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			UIInput prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}

	/// <summary>The hint shown while empty; a prefab's label text is taken for it at Start.</summary>
	public string defaultText
	{
		get { return mDefaultText ?? string.Empty; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	void Start()
	{
		// A prefab that doesn't wire the label gets the one on a child.
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (mDefaultText == null && string.IsNullOrEmpty(mValue) && label != null) mDefaultText = label.text;
		UpdateLabel();
	}

	void OnDisable()
	{
		if (selection == this) selection = null;
	}

	public void Submit()
	{
		if (current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = null;
		}
	}

	/// <summary>Console `type`: the text becomes the value, as if typed into the selected box.</summary>
	public void OnConsoleType(string text)
	{
		isSelected = true;
		value = text;
	}

	/// <summary>Console `submit`: Enter in the box.</summary>
	public void OnConsoleSubmit()
	{
		Submit();
	}

	string shownValue
	{
		get { return inputType == InputType.Password ? new string('*', mValue.Length) : mValue; }
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? defaultText : shownValue;
	}

	public override string DescribeForTree()
	{
		return "input \"" + shownValue.Replace("\n", "\\n") + "\"";
	}
}

/// <summary>A bar filled to value (0..1); a change runs onChange with current set.</summary>
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}

	public override string DescribeForTree()
	{
		return "bar " + mValue.ToString("0.00", CultureInfo.InvariantCulture);
	}
}

/// <summary>A progress bar the player can drag.</summary>
public class UISlider : UIProgressBar
{
}

/// <summary>Runs its lists on the NGUI messages of its object, with UIEventTrigger.current set.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDrag = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = null;
		}
	}

	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
	void OnClick() { Run(onClick); }
	void OnDrag(Vector2 delta) { Run(onDrag); }
}

/// <summary>Moves its object by the drag, scaled per axis by dragMovement.</summary>
public class UIDragObject : MonoBehaviour
{
	public Vector3 dragMovement = new Vector3(1f, 1f, 0f);

	void OnDrag(Vector2 delta)
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x + delta.x * dragMovement.x, pos.y + delta.y * dragMovement.y, pos.z);
	}
}

/// <summary>
/// NGUI's input camera. Here only its event state: the touch being handled and where the last
/// event happened, in screen pixels. Whoever sends the NGUI messages sets these first.
/// </summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public int clickCount;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static Vector2 lastEventPosition = Vector2.zero;
}
