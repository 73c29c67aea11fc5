namespace Logic
{
    // A net event with no answer: started it is sent, received it runs
    public class DefaultNetEvent : CEvent
    {
    }
}
