/*
 * Base class for UI windows, each of which is also an event. After creation it reads its
 * WindowConfig record, and then Init runs once. Open builds the prefab on first use under the
 * configured root and anchor, shows it, and notifies UI, the sound system, OnOpen and Guide. Close
 * hides it, settles unfinished tweens and notifies UI, the sound system, OnClose and Guide.
 * Whether a window is open is read from its object's active flag, so every step depends on
 * mGameObjUI; the remaining members find objects under that UI by name and set texts, visibility,
 * button data, countdowns and tweens on them.
 */
using System;
using UnityEngine;
using Logic;
using DataTable;

// 窗口基类: 一个窗口是一个事件, 由 WindowFactory 按名字创建一次, 界面按 WindowConfig 表的配置在 UIRoot 的界面相机 Camera 下创建
public class tWindow : CEvent
{
    /// <summary>
    /// Cached UI camera used by the world/UI position conversions.
    /// </summary>
    static public Camera mUICamera = null;
    /// <summary>
    /// Gates both the open sound and the close sound for every window.
    /// </summary>
    static public bool mPlayOpenSound = true;
    /// <summary>
    /// UIButtonEvent plays this on clicks when it is set.
    /// </summary>
    static public AudioSource mClickBtnSound = null;

    public GameObject mGameObjUI = null;
    /// <summary>
    /// Defaults to the window name and is replaced by the PREFAB column when a config record
    /// exists.
    /// </summary>
    public string mWinPrefabName = string.Empty;
    public string mBundlename = string.Empty;
    public string mRootName = string.Empty;
    public string mAnchor = string.Empty;
    public string mWinName = string.Empty;
    /// <summary>
    /// Set by CacheOpen; nothing in this class clears it.
    /// </summary>
    public bool mIsRecordOpen = false;
    public bool mIsCache = false;
    public bool mbCanOpwnGuide = true;
    /// <summary>
    /// UIButtonClose clears this and then runs it once after closing this window.
    /// </summary>
    public Action mClickCloseCallBack = null;
    /// <summary>
    /// Sound ids for opening and closing; zero or less means no sound is played.
    /// </summary>
    public int mCfgOpenSound = 0;
    public int mCfgCloseSound = 0;

    // WindowConfig 中窗口的种类: 主界面窗口, 任务奖励窗口
    public int mWinType = 0;
    public const int HOST_WINDOW = 1;
    public const int TASK_REWARD_WINDOW = 2;

    public tWindow()
    {
    }

    // 创建后调用一次, 注册按钮事件
    public virtual void Init()
    {
    }

    // 读取 WindowConfig 表中本窗口的配置
    public void InitConfig(string winName)
    {
        // The window name doubles as the prefab name and the root falls back to the common UI
        // root; these defaults stay when the table or the record is missing.
        mWinName = winName;
        mWinPrefabName = winName;
        mRootName = CommonParam.msUIRootName;

        DataRecord config = DataCenter.mWindowConfig == null ? null : DataCenter.mWindowConfig.GetRecord(winName);
        if (config == null)
        {
            return;
        }
        mWinPrefabName = (string)config["PREFAB"];
        mBundlename = (string)config["BUNDLE"];
        string root = (string)config["ROOT"];
        // An empty ROOT keeps the default root instead of clearing it.
        if (!string.IsNullOrEmpty(root))
        {
            mRootName = root;
        }
        mAnchor = (string)config["ANCHOR"];
        // Any nonzero CACHE value turns caching on.
        mIsCache = (int)config["CACHE"] != 0;
        mWinType = (int)config["TYPE"];
        mCfgOpenSound = (int)config["OPEN_SOUND"];
        mCfgCloseSound = (int)config["CLOSE_SOUND"];
    }

    // 按配置创建界面
    private bool CreateWindowUI()
    {
        // The object is created once; later calls reuse it, even after Close has hidden it.
        if (mGameObjUI != null)
        {
            return true;
        }

        GameObject parent = GameObject.Find(mRootName);
        if (parent != null)
        {
            // Without an anchor, the window is placed under the child named Camera of the root.
            parent = GameCommon.FindObject(parent, string.IsNullOrEmpty(mAnchor) ? "Camera" : mAnchor);
        }
        if (parent == null)
        {
            LOG.logError("Window root no exist >" + mRootName + " " + mAnchor);
            return false;
        }

        // The path joins the UI prefab folder with the prefab name, and the bundle name is passed
        // alongside.
        mGameObjUI = GameCommon.CreateObjectFromBundleOrLocal(CommonParam.strUIPrefabsPath + mWinPrefabName, mBundlename, parent);
        if (mGameObjUI == null)
        {
            LOG.logError("Window prefab no exist >" + mWinPrefabName);
            return false;
        }
        // Renamed to the prefab name, which is the name TweenWindowOpen and TweenWindowClose look
        // up.
        mGameObjUI.name = mWinPrefabName;
        // Created hidden, so IsOpen stays false until Open activates it.
        mGameObjUI.SetActiveBetter(false);
        return true;
    }

