/*
 * Each time mSpaceTime seconds have built up, calls mFunction on mObject by reflection and passes
 * mParam only when the method takes parameters. mFunction must be set before the first Update.
 */
using System.Reflection;

namespace Logic
{
    /// <summary>
    /// EventCenter.WaitUpdate 的事件: 每隔 mSpaceTime 秒调用函数, 函数返回 false 时结束
    /// </summary>
    public class TM_WaitUpdate : CEvent
    {
        public object mObject;
        public MethodInfo mFunction;
        public object mParam;
        public float mSpaceTime;
        protected float mPassTime = 0;

        public override bool Update(float secondTime)
        {
            mPassTime += secondTime;
            if (mPassTime < mSpaceTime)
                return true;
            // Leftover time is dropped: with a spacing of 1 and frames of 0.6 s, the calls land at
            // 1.2 s and 2.4 s.
            mPassTime = 0;
            object result = mFunction.Invoke(mObject, mFunction.GetParameters().Length == 0 ? null : new object[] { mParam });
            // Only an explicit false ends the event here; a void or non-bool result keeps it
            // running unless the method itself called Finish.
            if (result is bool && !(bool)result)
            {
                Finish();
                return false;
            }
            return !GetFinished();
        }
    }
}
