/*
 * Builds one window per factory on first use: the first GetWindow creates it, loads its config and
 * calls Init, and every later call and every NewEvent return that same object.
 */
using System;
using Logic;

// 窗口的工厂: 一个名字一个窗口, 第一次取用时创建并初始化
public class WindowFactory : tEventFactory
{
    public string mWinName;
    public Type mWindowType;
    public tWindow mWindow = null;

    public WindowFactory(string winName, Type windowType)
    {
        mWinName = winName;
        mWindowType = windowType;
    }

    public tWindow GetWindow()
    {
        if (mWindow == null)
        {
            mWindow = (tWindow)Activator.CreateInstance(mWindowType);
            // Config is loaded before Init, so Init already sees the prefab, root and sound
            // settings.
            mWindow.InitConfig(mWinName);
            mWindow.Init();
        }
        return mWindow;
    }

    public override tEvent NewEvent()
    {
        return GetWindow();
    }
}
