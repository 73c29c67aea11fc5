/*
 * When its wait runs out, calls mAction if one is set. Otherwise it invokes mFunction on mObject
 * by reflection, passing mParam only when the method takes parameters, and then finishes itself.
 */
using System;
using System.Reflection;

namespace Logic
{
    /// <summary>
    /// EventCenter.WaitAction 的事件: 到时调用函数后结束
    /// </summary>
    public class TM_WaitAction : CEvent
    {
        public object mObject;
        public MethodInfo mFunction;
        public object mParam;
        public Action mAction;

        public override void _OnTimeOver()
        {
            if (mAction != null)
                mAction();
            else if (mFunction != null)
                mFunction.Invoke(mObject, mFunction.GetParameters().Length == 0 ? null : new object[] { mParam });
            Finish();
        }
    }
}
