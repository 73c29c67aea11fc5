// Stands in for NGUI's UITextList: paragraphs of text shown together in a label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    private UILabel mLabel;

    private readonly List<string> mParagraphs = new List<string>();

    public void Clear()
    {
        mParagraphs.Clear();
        Rebuild();
    }

    public void Add(string text)
    {
        mParagraphs.Add(text);
        Rebuild();
    }

    private void Rebuild()
    {
        if (mLabel == null)
            mLabel = GetComponentInChildren<UILabel>(true);
        if (mLabel != null)
            mLabel.text = string.Join("\n", mParagraphs);
    }
}
