namespace Logic
{
    public enum SEND_RESULT
    {
        NET_NOT_CONNECT,
        SEND_FAIL,
    }

    // A request to the server: DoEvent runs _DoEvent, then sends it under a new id; the server's answer comes back
    // to _OnResp (by default to mOnResponseCallBack). Unanswered it times out: by its WaitTime, by DoOverTime when it
    // can not be sent, or when the connection closes (Net_CloseEvent).
    public class tNetEvent : CEvent
    {
        public delegate void OnResponse(tEvent respEvent, tEvent requestEvent);

        // the key a request sets true when the server answers it from its DB
        public const string TARGET_DB_FLAG = "TARGET_DB_FLAG";

        public OnResponse mOnResponseCallBack = null;

        public override void Start()
        {
            DoEvent();
        }

        public override bool DoEvent()
        {
            if (!base.DoEvent())
            {
                return false;
            }
            EventCenter center = GetEventCenter();
            if (center.mNetTool == null || !center.mNetTool.IsConnected())
            {
                OnSendFail(SEND_RESULT.NET_NOT_CONNECT);
                return false;
            }
            mNetID = center.AlloctEventID();
            if (!center.mNetTool.SendEvent(this))
            {
                OnSendFail(SEND_RESULT.SEND_FAIL);
                return false;
            }
            center.mWaitRespList[mNetID] = this;
            Net.mLastSendEvent = this;
            return true;
        }

        public override bool _DoEvent()
        {
            return true;
        }

        public virtual void _OnResp(tEvent respEvent)
        {
            if (mOnResponseCallBack != null)
            {
                mOnResponseCallBack(respEvent, this);
            }
        }

        public virtual void OnSendFail(SEND_RESULT errorResult)
        {
            Log("Send fail > " + errorResult.ToString());
            DoOverTime();
        }
    }
}
