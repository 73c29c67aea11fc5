/*
 * Each frame shows the seconds left until mOverTime, clamped at 0, on this object's UILabel. At 0
 * it disables itself and runs mCallBack. The callback is cleared before running, so it runs once
 * even if ShowTime is called again.
 */
using UnityEngine;

// 标签上显示到 mOverTime (服务器时间, 秒) 的倒计时, 到时调用 mCallBack
public class CountdownUI : MonoBehaviour
{
    public long mOverTime = 0;
    public CallBack mCallBack = null;

    void Update()
    {
        ShowTime();
    }

    public void ShowTime()
    {
        long remain = mOverTime - CommonParam.NowServerTime();
        if (remain < 0)
        {
            remain = 0;
        }
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = GameCommon.FormatTime(remain, true);
        }
        if (remain == 0)
        {
            enabled = false;
            CallBack callBack = mCallBack;
            mCallBack = null;
            if (callBack != null)
            {
                callBack.Run();
            }
        }
    }
}
