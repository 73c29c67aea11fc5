/*
 * Shows the voice-recording prompt with a translated hint, and SetVolume lights volume icons 1 to
 * 4 up to the given level, so a level of 2 shows two icons.
 */
using System;
using UnityEngine;
public class AudioWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        InitLabel();
    }

    void InitLabel()
    {
        SetText("text", GameCommon.Translate("手指上滑，取消发送"));
    }

    public void SetVolume(object obj)
    {
        int volume = Convert.ToInt32(obj);
        for (int i = 1; i <= 4; ++i)
        {
            SetVisible("volume_icon" + i.ToString(), i <= volume);
        }
    }
}
