/// <summary>
/// Active object whose start only makes it visible.
/// </summary>
public class SceneAIObject : ActiveObject
{
    public SceneAIObject()
    {
    }

    public override void Start()
    {
        SetVisible(true);
    }
}
