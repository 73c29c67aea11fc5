/*
 * Drives one TCP connection through three states that Process, called each frame with the elapsed
 * seconds, tells apart: connecting (mConnectTask set), waiting to retry (no socket, attempts left)
 * and connected (socket, no task). Once it is connected, Process detects a closed peer, appends
 * the available bytes to mRevBuffer and cuts them into size-prefixed packets, whose events
 * OnReceive restores and runs. SendEvent frames and writes one event. mEventCenter must be set
 * before StartConnect, since Close, the fail and close events and packet handling all go through
 * it.
 */
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Logic
{
    // A TCP connection to a server, processed by its event center each frame: connects (with retries), reads
    // the packets that arrived and runs their events, sends events. A packet is [int size][message], the message
    // as EventCenter.SerializeMsg writes it.
    public class TcpClientNet
    {
        /// <summary>
        /// Byte count of the int size prefix; the size it holds counts only the message after it,
        /// not these 4 bytes.
        /// </summary>
        public const int PACKET_HEAD_SIZE = 4;

        public EventCenter mEventCenter = null;

        /// <summary>
        /// Bytes read but not yet consumed; its tell() is the count held, which FillOnNet raises
        /// and _ReceivePacket lowers.
        /// </summary>
        protected NetReceiveBuffer mRevBuffer = new NetReceiveBuffer(8 * 1024);
        /// <summary>
        /// Replaced by a bigger buffer when a packet exceeds it, so it can hold old bytes past the
        /// current message.
        /// </summary>
        protected DataBuffer mPacketData = new DataBuffer(1024);
        protected DataBuffer mSendData = new DataBuffer(1024);
        protected Socket mSocket = null;
        protected string mIP = string.Empty;
        protected int mPort = 0;

        Task mConnectTask = null;
        tEvent mConnectFinishEvent = null;
        string mCloseEvent = string.Empty;
        string mConnectFailEvent = string.Empty;
        /// <summary>
        /// Attempts left, taken before each attempt: tryCount 3 gives the attempt in StartConnect
        /// plus two retries, and tryCount 0 or 1 gives a single attempt.
        /// </summary>
        int mTryCount = 0;
        float mReconnectDelayTime = 0;
        float mWaitReconnectTime = 0;

        public string GetIP()
        {
            return mIP;
        }

        public int GetPort()
        {
            return mPort;
        }

        public void StartConnect(string ip, int port, tEvent connectFinishEvent, string closeEvent, string connectFailEvent,
            int tryCount, float reconnectDelayTime)
        {
            mIP = ip;
            mPort = port;
            mConnectFinishEvent = connectFinishEvent;
            mCloseEvent = closeEvent;
            mConnectFailEvent = connectFailEvent;
            mTryCount = tryCount;
            mReconnectDelayTime = reconnectDelayTime;
            _TryConnect();
        }

        void _TryConnect()
        {
            --mTryCount;
            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            mSocket.NoDelay = true;
            // The task is not awaited; Process polls it each frame.
            mConnectTask = mSocket.ConnectAsync(mIP, mPort);
        }

        public bool IsConnected()
        {
            return mSocket != null && mConnectTask == null;
        }

        public void Process(float secondTime)
        {
            if (mConnectTask != null)
            {
                if (mConnectTask.IsCompleted)
                {
                    _OnConnectDone();
                }
                // Returns even when the connect just finished, so reading starts on the next
                // frame.
                return;
            }
            if (mSocket == null)
            {
                if (mTryCount > 0)
                {
                    mWaitReconnectTime -= secondTime;
                    if (mWaitReconnectTime <= 0)
                    {
                        _TryConnect();
                    }
                }
                return;
            }
            // A socket that polls readable with no bytes available has been closed by the peer.
            if (mSocket.Poll(0, SelectMode.SelectRead) && mSocket.Available <= 0)
            {
                LOG.logWarn("Net close > " + mIP + ":" + mPort.ToString());
                Close();
                _StartNetEvent(mCloseEvent);
                return;
            }
            // Packets are cut only when this frame read something; an incomplete packet from
            // earlier waits for more bytes.
            if (mRevBuffer.FillOnNet(this) > 0)
            {
                _ReceivePacket();
            }
        }

        void _OnConnectDone()
        {
            bool bSucceed = mConnectTask.Status == TaskStatus.RanToCompletion;
            mConnectTask = null;
            if (bSucceed)
            {
                LOG.log("Net connected > " + mIP + ":" + mPort.ToString());
                mTryCount = 0;
                // Taken and cleared before it runs, so the finish event runs at most once per
                // StartConnect.
                tEvent finishEvent = mConnectFinishEvent;
                mConnectFinishEvent = null;
                if (finishEvent != null)
                {
                    finishEvent.DoEvent();
                }
                return;
            }
            mSocket.Close();
            mSocket = null;
            if (mTryCount > 0)
            {
                LOG.logWarn("Net connect fail, try again > " + mIP + ":" + mPort.ToString());
                mWaitReconnectTime = mReconnectDelayTime;
                return;
            }
            LOG.logError("Net connect fail > " + mIP + ":" + mPort.ToString());
            _StartNetEvent(mConnectFailEvent);
        }

        /// <summary>
        /// Starts the named event with IP and PORT set; nothing happens for a null or empty name,
        /// or when the event center returns no event.
        /// </summary>
        void _StartNetEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            tEvent evt = mEventCenter.StartEvent(eventName);
            if (evt != null)
            {
                evt.set("IP", mIP);
                evt.set("PORT", mPort);
                evt.DoEvent();
            }
        }

        /// <summary>
        /// Besides closing the socket, this drops the unread bytes and clears the event center's
        /// mWaitRespList; zeroing mTryCount stops Process from retrying.
        /// </summary>
        public void Close()
        {
            mConnectTask = null;
            mTryCount = 0;
            if (mSocket != null)
            {
                mSocket.Close();
                mSocket = null;
            }
            mRevBuffer.Clear();
            mEventCenter.mWaitRespList.Clear();
        }

        public bool SendEvent(tEvent evt)
        {
            if (!IsConnected())
            {
                return false;
            }
            // Leaves room for the size prefix so the message is serialized after it; the size is
            // then written back in front.
            mSendData.seek(PACKET_HEAD_SIZE);
            if (!mEventCenter.SerializeMsg(evt, ref mSendData))
            {
                return false;
            }
            int size = mSendData.tell();
            mSendData.seek(0);
            // Example: a 20-byte message leaves tell() at 24, so 20 is written at offset 0 and 24
            // bytes are sent.
            mSendData.write(size - PACKET_HEAD_SIZE);
            // A short send counts as a failure, as does a SocketException, for which tryWrite
            // returns 0.
            return tryWrite(mSendData.mData, 0, size) == size;
        }

        // cuts the received bytes into packets and hands each to OnReceive; an unfinished packet waits for the rest
        protected void _ReceivePacket()
        {
            // receiveSize is the byte count held and pos is the start of the first unconsumed
            // packet. Example: 30 bytes holding [10][10 bytes][20][12 bytes] consume the first
            // packet (pos 14), stop at the second because 12 < 20, and move its 16 bytes to the
            // front.
            int receiveSize = mRevBuffer.tell();
            int pos = 0;
            mRevBuffer.seek(0);
            while (receiveSize - pos >= PACKET_HEAD_SIZE)
            {
                int packetSize = 0;
                mRevBuffer.read(out packetSize);
                if (packetSize <= 0 || receiveSize - pos - PACKET_HEAD_SIZE < packetSize)
                {
                    break;
                }
                if (mPacketData.size() < packetSize)
                {
                    mPacketData = new DataBuffer(packetSize);
                }
                System.Array.Copy(mRevBuffer.mData, pos + PACKET_HEAD_SIZE, mPacketData.mData, 0, packetSize);
                pos += PACKET_HEAD_SIZE + packetSize;
                try
                {
                    OnReceive(ref mPacketData, 0);
                }
                catch (System.Exception e)
                {
                    // a packet whose handling failed is passed over, not received again
                    LOG.logError("Net receive event fail > " + e.ToString());
                }
                // The read only moved past the header; this moves the read position past the whole
                // packet to the next header.
                mRevBuffer.seek(pos);
            }
            // Moves the leftover bytes to the front, and seek makes their count the new tell(), so
            // FillOnNet appends after them.
            System.Array.Copy(mRevBuffer.mData, pos, mRevBuffer.mData, 0, receiveSize - pos);
            mRevBuffer.seek(receiveSize - pos);
        }

        public virtual bool OnReceive(ref DataBuffer data, int target)
        {
            tEvent evt = mEventCenter.RestoreMsg(ref data, 0, target);
            if (evt == null)
            {
                LOG.logError("Net restore msg fail");
                return false;
            }
            // When the event center takes the event itself, it is neither run nor freed here.
            if (mEventCenter.OnReceiveEvent(evt))
            {
                return true;
            }
            bool result = evt.DoEvent();
            // 池里的事件还回去再用; 每次新建的留给还拿着它的代码 (结算事件等慢放完才打开结算窗口)
            if (evt.GetEventFactory() == null || evt.GetEventFactory().IsPool())
            {
                evt.Free();
            }
            return result;
        }

        public virtual int available()
        {
            return mSocket.Available;
        }

        public virtual int tryRead(ref byte[] data, int beginPos, int count)
        {
            try
            {
                return mSocket.Receive(data, beginPos, count, SocketFlags.None);
            }
            catch (SocketException e)
            {
                LOG.logError("Net read fail >" + e.Message);
                return 0;
            }
        }

        public virtual int tryWrite(byte[] data, int beginPos, int count)
        {
            try
            {
                return mSocket.Send(data, beginPos, count, SocketFlags.None);
            }
            catch (SocketException e)
            {
                LOG.logError("Net write fail >" + e.Message);
                return 0;
            }
        }
    }

    // the bytes read from a net and not yet cut into packets
    public class NetReceiveBuffer : DataBuffer
    {
        public NetReceiveBuffer(int size)
            : base(size)
        {
        }

        public int FillOnNet(TcpClientNet net)
        {
            // Reads exactly what the socket reports available; nothing is read when that is 0.
            int size = net.available();
            if (size <= 0)
            {
                return 0;
            }
            // Grows to exactly the size needed and keeps the held bytes: 8000 bytes held in 8192
            // with 500 available become an 8500-byte array.
            if (tell() + size > mData.Length)
            {
                byte[] newData = new byte[tell() + size];
                System.Array.Copy(mData, newData, tell());
                mData = newData;
            }
            int readSize = net.tryRead(ref mData, tell(), size);
            if (readSize > 0)
            {
                seek(tell() + readSize);
            }
            return readSize;
        }
    }
}