    public virtual void Destroy()
    {
        // Closing first runs the normal close steps before the object is destroyed.
        if (IsOpen())
        {
            Close();
        }
        if (mGameObjUI != null)
        {
            GameObject.Destroy(mGameObjUI);
        }
        // Cleared so that the next Open builds the UI again.
        mGameObjUI = null;
    }

    // 打开窗口, 已经打开时重新打开 (子类的 Open 接着按 param 显示)
    public virtual void Open(object param)
    {
        // A missing root or prefab leaves the window closed; the error has already been logged.
        if (!CreateWindowUI())
        {
            return;
        }

        // A second Open on a window that is already shown only repeats OnOpen: no sound, no UI
        // notification and no Guide notification.
        if (IsOpen())
        {
            OnOpen();
            return;
        }

        // Shown before UI.OnWindowOpen and OnOpen, so both see the window as open.
        mGameObjUI.SetActiveBetter(true);
        UI.OnWindowOpen(this);
        PlayOpenSound();
        OnOpen();
        Guide.OnOpenWindow(mWinName);
    }

    public void Open()
    {
        Open(null);
    }

    public virtual void Close()
    {
        // Closing a hidden or never-built window does nothing, so repeated calls have no effect.
        if (!IsOpen())
        {
            return;
        }

        // Stops this event's updates before the object is hidden.
        StopUpdate();
        if (mGameObjUI != null)
        {
            mGameObjUI.SetActiveBetter(false);
            // 没播完的动画 (被关全部窗口打断的关闭动画) 停在打开的样子: 再打开时不会播完它又关闭
            foreach (UITweener tween in mGameObjUI.GetComponentsInChildren<UITweener>(true))
            {
                // Only enabled one-shot tweens are forced to their end; looping and ping-pong
                // tweens are left as they are.
                if (tween.enabled && tween.style == UITweener.Style.Once)
                {
                    tween.tweenFactor = 1f;
                    tween.Sample(1f, true);
                    tween.enabled = false;
                }
            }
        }
        // Notified after hiding, so UI already sees IsOpen as false.
        UI.OnWindowClose(this);
        if (mPlayOpenSound && mCfgCloseSound > 0)
        {
            Sound.PlayAudioInMainCamera(mCfgCloseSound, "_CloseWindow");
        }
        OnClose();
        Guide.OnCloseWindow(mWinName);
    }

    // 打开时调用一次
    public virtual void OnOpen()
    {
    }

    // 关闭时调用
    public virtual void OnClose()
    {
    }

    // 已经打开时再次打开, 刷新界面
    public virtual bool Refresh(object param)
    {
        // The base refresh does nothing and reports success.
        return true;
    }

    public bool Refresh()
    {
        return Refresh(null);
    }

    // 界面物体显示着就是打开的 (关闭全部窗口后再 SetActive(true) 的加载界面也是)
    public bool IsOpen()
    {
        // activeSelf reads only the object's own flag, so the window counts as open even under an
        // inactive parent.
        return mGameObjUI != null && mGameObjUI.activeSelf;
    }

    // 打开的窗口占住操作
    public virtual bool HoldControl()
    {
        // Defaults to the open state; overrides can answer differently.
        return IsOpen();
    }

    // 记录下来, 等 UI.CacheOpenWindow 时打开
    public void CacheOpen()
    {
        mIsRecordOpen = true;
    }

    public virtual void PlayOpenSound()
    {
        // Same rule as the close sound: the global switch must be on and the id must be positive.
        if (mPlayOpenSound && mCfgOpenSound > 0)
        {
            Sound.PlayAudioInMainCamera(mCfgOpenSound, "_OpenWindow");
        }
    }

    // 功能开放: 功能按钮的状态
    public virtual void OpenFuncSetButtonInfo(GameObject buttonObj, eButtonLabelOutlineColor type)
    {
        UICommon.SetButtonInfo(buttonObj, type);
    }

    public virtual void OpenFuncVisibleButton(GameObject buttonObj, bool visible)
    {
        if (buttonObj != null)
        {
            buttonObj.SetActiveBetter(visible);
        }
    }

