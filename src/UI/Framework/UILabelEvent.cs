/*
 * Keeps character ranges with callbacks for a label; on click it maps the touched point to a
 * character index and runs the callback of the first range that holds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 文字中的一段可以点击: 点中 [start, end) 之间的字时调用它的回调
public class UILabelEvent : MonoBehaviour
{
    /// <summary>
    /// AddEvent and ClearEvent always change all three lists together, so they stay the same length
    /// and entry i is one range with its callback.
    /// </summary>
    private List<int> mStartList = new List<int>();
    private List<int> mEndList = new List<int>();
    private List<Action> mActionList = new List<Action>();

    public void AddEvent(int start, int end, Action action)
    {
        mStartList.Add(start);
        mEndList.Add(end);
        mActionList.Add(action);
    }

    public void ClearEvent()
    {
        mStartList.Clear();
        mEndList.Clear();
        mActionList.Clear();
    }

    void OnClick()
    {
        UILabel label = GetComponent<UILabel>();
        if (!enabled || label == null)
        {
            return;
        }
        int index = label.GetCharacterIndexAtPosition(UICamera.lastWorldPosition, false);
        for (int i = 0; i < mActionList.Count; ++i)
        {
            // Ranges are half-open and checked in the order they were added: with AddEvent(3, 7,
            // a), characters 3 to 6 fire a and 7 does not, and a later overlapping range never
            // fires for the characters it shares.
            if (index >= mStartList[i] && index < mEndList[i])
            {
                if (mActionList[i] != null)
                {
                    mActionList[i]();
                }
                return;
            }
        }
    }
}
