// Stand-in for the NGUI widget library: scrolling and laying out lists (UIScrollView, UIGrid) and the NGUITools helpers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that scrolls inside its panel's clip region. Scrolling moves this object and moves the
/// panel's clipOffset back by the same amount, so the clip stays put on screen. The content is
/// the widgets below this object; its bounds are taken from their sizes and positions.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	/// <summary>0 shows the top of the content, 1 the bottom (UpdatePosition follows it).</summary>
	public UIProgressBar verticalScrollBar;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>The content is taller than the clip region.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			Vector4 b;
			return canMoveVertically && GetContentBounds(out b) && b.w - b.y > ViewHeight() + 0.001f;
		}
	}

	float ViewWidth() { UIPanel p = panel; return p != null ? p.width : Screen.width; }
	float ViewHeight() { UIPanel p = panel; return p != null ? p.height : Screen.height; }

	/// <summary>The content's rectangle in this object's space: (minX, minY, maxX, maxY).</summary>
	bool GetContentBounds(out Vector4 b)
	{
		b = Vector4.zero;
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (w.transform == transform) continue;
			Vector2 po = w.pivotOffset;
			Vector3 lo = new Vector3(-po.x * w.width, -po.y * w.height, 0f);
			Vector3 hi = new Vector3((1f - po.x) * w.width, (1f - po.y) * w.height, 0f);
			for (Transform t = w.transform; t != null && t != transform; t = t.parent)
			{
				Vector3 s = t.localScale, p = t.localPosition;
				lo = new Vector3(lo.x * s.x + p.x, lo.y * s.y + p.y, 0f);
				hi = new Vector3(hi.x * s.x + p.x, hi.y * s.y + p.y, 0f);
			}
			float minX = Mathf.Min(lo.x, hi.x), maxX = Mathf.Max(lo.x, hi.x);
			float minY = Mathf.Min(lo.y, hi.y), maxY = Mathf.Max(lo.y, hi.y);
			if (!any) b = new Vector4(minX, minY, maxX, maxY);
			else b = new Vector4(Mathf.Min(b.x, minX), Mathf.Min(b.y, minY), Mathf.Max(b.z, maxX), Mathf.Max(b.w, maxY));
			any = true;
		}
		return any;
	}

	/// <summary>Moves the content by the given amount, keeping the clip region in place.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>
	/// Brings the view to a point of the content: x 0 = left edge, 1 = right edge; y 0 = top,
	/// 1 = bottom; only along the axes it moves on.
	/// </summary>
	public void SetDragAmount(float x, float y)
	{
		Vector4 b;
		if (!GetContentBounds(out b)) return;
		UIPanel p = panel;
		Vector2 centre = p != null ? new Vector2(p.baseClipRegion.x + p.clipOffset.x, p.baseClipRegion.y + p.clipOffset.y) : Vector2.zero;
		float hx = ViewWidth() * 0.5f, hy = ViewHeight() * 0.5f;
		float ox = Mathf.Lerp(b.x + hx, b.z - hx, x);
		float oy = Mathf.Lerp(b.w - hy, b.y + hy, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = centre.x - ox;
		if (canMoveVertically) move.y = centre.y - oy;
		MoveRelative(move);
	}

	/// <summary>Shows the start of the content: its top-left corner at the clip's top-left.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}

	/// <summary>Moves the content to where the scroll bar says.</summary>
	public void UpdatePosition()
	{
		SetDragAmount(0f, verticalScrollBar != null ? verticalScrollBar.value : 0f);
	}

	/// <summary>
	/// The mouse wheel: delta times scrollWheelFactor is the part of the clip region's size the
	/// content moves by, along its movement axis.
	/// </summary>
	public void Scroll(float delta)
	{
		if (delta == 0f) return;
		float amount = delta * scrollWheelFactor;
		if (movement == Movement.Vertical)
			MoveRelative(new Vector3(0f, -amount * ViewHeight(), 0f));
		else
			MoveRelative(new Vector3(-amount * ViewWidth(), 0f, 0f));
	}
}

/// <summary>Lays its active children out in cells, rows first (or columns), maxPerLine to a line.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public static class NGUITools
{
	/// <summary>
	/// Destroys every child. They leave the parent at once, so new children added in the same
	/// frame are counted alone; the objects themselves go at the end of the frame.
	/// </summary>
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}