    public virtual void OpenFuncButtonStartTween(GameObject buttonObj)
    {
        if (buttonObj == null)
        {
            return;
        }
        // This includes tweens on inactive children; each one is rewound to its start and played
        // forward.
        UITweener[] tweens = buttonObj.GetComponentsInChildren<UITweener>(true);
        foreach (UITweener tween in tweens)
        {
            tween.tweenFactor = 0f;
            tween.PlayForward();
        }
    }

    public GameObject GetMGameObjUI()
    {
        return mGameObjUI;
    }

    public GameObject GetSub(string name)
    {
        if (mGameObjUI == null)
        {
            return null;
        }
        // Searches by name through GameCommon.FindObject, while GetChild uses Transform.Find,
        // which matches only a direct child or a slash-separated path.
        return GameCommon.FindObject(mGameObjUI, name);
    }

    public GameObject GetChild(string name)
    {
        if (mGameObjUI == null)
        {
            return null;
        }
        Transform child = mGameObjUI.transform.Find(name);
        return child == null ? null : child.gameObject;
    }

    /// <summary>
    /// Returns null when the named object is missing or has no such component.
    /// </summary>
    public T GetComponent<T>(string name) where T : Component
    {
        GameObject obj = GetSub(name);
        if (obj == null)
        {
            return null;
        }
        return obj.GetComponent<T>();
    }

    // 物体或它的子物体上的组件
    public T GetComponentInChildren<T>(string name) where T : Component
    {
        return GameCommon.GetComponentTryChild<T>(GetSub(name), true);
    }

    public UISprite GetSprite(string name)
    {
        return GetComponent<UISprite>(name);
    }

    public UISprite GetUISprite(string parentName, string name)
    {
        return GameCommon.FindComponent<UISprite>(GetSub(parentName), name);
    }

    public UILabel GetLable(string name)
    {
        return GetComponent<UILabel>(name);
    }

    public UIPanel GetUIPanel(string parentName, string name)
    {
        return GameCommon.FindComponent<UIPanel>(GetSub(parentName), name);
    }

    public UIGrid GetUIGrid(GameObject parent, string name)
    {
        return GameCommon.FindComponent<UIGrid>(parent, name);
    }

    public UITable GetUITable(string name)
    {
        return GetComponent<UITable>(name);
    }

    public UIScrollView GetUIScrollView(string parentName, string name)
    {
        return GameCommon.FindComponent<UIScrollView>(GetSub(parentName), name);
    }

    public TweenPosition GetUITweenPosition(string parentName, string name)
    {
        return GameCommon.FindComponent<TweenPosition>(GetSub(parentName), name);
    }

    public UIPlayTween GetUIPlayTween(string parentName, string name)
    {
        return GameCommon.FindComponent<UIPlayTween>(GetSub(parentName), name);
    }

    public TypewriterEffect GetTypeWriterEffect(string name)
    {
        return GetComponent<TypewriterEffect>(name);
    }

    public string GetText(string name)
    {
        UILabel label = GetLable(name);
        // A missing label reads as an empty string, not null; GetInputText does the same for
        // inputs.
        return label == null ? string.Empty : label.text;
    }

    public string GetInputText(string name)
    {
        UIInput input = GetComponent<UIInput>(name);
        return input == null ? string.Empty : input.value;
    }

    public bool SetText(string name, string text)
    {
        UILabel label = GetLable(name);
        // Unlike GetText, a missing label is logged as a warning and reported as false.
        if (label == null)
        {
            LOG.logWarn("Window " + mWinName + " no exist label >" + name);
            return false;
        }
        label.text = text;
        return true;
    }

    public bool SetUIText(string parentName, string name, string text)
    {
        return GameCommon.SetUIText(GetSub(parentName), name, text);
    }

    public bool SetUIText(string grandName, string parentName, string name, string text)
    {
        // Walks three levels: grandName from the UI, then parentName under it, then the label
        // under that.
        return GameCommon.SetUIText(GameCommon.FindObject(GetSub(grandName), parentName), name, text);
    }

    public void SetAllLabels(GameObject obj, string text)
    {
        GameCommon.SetAllLabelText(obj, text);
    }

    public void SetAllLabels(string name, string text)
    {
        GameCommon.SetAllLabelText(GetSub(name), text);
    }

    public void SetVisible(string name, bool visible)
    {
        GameObject obj = GetSub(name);
        if (obj != null)
        {
            obj.SetActiveBetter(visible);
        }
    }

