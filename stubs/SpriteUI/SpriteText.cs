// Stand-in for the sprite UI library's SpriteRoot and SpriteText (sprites and text as plain data), written from the app's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public float width = 1f;
	public float height = 1f;
	public Color color = new Color(1f, 1f, 1f, 1f);

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}
}

// Layout numbers: a character is characterSize * 0.5 wide, a line characterSize * lineSpacing high;
// '\n' breaks a line and a line wider than maxWidth (if > 0) wraps by characters.
[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type { Left }
	public enum Anchor_Pos { Middle_Left, Middle_Center }

	public string text = "";
	public Color color = new Color(1f, 1f, 1f, 1f);
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;
	public Alignment_Type alignment;
	public Anchor_Pos anchor;

	public virtual string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public float TotalWidth
	{
		get
		{
			int widest = 0;
			foreach (int len in Lines(text.Length))
				widest = Math.Max(widest, len);
			return widest * CharWidth;
		}
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetMaxWidth(float w)
	{
		maxWidth = w;
	}

	public int GetDisplayLineCount()
	{
		return Lines(text.Length).Count;
	}

	// World position of the character at charIndex (top-left of the text at the object's position).
	public Vector3 GetInsertionPointPos(int charIndex)
	{
		charIndex = Math.Max(0, Math.Min(charIndex, text.Length));
		List<int> lines = Lines(charIndex);
		int line = lines.Count - 1;
		int col = lines[line];
		if (charIndex < text.Length && text[charIndex] != '\n' && col == PerLine)
		{
			line++;
			col = 0;
		}
		return transform.position + new Vector3(col * CharWidth, -line * characterSize * lineSpacing, 0f);
	}

	private float CharWidth { get { return characterSize * 0.5f; } }

	private int PerLine
	{
		get { return (maxWidth > 0f && CharWidth > 0f) ? Math.Max(1, (int)(maxWidth / CharWidth)) : int.MaxValue; }
	}

	// Lengths of the display lines that the first count characters make.
	private List<int> Lines(int count)
	{
		int perLine = PerLine;
		List<int> lines = new List<int> { 0 };
		for (int i = 0; i < count; i++)
		{
			if (text[i] == '\n')
			{
				lines.Add(0);
				continue;
			}
			if (lines[lines.Count - 1] == perLine)
				lines.Add(0);
			lines[lines.Count - 1]++;
		}
		return lines;
	}
}
