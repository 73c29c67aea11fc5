/// <summary>
/// An AI whose event does nothing and always reports success.
/// </summary>
internal class AI_WaitNetReponse : ObjectAI
{
    public override bool _DoEvent()
    {
        return true;
    }
}
