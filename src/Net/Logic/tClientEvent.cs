namespace Logic
{
    // A request of the server to the client: it runs here, and when it finishes its answer, GetRespEvent(),
    // goes back under the request's id
    public abstract class tClientEvent : CEvent
    {
        tEvent mRespEvent = null;

        public tEvent GetRespEvent()
        {
            if (mRespEvent == null)
            {
                mRespEvent = new DefaultEvent();
                mRespEvent.mNetID = mNetID;
                mRespEvent.mbNetResp = true;
            }
            return mRespEvent;
        }

        public abstract void SetRespData(ref tEvent evt);

        public override void InitData()
        {
            base.InitData();
            mRespEvent = null;
        }

        public override void Finish()
        {
            if (!GetFinished() && mNetID != 0)
            {
                tEvent respEvent = GetRespEvent();
                SetRespData(ref respEvent);
                respEvent.Send();
                mRespEvent = null;
            }
            base.Finish();
        }
    }
}
