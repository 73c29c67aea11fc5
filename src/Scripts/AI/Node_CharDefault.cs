/// <summary>
/// Default character AI node that loops the "idle_1" animation and restarts it every time an
/// animation finishes.
/// </summary>
public class Node_CharDefault : Node_DefaultAINode
{
    public Node_CharDefault() : base()
    {
    }

    public override void Run()
    {
        GetOwner().PlayAnim("idle_1", true);
    }

    public override void OnAnimFinish()
    {
        string anim = "idle_1";
        int id = GetOwner().GetID();
        bool bCannel = GetOwner().PlayAnim(anim, true);
    }
}
