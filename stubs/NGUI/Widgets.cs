// Stand-in for the NGUI widget library: the drawn widgets (UIRect, UIWidget, UILabel, UISprite, UIAtlas, UITexture) and UIPanel, kept as plain state.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>Anything with an alpha: a widget or a panel (what TweenAlpha fades).</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

/// <summary>A rectangle of the UI: size, depth, tint and the pivot its position refers to.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public int width = 100;
	public int height = 100;
	public int depth = 0;
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Where the pivot sits inside the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = 0.5f, y = 0.5f;
			if (pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft) x = 0f;
			else if (pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight) x = 1f;
			if (pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight) y = 1f;
			else if (pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight) y = 0f;
			return new Vector2(x, y);
		}
	}

	/// <summary>Puts the widget on whole units; the sprite and texture also take their art's size.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}

/// <summary>
/// Text widget. With supportEncoding the text may hold NGUI's markup ([ff0000] colours, [-],
/// [b], [url=...]...[/url] links); what is shown is the text without it. Layout is plain: every
/// character is a cell fontSize high, half as wide for narrow (Latin) characters.
/// </summary>
public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int fontSize = 20;
	public bool supportEncoding = true;
	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	/// <summary>The text as shown: the markup removed.</summary>
	public string processedText
	{
		get
		{
			List<Glyph> glyphs = Parse();
			StringBuilder sb = new StringBuilder(glyphs.Count);
			foreach (Glyph g in glyphs) sb.Append(g.ch);
			return sb.ToString();
		}
	}

	/// <summary>Sizes the label to fit its text on unwrapped lines.</summary>
	public void AssumeNaturalSize()
	{
		float lineWidth = 0f, maxWidth = 0f;
		int lines = 1;
		foreach (Glyph g in Parse())
		{
			if (g.ch == '\n')
			{
				lines++;
				lineWidth = 0f;
				continue;
			}
			lineWidth += CharWidth(g.ch);
			if (lineWidth > maxWidth) maxWidth = lineWidth;
		}
		width = Mathf.Max(2, Mathf.CeilToInt(maxWidth));
		height = lines * fontSize;
	}

	/// <summary>
	/// The url of the [url=...] link drawn at the given label-local position (relative to the
	/// pivot), or null. Lines wrap at the label's width.
	/// </summary>
	public string GetUrlAtPosition(Vector2 localPos)
	{
		Vector2 po = pivotOffset;
		float left = -po.x * width;
		float top = (1f - po.y) * height;
		float x = 0f, y = 0f;
		foreach (Glyph g in Parse())
		{
			if (g.ch == '\n')
			{
				x = 0f;
				y += fontSize;
				continue;
			}
			float w = CharWidth(g.ch);
			if (width > 0 && x > 0f && x + w > width)
			{
				x = 0f;
				y += fontSize;
			}
			float cx = left + x, cy = top - y;
			if (localPos.x >= cx && localPos.x < cx + w && localPos.y <= cy && localPos.y > cy - fontSize)
				return g.url;
			x += w;
		}
		return null;
	}

	public override string DescribeForTree()
	{
		if (!enabled) return null;
		string shown = processedText;
		if (string.IsNullOrEmpty(shown)) return null;
		return "label \"" + shown.Replace("\n", "\\n") + "\"";
	}

	struct Glyph
	{
		public char ch;
		public string url;
	}

	float CharWidth(char c)
	{
		return c >= 0x2E80 ? fontSize : fontSize * 0.5f;
	}

	List<Glyph> Parse()
	{
		List<Glyph> result = new List<Glyph>();
		string s = text ?? string.Empty;
		string url = null;
		for (int i = 0; i < s.Length; ++i)
		{
			if (supportEncoding && s[i] == '[')
			{
				int end = s.IndexOf(']', i);
				if (end > i)
				{
					string tag = s.Substring(i + 1, end - i - 1);
					if (IsMarkup(tag))
					{
						if (tag.StartsWith("url=")) url = tag.Substring(4);
						else if (tag == "/url") url = null;
						i = end;
						continue;
					}
				}
			}
			Glyph g;
			g.ch = s[i];
			g.url = url;
			result.Add(g);
		}
		return result;
	}

	static bool IsMarkup(string tag)
	{
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
				return true;
		}
		if (tag.StartsWith("url=")) return true;
		if (tag.Length != 6 && tag.Length != 8) return false;
		foreach (char c in tag)
			if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}
}

/// <summary>One sprite of an atlas: its name, size and the borders of a sliced sprite.</summary>
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;
}

/// <summary>The sprite sheet a UISprite picks its sprite from, listed by name.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The listed entry of that name; the art of any other name is blank: a one-pixel sprite.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sd in spriteList)
			if (sd != null && sd.name == name) return sd;
		return new UISpriteData { name = name, width = 1, height = 1 };
	}
}

/// <summary>Sprite widget: shows the sprite named spriteName from its atlas.</summary>
public class UISprite : UIWidget
{
	public string spriteName;

	[SerializeField] UIAtlas mAtlas;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	/// <summary>The atlas entry of the current sprite, or null when the atlas has no such sprite.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas == null ? null : mAtlas.GetSprite(spriteName);
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = GetAtlasSprite();
		if (sd == null) return;
		width = sd.width;
		height = sd.height;
	}

	public override string DescribeForTree()
	{
		if (!enabled || string.IsNullOrEmpty(spriteName)) return null;
		return "sprite \"" + spriteName + "\"";
	}
}

/// <summary>Texture widget: shows mainTexture.</summary>
public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture == null) return;
		width = mTexture.width;
		height = mTexture.height;
	}
}

/// <summary>
/// Groups the widgets under it: draw order (depth), alpha and the clipped region, whose centre
/// moves with clipOffset as a scroll view scrolls.
/// </summary>
public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	public int depth = 0;
	public int startingRenderQueue = 3000;
	public Clipping clipping = Clipping.None;
	/// <summary>Clip centre (x, y) and size (z, w).</summary>
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset = Vector2.zero;

	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Sets the clip region: centre (x, y) and size.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		baseClipRegion = new Vector4(x, y, width, height);
	}

	/// <summary>The clip region's size; an unclipped panel covers the screen.</summary>
	public float width { get { return clipping == Clipping.None ? Screen.width : baseClipRegion.z; } }
	public float height { get { return clipping == Clipping.None ? Screen.height : baseClipRegion.w; } }
}
