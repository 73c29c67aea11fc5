// Stands in for NGUI's UILabel: a text widget; its printed size is measured from the font size and spacing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never }

    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public Crispness keepCrispWhenShrunk = Crispness.Never;
    public UIFont bitmapFont;
    public Font trueTypeFont;
    public FontStyle fontStyle = FontStyle.Normal;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Left;

    private string mText = "";
    private int mFontSize = 16;
    private int mSpacingX;
    private int mSpacingY;
    private Overflow mOverflow = Overflow.ClampContent;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; ProcessText(); }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Mathf.Max(1, value); ProcessText(); }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { mSpacingX = value; ProcessText(); }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { mSpacingY = value; ProcessText(); }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; ProcessText(); }
    }

    public float effectiveSpacingY
    {
        get { return mSpacingY; }
    }

    public override int width
    {
        get { return base.width; }
        set { base.width = value; if (mOverflow != Overflow.ResizeFreely) ProcessText(); }
    }

    public Vector2 printedSize
    {
        get { return Measure(mOverflow == Overflow.ResizeFreely ? 0 : width); }
    }

    private void ProcessText()
    {
        if (mOverflow == Overflow.ResizeFreely)
        {
            Vector2 size = Measure(0);
            mWidth = Mathf.Max(2, Mathf.CeilToInt(size.x));
            mHeight = Mathf.Max(2, Mathf.CeilToInt(size.y));
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            mHeight = Mathf.Max(2, Mathf.CeilToInt(Measure(width).y));
        }
    }

    public int GetCharacterIndexAtPosition(Vector3 worldPos, bool precise)
    {
        Vector3 p = transform.InverseTransformPoint(worldPos);
        Vector3[] corners = localCorners;
        List<Vector4> glyphs = new List<Vector4>();
        Layout(mOverflow == Overflow.ResizeFreely ? 0 : width, glyphs);
        int line = Mathf.FloorToInt((corners[1].y - p.y) / (mFontSize + mSpacingY));
        float lineWidth = 0f;
        foreach (Vector4 g in glyphs)
        {
            if ((int)g.z == line)
                lineWidth = g.y + g.w;
        }
        float left = corners[0].x + (alignment == NGUIText.Alignment.Center ? (width - lineWidth) * 0.5f : alignment == NGUIText.Alignment.Right ? width - lineWidth : 0f);
        int closest = -1;
        float closestDist = float.MaxValue;
        foreach (Vector4 g in glyphs)
        {
            if ((int)g.z != line)
                continue;
            float x0 = left + g.y;
            if (p.x >= x0 && p.x < x0 + g.w)
                return (int)g.x;
            float dist = Mathf.Abs(p.x - (x0 + g.w * 0.5f));
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = (int)g.x;
            }
        }
        return precise ? -1 : closest;
    }

    private Vector2 Measure(int maxWidth)
    {
        return Layout(maxWidth, null);
    }

    private Vector2 Layout(int maxWidth, List<Vector4> glyphs)
    {
        float widest = 0f, x = 0f;
        int lines = 1;
        bool any = false;
        for (int i = 0; i < mText.Length; ++i)
        {
            int end = SkipSymbol(mText, i);
            if (end != i)
            {
                i = end;
                continue;
            }
            char c = mText[i];
            any = true;
            if (c == '\n')
            {
                widest = Mathf.Max(widest, x);
                x = 0f;
                ++lines;
                continue;
            }
            // Widths come only from the font size here: half of it for a character below 128 and
            // all of it for any other, plus spacingX. NGUI measures each glyph of the bitmap or
            // dynamic font.
            float advance = (c < 128 ? mFontSize * 0.5f : mFontSize) + mSpacingX;
            // A line breaks before whichever character would pass maxWidth, while NGUI breaks at
            // the spaces between words where it can.
            if (maxWidth > 0 && x > 0f && x + advance > maxWidth)
            {
                widest = Mathf.Max(widest, x);
                x = 0f;
                ++lines;
            }
            if (glyphs != null)
                glyphs.Add(new Vector4(i, x, lines - 1, advance));
            x += advance;
        }
        if (!any)
            return Vector2.zero;
        widest = Mathf.Max(widest, x);
        return new Vector2(widest, lines * mFontSize + (lines - 1) * mSpacingY);
    }

    internal static int SkipSymbol(string text, int index)
    {
        if (text[index] != '[')
            return index;
        int end = text.IndexOf(']', index + 1);
        return end > index && IsSymbol(text.Substring(index + 1, end - index - 1)) ? end : index;
    }

    private static bool IsSymbol(string s)
    {
        if (s == "-" || s == "b" || s == "/b" || s == "i" || s == "/i" || s == "u" || s == "/u" || s == "s" || s == "/s" || s == "c" || s == "/c" || s == "sub" || s == "/sub" || s == "sup" || s == "/sup" || s == "/url")
            return true;
        if (s.StartsWith("url="))
            return true;
        if (s.Length != 6 && s.Length != 8)
            return false;
        foreach (char c in s)
        {
            if (!Uri.IsHexDigit(c))
                return false;
        }
        return true;
    }
}