    /// <summary>
    /// Applies the same visibility to every listed name; names that are not found are skipped.
    /// </summary>
    public void SetVisible(bool visible, params string[] names)
    {
        foreach (string name in names)
        {
            SetVisible(name, visible);
        }
    }

    public void SetUIVisiable(string parentName, string name, bool visible)
    {
        GameCommon.SetUIVisiable(GetSub(parentName), name, visible);
    }

    public void SetUIVisiable(string grandName, string parentName, string name, bool visible)
    {
        GameCommon.SetUIVisiable(GameCommon.FindObject(GetSub(grandName), parentName), name, visible);
    }

    public bool SetUISprite(string name, string atlasName, string spriteName, bool makePixelPerfect = false)
    {
        // Searches from the whole UI rather than from a named parent.
        return GameCommon.SetUISpriteEx(mGameObjUI, name, atlasName, spriteName, makePixelPerfect);
    }

    public bool SetUISprite(string parentName, string name, string atlasName, string spriteName, bool makePixelPerfect)
    {
        return GameCommon.SetUISpriteEx(GetSub(parentName), name, atlasName, spriteName, makePixelPerfect);
    }

    // 按钮上的数据
    public bool SetButtonData(string buttonName, string key, object value)
    {
        return SetBtnData(mGameObjUI, buttonName, key, value);
    }

    public bool SetBtnData(GameObject parent, string buttonName, string key, object value)
    {
        // Returns false when no button data is found under the parent for that button name.
        NiceData data = GameCommon.GetButtonData(parent, buttonName);
        if (data == null)
        {
            return false;
        }
        data.set(key, value);
        return true;
    }

    public bool SetBtnData(string parentName, string buttonName, string key, object value)
    {
        return SetBtnData(GetSub(parentName), buttonName, key, value);
    }

    public bool SetBtnData(string grandName, string parentName, string buttonName, string key, object value)
    {
        return SetBtnData(GameCommon.FindObject(GetSub(grandName), parentName), buttonName, key, value);
    }

    // 标签上显示到 overTime(服务器时间, 秒) 的倒计时, 到时回调
    public bool SetCountdownTime(string labelName, long overTime)
    {
        return SetCountdownTime(mGameObjUI, labelName, overTime, null);
    }

    public bool SetCountdownTime(string labelName, long overTime, CallBack callBack)
    {
        return SetCountdownTime(mGameObjUI, labelName, overTime, callBack);
    }

    public bool SetCountdownTime(GameObject parent, string labelName, long overTime)
    {
        return SetCountdownTime(parent, labelName, overTime, null);
    }

    public bool SetCountdownTime(GameObject parent, string labelName, long overTime, CallBack callBack)
    {
        // True only when the label was found and the countdown was set up.
        return SetCountdown(parent, labelName, overTime, callBack) != null;
    }

    // 倒计时 seconds 秒
    public bool SetOverTime(GameObject parent, string labelName, int seconds, CallBack callBack = null)
    {
        // Turns a relative duration into an absolute end time: with server time 1000 and seconds
        // 60, the countdown ends at 1060.
        return SetCountdown(parent, labelName, CommonParam.NowServerTime() + seconds, callBack) != null;
    }

    static public CountdownUI SetCountdown(GameObject parent, string labelName, long overTime, CallBack callBack)
    {
        UILabel label = GameCommon.FindComponent<UILabel>(parent, labelName);
        if (label == null)
        {
            LOG.logWarn("Count down label no exist >" + labelName);
            return null;
        }
        // An existing CountdownUI is reused, so a new call replaces the old end time and callback
        // instead of adding a second countdown.
        CountdownUI countdown = label.GetComponent<CountdownUI>();
        if (countdown == null)
        {
            countdown = label.gameObject.AddComponent<CountdownUI>();
        }
        countdown.mOverTime = overTime;
        countdown.mCallBack = callBack;
        countdown.enabled = true;
        // The time is shown at once instead of waiting for the component's own updates.
        countdown.ShowTime();
        return countdown;
    }

    // 标签上的数字在 duration 秒内从 fromNum 变到 toNum
    static public void ChangeNumber(GameObject parent, string labelName, float fromNum, float toNum, float duration = 1f, int decimals = 0)
    {
        UILabel label = GameCommon.FindComponent<UILabel>(parent, labelName);
        if (label == null)
        {
            return;
        }
        // The coroutine runs through the label's object, so it belongs to that label rather than
        // to the window.
        label.gameObject.StartCoroutine(_ChangeNumber(label, fromNum, toNum, duration, decimals));
    }

