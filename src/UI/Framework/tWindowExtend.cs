/*
 * Extension methods that run a window's coroutines on its UI object. Starting one needs the UI to
 * exist, and stopping goes through a CoroutineHelper component on that object.
 */
using System.Collections;
using UnityEngine;

// 窗口的协程在窗口界面上运行
public static class tWindowExtend
{
    public static Coroutine StartCoroutine(this tWindow window, IEnumerator routine)
    {
        // Without UI, the error is logged and null is returned, so the caller gets no handle to
        // stop.
        if (window.mGameObjUI == null)
        {
            LOG.logError("Window no ui for coroutine >" + window.mWinName);
            return null;
        }
        return window.mGameObjUI.StartCoroutine(routine);
    }

    public static void StopCoroutine(this tWindow window, Coroutine routine)
    {
        // When the UI or its CoroutineHelper is missing, or the handle is null, nothing is
        // stopped.
        CoroutineHelper helper = window.mGameObjUI == null ? null : window.mGameObjUI.GetComponent<CoroutineHelper>();
        if (helper != null && routine != null)
        {
            helper.StopCoroutine(routine);
        }
    }

    public static void StopCoroutine(this tWindow window, IEnumerator routine)
    {
        CoroutineHelper helper = window.mGameObjUI == null ? null : window.mGameObjUI.GetComponent<CoroutineHelper>();
        if (helper != null && routine != null)
        {
            helper.StopCoroutine(routine);
        }
    }

    public static void StopAllCoroutine(this tWindow window)
    {
        CoroutineHelper helper = window.mGameObjUI == null ? null : window.mGameObjUI.GetComponent<CoroutineHelper>();
        if (helper != null)
        {
            helper.StopAllCoroutines();
        }
    }
}
