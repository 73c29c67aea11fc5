namespace Logic
{
    // A net event whose data is numbered (ArrayNiceData): the frequent sync events
    public class tArrayDataNetEvent : DefaultNetEvent
    {
        public tArrayDataNetEvent()
        {
            mData = new ArrayNiceData();
        }
    }
}