    static private System.Collections.IEnumerator _ChangeNumber(UILabel label, float fromNum, float toNum, float duration, int decimals)
    {
        // "F" plus decimals is a fixed-point format, so with decimals 2 the value 3.14159 shows as
        // 3.14.
        string format = "F" + decimals.ToString();
        float startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            // Linear interpolation: going from 0 to 100 over 1 second, the label shows 25 at 0.25
            // seconds.
            float rate = (Time.time - startTime) / duration;
            label.text = (fromNum + (toNum - fromNum) * rate).ToString(format);
            yield return null;
        }
        // Ends on the exact target, because the last frame inside the loop falls short of it; a
        // duration of zero or less skips the loop and sets the target at once.
        label.text = toNum.ToString(format);
    }

    // 世界坐标与界面坐标的转换
    static public Vector3 WorldToUIPosition(Vector3 worldPos)
    {
        Camera uiCamera = GetUICamera();
        // If either camera is missing, the input is returned unchanged.
        if (uiCamera == null || Camera.main == null)
        {
            return worldPos;
        }
        // Projects through the main camera to screen space, then back out through the UI camera,
        // and sets z to zero.
        Vector3 pos = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPos));
        pos.z = 0f;
        return pos;
    }

    static public Vector3 UIToWorldPosition(Vector3 uiPos)
    {
        Camera uiCamera = GetUICamera();
        if (uiCamera == null || Camera.main == null)
        {
            return uiPos;
        }
        // The reverse path: UI camera to screen, then main camera to world, again with z set to
        // zero.
        Vector3 pos = Camera.main.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(uiPos));
        pos.z = 0f;
        return pos;
    }

    static private Camera GetUICamera()
    {
        if (mUICamera == null)
        {
            // Found by name through GameCommon.FindUI; while it is not found, every call searches
            // again.
            GameObject cameraObj = GameCommon.FindUI("Camera");
            if (cameraObj != null)
            {
                mUICamera = cameraObj.GetComponent<Camera>();
            }
        }
        return mUICamera;
    }

    // 播放物体上的 TweenScale, 正向播放完调 openCallBack, 反向播放完调 closeCallBack
    // 反向播放时只给了一个回调 (CreatGuildWindow), 它就是反向播放完的回调
    public void PlayTweenScaleAnim(string name, bool bForward = true, EventDelegate.Callback openCallBack = null, EventDelegate.Callback closeCallBack = null)
    {
        GameObject obj = GetSub(name);
        // Going forward always uses openCallBack. Going backward uses closeCallBack, or
        // openCallBack when closeCallBack is null. So (false, null, Close) ends with Close, and
        // (false, cb) ends with cb.
        PlayTween(obj == null ? null : obj.GetComponent<TweenScale>(), bForward, bForward || closeCallBack == null ? openCallBack : closeCallBack);
    }

    public void PlayTweenAlphaAnim(string name, bool bForward = true, EventDelegate.Callback openCallBack = null, EventDelegate.Callback closeCallBack = null)
    {
        GameObject obj = GetSub(name);
        // Unlike the scale version, going backward here uses only closeCallBack.
        PlayTween(obj == null ? null : obj.GetComponent<TweenAlpha>(), bForward, bForward ? openCallBack : closeCallBack);
    }

    public void PlayTweenPositionAnim(string name)
    {
        GameObject obj = GetSub(name);
        PlayTween(obj == null ? null : obj.GetComponent<TweenPosition>(), true, null);
    }

    static private void PlayTween(UITweener tween, bool bForward, EventDelegate.Callback onFinish)
    {
        // With no tween the callback runs at once, so a close chained on the animation still
        // happens.
        if (tween == null)
        {
            if (onFinish != null)
            {
                onFinish();
            }
            return;
        }
        // Earlier finish callbacks are dropped, so one play fires only the callback given now.
        tween.onFinished.Clear();
        if (onFinish != null)
        {
            tween.AddOnFinished(onFinish);
        }
        // Rewinds to the start of the chosen direction: 0 for forward, 1 for backward.
        tween.tweenFactor = bForward ? 0f : 1f;
        tween.Play(bForward);
    }

    // 背景淡入, 窗口弹出
    public void TweenWindowOpen(string maskName)
    {
        PlayTweenAlphaAnim(maskName, true);
        // The scale tween is looked up on the object named after the prefab.
        PlayTweenScaleAnim(mWinPrefabName, true);
    }

    // 窗口缩回后关闭
    public void TweenWindowClose()
    {
        // Close is the backward finish callback, so the window hides only after shrinking, or at
        // once when no TweenScale is found.
        PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
    }
}
