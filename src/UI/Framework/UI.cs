/*
 * Keeps one WindowFactory per window name, filled by InitReadyWindow from tWindow subclasses found
 * by reflection plus the WindowConfig table. Opening, closing and lookup by name go through those
 * factories. msOpenWindowList is kept in step through the public OnWindowOpen and OnWindowClose,
 * and the close-all, layering and lookup-by-object helpers work only from that list. The rest
 * wraps common pop-ups: top messages, message boxes that ReadyMessageWindow prepares before they
 * are opened, stage talks tracked in msCurrentTalkEvent, and locks on the player character's
 * movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Logic;
using DataTable;

// 顶部飘字消息
public class MessageStruct
{
    public string mText = string.Empty;
    public float mTime = 0f;
    public bool mHaveSprite = false;
    /// <summary>
    /// ShowTopMessageWithSprite fills mText with preText plus postText alongside the separate
    /// parts, so mText alone still carries the whole line without the icon.
    /// </summary>
    public string mPreText = string.Empty;
    public string mPostText = string.Empty;
    public int mResourceType = 0;
    public int mResourceID = 0;
    public string mAtals = string.Empty;
    public string mSpriteName = string.Empty;
}

// 窗口管理: 按名字找到窗口, 打开关闭, 常用的弹出框
public class UI
{
    /// <summary>
    /// Set by StartStageTalk and cleared by OnStageTalkFinish only when the finishing talk is this
    /// one, so at most one talk is tracked at a time.
    /// </summary>
    static public tEvent msCurrentTalkEvent = null;

    /// <summary>
    /// Keyed by window name. A name registered twice keeps the later factory, because
    /// RegisterWindow assigns by index.
    /// </summary>
    static private Dictionary<string, WindowFactory> msWindowFactory = new Dictionary<string, WindowFactory>();
    /// <summary>
    /// Holds each open window once, in opening order. The close-all methods iterate a ToArray copy
    /// so the list may change while windows close.
    /// </summary>
    static private List<tWindow> msOpenWindowList = new List<tWindow>();

    // 注册全部窗口: 每个窗口类按类名, WindowConfig 中没有类的窗口是 Lua 窗口
    static public void InitReadyWindow()
    {
        // Windows from an earlier initialization get Destroy called before both tables are
        // cleared, so calling this again rebuilds everything.
        foreach (WindowFactory factory in msWindowFactory.Values)
        {
            if (factory.mWindow != null)
            {
                factory.mWindow.Destroy();
            }
        }
        msWindowFactory.Clear();
        msOpenWindowList.Clear();

        foreach (Type type in typeof(tWindow).Assembly.GetTypes())
        {
            // Only concrete subclasses with a public parameterless constructor are registered,
            // each under its short class name. Two classes with the same name in different
            // namespaces therefore share one entry, and the last one found wins.
            if (type.IsSubclassOf(typeof(tWindow)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                RegisterWindow(type.Name, type);
            }
        }

        if (DataCenter.mWindowConfig != null)
        {
            foreach (DataRecord record in DataCenter.mWindowConfig.GetAllRecord().Values)
            {
                // Column 0 of each config record is the window name. Names that already have a C#
                // class keep it, and the rest get LuaWindow.
                string winName = (string)record.get(0);
                if (!msWindowFactory.ContainsKey(winName))
                {
                    RegisterWindow(winName, typeof(LuaWindow));
                }
            }
        }

        // 窗口一开始就都建好: 它们在 Init 中注册的按钮和网络事件, 别处也要用 (CS_RequestRoleData 发 WelfareWindow 注册的 CS_RequestCashData)
        foreach (WindowFactory factory in msWindowFactory.Values)
        {
            factory.GetWindow();
        }
    }

    static private void RegisterWindow(string winName, Type windowType)
    {
        WindowFactory factory = new WindowFactory(winName, windowType);
        msWindowFactory[winName] = factory;
        EventCenter.Self.RegisterEvent(winName, factory);
    }

    // 取得窗口, 第一次时创建并初始化
    static public tWindow GetWindow(string winName)
    {
        WindowFactory factory;
        // Null, empty and unknown names all log a warning and return null, so callers must check
        // the result.
        if (string.IsNullOrEmpty(winName) || !msWindowFactory.TryGetValue(winName, out factory))
        {
            LOG.logWarn("No exist window >" + winName);
            return null;
        }
        return factory.GetWindow();
    }

    static public tWindow OpenWindow(string winName, object param = null)
    {
        tWindow win = GetWindow(winName);
        if (win != null)
        {
            // Open is called even when the window is already open, so a new param still reaches
            // it.
            win.Open(param);
        }
        return win;
    }

    // bImmediately 为假时先播放缩回动画
    static public void CloseWindow(string winName, bool bImmediately = false)
    {
        WindowFactory factory;
        // Unknown names, windows never created and windows already closed are ignored silently,
        // unlike GetWindow, which logs.
        if (!msWindowFactory.TryGetValue(winName, out factory) || factory.mWindow == null || !factory.mWindow.IsOpen())
        {
            return;
        }
        if (bImmediately)
        {
            factory.mWindow.Close();
        }
        else
        {
            factory.mWindow.TweenWindowClose();
        }
    }

    // 顶部飘字不关, 它自己淡出 (先飘字再关全部窗口时, 飘字要留在屏幕上)
    static public void CloseAllWindow()
    {
        foreach (tWindow win in msOpenWindowList.ToArray())
        {
            if (!(win is TopMessageWindow))
            {
                win.Close();
            }
        }
    }

    // 主界面窗口不关
    static public void CloseAllWindowExceptHostWindow()
    {
        foreach (tWindow win in msOpenWindowList.ToArray())
        {
            if (win.mWinType != tWindow.HOST_WINDOW)
            {
                win.Close();
            }
        }
    }

    static public void CloseAllWindowExceptTaskReward()
    {
        foreach (tWindow win in msOpenWindowList.ToArray())
        {
            if (win.mWinType != tWindow.TASK_REWARD_WINDOW)
            {
                win.Close();
            }
        }
    }

    // 关闭伴随 partner 打开的窗口
    static public void ClosePartnerWindow(string winName, tWindow partner)
    {
        // The as-cast yields null for windows that are not PartnerWindow, so such names do
        // nothing. A window opened alongside a different partner also stays open.
        PartnerWindow win = GetWindow(winName) as PartnerWindow;
        if (win != null && win.IsOpen() && win.mPartnerWindow == partner)
        {
            win.Close();
        }
    }

    static public void OnWindowOpen(tWindow win)
    {
        // Duplicate opens are ignored, so each window appears once and a single Remove in
        // OnWindowClose takes it out.
        if (!msOpenWindowList.Contains(win))
        {
            msOpenWindowList.Add(win);
        }
    }

    static public void OnWindowClose(tWindow win)
    {
        msOpenWindowList.Remove(win);
    }

    // 界面所在的窗口
    static public tWindow GetWindowByObject(GameObject obj)
    {
        // Walks from obj up through its parents, checking every open window's root at each level,
        // so the innermost open window containing obj is returned. Example: for a button under
        // window A, the button and each parent are tried until A's root matches. A null obj or no
        // match gives null.
        for (Transform t = obj == null ? null : obj.transform; t != null; t = t.parent)
        {
            foreach (tWindow win in msOpenWindowList)
            {
                if (win.mGameObjUI == t.gameObject)
                {
                    return win;
                }
            }
        }
        return null;
    }

    // 打开着的窗口上调用函数
    static public bool RunActive(string winName, string funName, object param)
    {
        WindowFactory factory;
        if (!msWindowFactory.TryGetValue(winName, out factory) || factory.mWindow == null || !factory.mWindow.IsOpen())
        {
            return false;
        }
        tWindow win = factory.mWindow;
        // Public and non-public instance methods are both searched, and the first fitting overload
        // is invoked. GetMethods returns methods in no set order, so with several same-named
        // overloads, which one runs depends on that order.
        foreach (MethodInfo method in win.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (method.Name != funName)
            {
                continue;
            }
            ParameterInfo[] paramInfos = method.GetParameters();
            // A parameterless method is called and param is dropped.
            if (paramInfos.Length == 0)
            {
                method.Invoke(win, null);
                return true;
            }
            // A one-argument method takes param when its parameter type accepts it, and a null
            // param matches only reference-type parameters. Example: a string param picks
            // ShowAlertText(string) and skips ShowAlertText(int).
            if (paramInfos.Length == 1 && (param == null ? !paramInfos[0].ParameterType.IsValueType : paramInfos[0].ParameterType.IsInstanceOfType(param)))
            {
                method.Invoke(win, new object[] { param });
                return true;
            }
        }
        // Reached when no method has that name or none has a matching signature. An exception
        // thrown inside an invoked method is not caught here; it propagates wrapped in
        // TargetInvocationException.
        LOG.logError("Window " + winName + " no exist function >" + funName);
        return false;
    }

    // 下一帧调用
    static public void DefferCall(Action callBack)
    {
        // Without MainStart.Instance there is no MonoBehaviour to run the coroutine, so the
        // callback runs at once instead of a frame later.
        if (MainStart.Instance == null)
        {
            callBack();
            return;
        }
        MainStart.Instance.StartCoroutine(_DefferCall(callBack));
    }

    static private IEnumerator _DefferCall(Action callBack)
    {
        yield return null;
        callBack();
    }

    // 把窗口的面板放到其它打开的窗口之上
    static public void BringWindowToTop(tWindow win)
    {
        if (win == null || win.mGameObjUI == null)
        {
            return;
        }
        // maxDepth is the highest panel depth among all other open windows, inactive panels
        // included. int.MinValue marks that none was found.
        int maxDepth = int.MinValue;
        foreach (tWindow other in msOpenWindowList)
        {
            if (other == win || other.mGameObjUI == null)
            {
                continue;
            }
            foreach (UIPanel panel in other.mGameObjUI.GetComponentsInChildren<UIPanel>(true))
            {
                maxDepth = Math.Max(maxDepth, panel.depth);
            }
        }
        UIPanel[] selfPanels = win.mGameObjUI.GetComponentsInChildren<UIPanel>(true);
        // Nothing changes when no other open window has a panel or this window has none.
        if (maxDepth == int.MinValue || selfPanels.Length == 0)
        {
            return;
        }
        int minDepth = int.MaxValue;
        foreach (UIPanel panel in selfPanels)
        {
            minDepth = Math.Min(minDepth, panel.depth);
        }
        // All of this window's panels shift by one amount, keeping their relative order, so the
        // lowest lands one above the highest other panel. Example: others top out at 12 and this
        // window has 3 and 5, so addDepth is 10 and they become 13 and 15. If the lowest were
        // already 20, addDepth would be -7 and nothing moves.
        int addDepth = maxDepth + 1 - minDepth;
        if (addDepth <= 0)
        {
            return;
        }
        foreach (UIPanel panel in selfPanels)
        {
            panel.depth += addDepth;
        }
    }

    // 打开记录下来的窗口
    static public void CacheOpenWindow()
    {
        foreach (WindowFactory factory in msWindowFactory.Values)
        {
            tWindow win = factory.mWindow;
            if (win != null && win.mIsRecordOpen)
            {
                // The flag is cleared before Open, so a second call does not reopen the same
                // window.
                win.mIsRecordOpen = false;
                win.Open(null);
            }
        }
    }

    // 销毁关着的, 不缓存的窗口界面
    static public void GCWindow()
    {
        foreach (WindowFactory factory in msWindowFactory.Values)
        {
            tWindow win = factory.mWindow;
            // Open windows, windows marked mIsCache and windows whose UI object is already gone
            // are skipped. factory.mWindow itself is not cleared here.
            if (win != null && !win.IsOpen() && !win.mIsCache && win.mGameObjUI != null)
            {
                win.Destroy();
            }
        }
    }

    // 错误码的文字
    static private string GetErrorText(int code)
    {
        // A missing string table or an unknown code falls back to the translated word for error
        // plus the number, so callers always get some text.
        DataRecord record = DataCenter.mStringList == null ? null : DataCenter.mStringList.GetRecord(code);
        if (record == null)
        {
            return GameCommon.Translate("错误") + " " + code.ToString();
        }
        return (string)record["DESCRIBE"];
    }

    static public void ShowTopMessage(string text)
    {
        OpenWindow("TopMessageWindow", text);
    }

    // 错误码的文字, 可带格式参数
    static public void ShowTopMessage(ERROR_CODE code, params object[] param)
    {
        string text = GetErrorText((int)code);
        // string.Format runs only when arguments are given, so a text with literal braces still
        // shows when no parameters are passed.
        ShowTopMessage(param.Length > 0 ? string.Format(text, param) : text);
    }

    static public void ShowTopMessage(string preText, ERROR_CODE code)
    {
        ShowTopMessage(preText + GetErrorText((int)code));
    }

    static public void ShowTopMessage(eUIMessageCode code)
    {
        ShowTopMessage(LocalizedLanguage.Self.GetStrString(code));
    }

    static public void ShowTopMessage(eUIMessageCode code, params object[] param)
    {
        string text = LocalizedLanguage.Self.GetStrString(code);
        ShowTopMessage(param.Length > 0 ? string.Format(text, param) : text);
    }

    // 获得物品飘字: 前文字, 物品图标, 后文字
    static public void ShowTopMessageWithSprite(string preText, string postText, int resourceType, int resourceID)
    {
        MessageStruct msg = new MessageStruct();
        msg.mHaveSprite = true;
        msg.mPreText = preText;
        msg.mPostText = postText;
        msg.mResourceType = resourceType;
        msg.mResourceID = resourceID;
        msg.mText = preText + postText;
        OpenWindow("TopMessageWindow", msg);
    }

    // 准备好消息框, 由调用者打开
    static private MessageWindow ReadyMessageWindow(string winName, string text, string okText, string cancelText, Action<bool> callBack)
    {
        MessageWindow win = GetWindow(winName) as MessageWindow;
        if (win == null)
        {
            return null;
        }
        // The window object is reused, so text, button labels and both callbacks are reset on
        // every call. Without the else branch, a callback from an earlier box would fire on this
        // one.
        win.set("TEXT", text);
        win.Options.mOKText = okText;
        win.Options.mCancelText = cancelText;
        if (callBack != null)
        {
            // A callback adds the cancel button to the existing flags, and both buttons report
            // through it: OK passes true and cancel passes false.
            win.Options.mBtnType |= MsgWinButtonType.eCANCEL_BUTTON;
            win.mCallBack = () => { callBack(true); };
            win.mCancelCallBack = () => { callBack(false); };
        }
        else
        {
            win.mCallBack = null;
            win.mCancelCallBack = null;
        }
        return win;
    }

    static public MessageWindow GetMessageWindowToOpen(ERROR_CODE code)
    {
        // Only prepares the box; the caller opens it and can change fields first.
        return ReadyMessageWindow("MessageWindow", GetErrorText((int)code), string.Empty, string.Empty, null);
    }

    static public MessageWindow OpenMessageWindow(string text, Action<bool> callBack = null)
    {
        return OpenMessageWindow(text, string.Empty, string.Empty, callBack);
    }

    static public MessageWindow OpenMessageWindow(string text, string okText, string cancelText, Action<bool> callBack)
    {
        MessageWindow win = ReadyMessageWindow("MessageWindow", text, okText, cancelText, callBack);
        if (win != null)
        {
            // The text is passed as the open parameter as well as stored under TEXT.
            win.Open(text);
        }
        return win;
    }

    static public MessageWindow OpenMessageWindow(ERROR_CODE code, string param, Action<bool> callBack)
    {
        // The error text is used as a format string whose slot is filled by param.
        return OpenMessageWindow(string.Format(GetErrorText((int)code), param), callBack);
    }

    // 带消耗图标的消息框
    static public MessageWindow OpenMessageWithSpriteWindow(string text, int costType, int costIndex, int costNum, Action<bool> callBack)
    {
        // The as-cast gives null when the registered window is not a MessageWithSpriteWindow, and
        // then nothing opens.
        MessageWithSpriteWindow win = ReadyMessageWindow("MessageWithSpriteWindow", text, string.Empty, string.Empty, callBack) as MessageWithSpriteWindow;
        if (win != null)
        {
            win.mCostType = costType;
            win.mCostIndex = costIndex;
            win.mCostNum = costNum;
            win.Open(text);
        }
        return win;
    }

    // 倒计时到了自动选择
    static public MessageWindow OpenCountDownMessageWindow(string text, string okText, string cancelText, int seconds, bool bCountDownOnYes, Action<bool> callBack)
    {
        CountDownMessageWindow win = ReadyMessageWindow("CountDownMessageWindow", text, okText, cancelText, callBack) as CountDownMessageWindow;
        if (win != null)
        {
            win.Options.mCountDownSecondsToCLose = seconds;
            win.Options.mCountDownOnYes = bCountDownOnYes;
            // mCountDownYes on the window mirrors Options.mCountDownOnYes, and both are set before
            // Open.
            win.mCountDownYes = bCountDownOnYes;
            win.Open(text);
        }
        return win;
    }

    static public MessageWindow OpenMonthlysignConfirmWindow(string text, string okText, string cancelText, bool bOpenNow, Action<bool> callBack)
    {
        MessageWindow win = ReadyMessageWindow("MonthlySignConfirmWindow", text, okText, cancelText, callBack);
        // With bOpenNow false, the prepared box is returned unopened for the caller to open later.
        if (win != null && bOpenNow)
        {
            win.Open(text);
        }
        return win;
    }

    // 钻石不足, 询问是否去充值, 充值窗口关闭时回调
    static public void ShowUnenoughDiamondMessage(Action onRechargeClosed = null)
    {
        OpenMessageWindow(GameCommon.Translate("钻石不足,是否前往充值?"), GameCommon.Translate("去充值"), GameCommon.Translate("取消"), (bool isOk) =>
        {
            if (isOk)
            {
                tWindow window = UICommon.OpenWindowByName("VIPRechargeWindow");
                if (window != null)
                {
                    // onRechargeClosed is stored as the recharge window's click-close callback. A
                    // null value also clears any callback left from earlier.
                    window.mClickCloseCallBack = onRechargeClosed;
                }
            }
        });
    }

    // 组队邀请等自动收起的消息
    static public void OpenAutoTweenMessageWindow(CHAR_PROFESSION profession, Action<bool> action, eAutoTweenType type, int fashionHeadIndex, params string[] texts)
    {
        AutoTweenMessage msg = new AutoTweenMessage();
        msg.mProfession = profession;
        msg.mAction = action;
        msg.mType = type;
        msg.mFashionHeadIndex = fashionHeadIndex;
        msg.mTexts = texts;
        // All arguments travel packed in one AutoTweenMessage, since Open takes a single
        // parameter.
        OpenWindow("AutoTweenMessageWindow", msg);
    }

    static public void OpenSamllTipsWindow(int type, int index)
    {
        tWindow win = GetWindow("SmallTipsWindow");
        if (win != null)
        {
            // index is stored on the window before Open, so it is in place when the window opens
            // with type.
            win.set("INDEX", index);
            win.Open(type);
        }
    }

    // 关卡对话
    static public tEvent StartStageTalk(int talkIndex, Action<tEvent> onFinish = null)
    {
        // Unknown talk indexes return null before any running talk is touched.
        if (DataCenter.mStageTalkTable == null || DataCenter.mStageTalkTable.GetRecord(talkIndex) == null)
        {
            LOG.logWarn("No exist stage talk >" + talkIndex.ToString());
            return null;
        }
        if (msCurrentTalkEvent != null)
        {
            // A talk that is already running is finished first, so only one stage talk runs at a
            // time.
            msCurrentTalkEvent.Finish();
        }
        tEvent talk = EventCenter.Self.StartEvent("TM_FakeStageTalkEvent");
        if (talk == null)
        {
            return null;
        }
        talk.set("TALK_INDEX", talkIndex);
        talk.set("FINISH_CALLBACK", onFinish);
        // The talk becomes current before DoEvent, so OnStageTalkFinish can match it even when
        // called during DoEvent.
        msCurrentTalkEvent = talk;
        talk.DoEvent();
        return talk;
    }

    static public void OnStageTalkFinish(tEvent talk)
    {
        // Only the current talk clears the field. A stale talk finishing late still runs its
        // callback but leaves the newer talk tracked.
        if (talk == msCurrentTalkEvent)
        {
            msCurrentTalkEvent = null;
        }
        Action<tEvent> onFinish = talk.getObject("FINISH_CALLBACK") as Action<tEvent>;
        if (onFinish != null)
        {
            onFinish(talk);
        }
    }

    // 关卡提示文字
    static public void StartStageAlert(int textID, int param1 = 0, int param2 = 0, int param3 = 0)
    {
        DataRecord record = DataCenter.mStringList == null ? null : DataCenter.mStringList.GetRecord(textID);
        if (record == null)
        {
            return;
        }
        // The text is a format string with up to three integer slots; unused arguments are
        // ignored, and an empty text shows nothing.
        string text = (string)record["DESCRIBE"];
        if (!string.IsNullOrEmpty(text))
        {
            // The alert reaches BattleWindow only while it is open; otherwise RunActive returns
            // false and the text is dropped.
            RunActive("BattleWindow", "ShowAlertText", string.Format(text, param1, param2, param3));
        }
    }

    // 锁住主角移动
    static public void LockCharMovement(bool bStopMove)
    {
        if (Character.Self == null)
        {
            return;
        }
        // Locking sets the hold flag before the optional stop, while unlocking stops first and
        // clears the flag last.
        Character.Self.mForceHoldMove = true;
        if (bStopMove)
        {
            Character.Self.StopMove(true);
        }
    }

    static public void UnlockCharMovement(bool bStopMove)
    {
        if (Character.Self == null)
        {
            return;
        }
        if (bStopMove)
        {
            Character.Self.StopMove(true);
        }
        Character.Self.mForceHoldMove = false;
    }

    static public void UnBlockCharInput(bool bStopMove)
    {
        // Only forwards to UnlockCharMovement.
        UnlockCharMovement(bStopMove);
    }
}
