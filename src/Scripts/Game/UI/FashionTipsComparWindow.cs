/*
 * Tips window that leaves setup and comparison display empty, tears itself down on close and wires
 * a gain-way button's data with two actions. The open action registers a callback on GainWayWindow
 * that passes the open flag to this window and, when the FashionTipsWindow was open as the action
 * ran, to that window too; it then hides the black background, which the close action shows again.
 */
using System;
using UnityEngine;

public class FashionTipsComparWindow : FashionTipsWindow
{
    public override void Init()
    {
    }

    public override void ShowComparEquipInfo()
    {
    }

    public override void OnClose()
    {
        ReleaseData();
        Destroy();
        
        // Closing the tips also closes any open GainWayWindow.
        tWindow window = UI.GetWindow("GainWayWindow");
        if (window != null && window.IsOpen())
        {
            window.Close();
        }
    }

    /// <summary>
    /// 显示获取途径后设置
    /// </summary>
    public override void SetSuitButtonActions(GameObject gainWayButtonObj)
    {
        NiceData iconButtonData = gainWayButtonObj.GetComponent<UIButtonEvent>().mData;
        GameObject blackGround = GetSub("black_background");
        Action action = () =>
        {
            FashionTipsWindow window = UI.GetWindow("FashionTipsWindow") as FashionTipsWindow;
            // Evaluated when the action runs, so the later callback uses the open state from that
            // moment.
            bool isOpen = window != null && window.IsOpen();
            GainWayWindow gainWindow = UI.GetWindow("GainWayWindow") as GainWayWindow;
            {
                gainWindow.mCallBack = delegate(bool openFlag)
                    {
                        _OnChild(openFlag);
                        if (isOpen)
                        {
                            window.OnCoChild(openFlag);
                        }
                    };
            };

            if (blackGround != null)
            {
                GameObjectExt.SetActiveBetter(blackGround, false);
            }
        };

        Action closeCallBack = () =>
            {
                if (blackGround != null)
                {
                    GameObjectExt.SetActiveBetter(blackGround, true);
                }
            };

        // Both actions go into the button's data under these keys.
        iconButtonData.set("ACTION", action);
        iconButtonData.set("CLOSE_CALL_BACK", closeCallBack);
    }
}
