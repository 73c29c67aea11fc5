namespace Logic
{
    // A request the server works on for a while (a search, a match); its id names it in later requests
    public class tServerEvent : tNetEvent
    {
        public ulong GetEventID()
        {
            return mNetID;
        }
    }
}
