namespace Logic
{
    // The network part of the event: Start runs it on the other side of the net, that is, sends it
    public abstract partial class tEvent
    {
        // the id it travels with: the number of a request, or of the request it answers (mbNetResp)
        public ulong mNetID = 0;
        public bool mbNetResp = false;

        public virtual void Start()
        {
            Send();
        }

        public virtual bool Send()
        {
            TcpClientNet net = GetEventCenter().mNetTool;
            if (net == null || !net.SendEvent(this))
            {
                Log("Send fail, net not connected");
                return false;
            }
            return true;
        }
    }
}
