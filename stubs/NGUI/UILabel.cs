// Stand-in for NGUI 2.x UILabel with the game's local changes (getLineCount, lastLineLenght, lineSpacig, localizeText,
// firstLineBeginChange, skipLongTextByDots, addDotToEnd, getFirstLineOffset). Text is laid out with a fixed character
// width of half the font size so line counts and sizes follow the text; nothing is drawn. A text set while localizeText
// is on shows the game's language table's text for it (Language.Get in the game's assembly, found by name: NGUI and the
// game's scripts were one assembly in the game).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	// Width of one character in units of the font size.
	public const float CharWidth = 0.5f;

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth;
	[SerializeField] int mMaxLineCount;
	[SerializeField] bool mMultiline = true;
	public bool supportEncoding = true;
	public Effect effectStyle = Effect.None;
	public Vector2 effectDistance = Vector2.one;
	public bool localizeText = true;
	public int lineSpacig;
	public int firstLineBeginChange;
	public bool skipLongTextByDots;
	public bool addDotToEnd;

	public UIFont font { get { return mFont; } set { mFont = value; } }
	public string text { get { return mText; } set { mText = value == null ? "" : localizeText ? Localize(value) : value; } }
	public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }

	static System.Reflection.MethodInfo languageGet;

	static string Localize(string key)
	{
		if (languageGet == null) languageGet = System.Type.GetType("Language, Game").GetMethod("Get");
		return (string)languageGet.Invoke(null, new object[] { key });
	}

	float Scale { get { float s = cachedTransform.localScale.x; return s > 0f ? s : 1f; } }
	float FontSize { get { return mFont != null && mFont.size > 0 ? mFont.size : Scale; } }

	// Height of one line in pixels.
	public float lineHeight { get { return cachedTransform.localScale.y * (1f + lineSpacig / FontSize); } }

	public int getLineCount() { return mText.Length == 0 ? 0 : Lines().Count; }

	// Length in pixels of the last printed line.
	public float lastLineLenght
	{
		get { List<string> l = Lines(); return l.Count == 0 ? 0f : LineLength(l[l.Count - 1], l.Count == 1); }
	}

	// Distance from the label's position to the start of its first line.
	public float getFirstLineOffset()
	{
		List<string> l = Lines();
		float w = l.Count == 0 ? 0f : LineLength(l[0], true);
		switch (pivot)
		{
			case Pivot.Top: case Pivot.Center: case Pivot.Bottom: return w * 0.5f;
			case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: return w;
			default: return 0f;
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			List<string> l = Lines();
			float w = 0f;
			for (int i = 0; i < l.Count; i++) w = Mathf.Max(w, LineLength(l[i], i == 0) / Scale);
			int n = Mathf.Max(1, l.Count);
			return new Vector2(Mathf.Max(w, 1f / Scale), n + (n - 1) * lineSpacig / FontSize);
		}
	}

	float LineLength(string line, bool first)
	{
		return line.Length * CharWidth * Scale + (first ? firstLineBeginChange : 0);
	}

	string Visible(string s)
	{
		return supportEncoding ? Regex.Replace(s, @"\[([0-9a-fA-F]{6}|-)\]", "") : s;
	}

	// Splits the text into printed lines: line breaks, word wrap at lineWidth, maxLineCount.
	List<string> Lines()
	{
		List<string> lines = new List<string>();
		string t = Visible(mText);
		string[] paragraphs = mMultiline ? t.Split('\n') : new[] { t.Replace("\n", " ") };
		foreach (string p in paragraphs)
		{
			StringBuilder line = new StringBuilder();
			foreach (string word in p.Split(' '))
			{
				string next = line.Length == 0 ? word : line + " " + word;
				if (mMaxLineWidth > 0 && mMultiline && line.Length > 0 && LineLength(next, lines.Count == 0) > mMaxLineWidth)
				{
					lines.Add(line.ToString());
					line.Clear().Append(word);
				}
				else line.Clear().Append(next);
			}
			lines.Add(line.ToString());
		}
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount)
		{
			lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
			if (skipLongTextByDots)
			{
				string last = lines[lines.Count - 1];
				lines[lines.Count - 1] = (last.Length > 3 ? last.Substring(0, last.Length - 3) : last) + "...";
			}
		}
		// Dots after the last line show that there is more than the label tells.
		if (addDotToEnd && t.Length > 0 && !lines[lines.Count - 1].EndsWith("...")) lines[lines.Count - 1] += "...";
		return lines;
	}
}
