/*
 * Click handler that looks up the owning window through UI.GetWindowByObject and closes it; when
 * mCloseHandle is set, it runs that instead and skips the lookup.
 */
using System;
using UnityEngine;

// 关闭按钮: 点击时关闭所在的窗口并调用窗口的 mClickCloseCallBack (如窗口自己的关闭处理), 设置了 mCloseHandle 时改为调用它
public class UIButtonClose : MonoBehaviour
{
    public Action mCloseHandle = null;

    void OnClick()
    {
        if (!enabled)
        {
            return;
        }
        if (mCloseHandle != null)
        {
            mCloseHandle();
            return;
        }
        tWindow window = UI.GetWindowByObject(gameObject);
        if (window != null)
        {
            Action callBack = window.mClickCloseCallBack;
            // The callback is taken and cleared before Close, so it runs once, after the window is
            // hidden, and a later close with no new callback runs nothing.
            window.mClickCloseCallBack = null;
            window.Close();
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
