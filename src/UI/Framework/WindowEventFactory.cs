/*
 * Routes events to window methods by name. The factory creates WindowEvent objects; each one, when
 * run, calls back into its factory, which finds the named method on the window by reflection and
 * invokes it.
 */
using System.Reflection;
using Logic;

// 把事件交给窗口的函数: 按钮 Button_<名字> 或服务器消息到来时, 以事件的数据调用窗口上注册的函数
public class WindowEventFactory : tEventFactory
{
    public tWindow mWindow;
    public string mFunction;

    public WindowEventFactory(tWindow window, string function)
    {
        mWindow = window;
        mFunction = function;
    }

    public override tEvent NewEvent()
    {
        return new WindowEvent();
    }

    public void Run(tEvent evt)
    {
        // The method is looked up on every run, and non-public instance methods are included. A
        // method with no parameters is called with no arguments; otherwise it gets the event's
        // data as its single argument.
        MethodInfo method = mWindow.GetType().GetMethod(mFunction, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null)
        {
            LOG.logError("Window " + mWindow.mWinName + " no exist function >" + mFunction);
            return;
        }
        if (method.GetParameters().Length == 0)
        {
            method.Invoke(mWindow, null);
        }
        else
        {
            method.Invoke(mWindow, new object[] { evt.getData() });
        }
    }
}

public class WindowEvent : CEvent
{
    public override bool _DoEvent()
    {
        WindowEventFactory factory = mFactory as WindowEventFactory;
        if (factory != null)
        {
            factory.Run(this);
        }
        // Finish runs even when the factory is missing or the method was not found, so the event
        // always completes.
        Finish();
        return true;
    }
}
