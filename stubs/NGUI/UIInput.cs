// Stands in for NGUI's UIInput: a text field keeping its value, default text and length limit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string defaultText = "";
    public int characterLimit;
    public bool isSelected;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit)
                v = v.Substring(0, characterLimit);
            if (v == mValue)
                return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}
