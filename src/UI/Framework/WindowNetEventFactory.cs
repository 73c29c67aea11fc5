/*
 * Builds network request events for a window; each new event gets a response callback that finds
 * the window's named method by reflection and calls it with the response and then the request.
 */
using System.Reflection;
using Logic;

// 窗口发出的网络请求: 回复到来时调用窗口的函数 (回复事件, 请求事件)
public class WindowNetEventFactory : DefineFactory<tNetEvent>
{
    public tWindow mWindow;
    public string mFunction;

    /// <summary>
    /// pingType is narrowed to int and passed to the base factory together with bShowWait.
    /// </summary>
    public WindowNetEventFactory(tWindow window, string function, long pingType = 0, bool bShowWait = false)
        : base((int)pingType, bShowWait)
    {
        mWindow = window;
        mFunction = function;
    }

    public override tEvent NewEvent()
    {
        tNetEvent evt = base.NewEvent() as tNetEvent;
        if (evt != null)
        {
            evt.mOnResponseCallBack = (tEvent respEvent, tEvent requestEvent) =>
            {
                // The method is resolved when the response arrives, not when the request is made,
                // and is invoked with exactly two arguments, the response event first.
                MethodInfo method = mWindow.GetType().GetMethod(mFunction, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                {
                    LOG.logError("Window " + mWindow.mWinName + " no exist function >" + mFunction);
                    return;
                }
                method.Invoke(mWindow, new object[] { respEvent, requestEvent });
            };
        }
        return evt;
    }
}
