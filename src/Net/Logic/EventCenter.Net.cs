using System.Collections.Generic;

namespace Logic
{
    // The network part of the event center: its connection, and events as they travel on it,
    // [byte type][ulong id][string name] then the event's data (tEvent.serialize)
    public partial class EventCenter
    {
        public const byte NET_EVENT = 0;        // an event to run on the other side
        public const byte NET_REQUEST = 1;      // a tNetEvent, answered under its id
        public const byte NET_RESPONSE = 2;     // the answer to the request of that id

        public TcpClientNet mNetTool = null;
        public Dictionary<ulong, tNetEvent> mWaitRespList = new Dictionary<ulong, tNetEvent>();

        // the event registered under the name, or an event of no class of its own that carries the name and data
        public tEvent StartDefaultEvent(string eventName)
        {
            if (GetEventFactory(eventName) == null)
            {
                RegisterEvent(eventName, new DefineFactory<DefaultEvent>());
            }
            return StartEvent(eventName);
        }

        public bool SerializeMsg(tEvent evt, ref DataBuffer data)
        {
            byte type = NET_EVENT;
            if (evt is tNetEvent)
            {
                type = NET_REQUEST;
            }
            else if (evt.mbNetResp)
            {
                type = NET_RESPONSE;
            }
            data.write(type);
            data.write(type == NET_EVENT ? 0 : evt.mNetID);
            data.writeString(evt.GetEventName());
            return evt.serialize(ref data);
        }

        public tEvent RestoreMsg(ref DataBuffer data, int beginPos, int target)
        {
            byte type = NET_EVENT;
            ulong id = 0;
            string eventName = string.Empty;
            data.seek(beginPos);
            if (!data.read(out type) || !data.read(out id) || !data.readString(out eventName))
            {
                Log(LOG_LEVEL.ERROR, "Net msg head error");
                return null;
            }
            tEvent evt = StartDefaultEvent(eventName);
            evt.mNetID = id;
            evt.mbNetResp = type == NET_RESPONSE;
            if (!evt.restore(ref data))
            {
                Log(LOG_LEVEL.ERROR, "Net msg data restore fail > " + eventName);
                evt.Free();
                return null;
            }
            return evt;
        }

        // an answer goes to the request waiting for it (returns true: it is not run); other events are run by the caller
        public bool OnReceiveEvent(tEvent evt)
        {
            if (!evt.mbNetResp)
            {
                return false;
            }
            tNetEvent request = null;
            if (!mWaitRespList.TryGetValue(evt.mNetID, out request))
            {
                Log(LOG_LEVEL.WARN, "No request wait the response > " + evt.GetEventName());
                return true;
            }
            mWaitRespList.Remove(evt.mNetID);
            if (Net.mLastSendEvent == request)
            {
                Net.mLastSendEvent = null;
            }
            if (!request.GetFinished())
            {
                request._OnResp(evt);
            }
            return true;
        }
    }
}
