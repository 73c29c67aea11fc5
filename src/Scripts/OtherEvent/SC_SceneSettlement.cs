/*
 * A win stops the player's AI and movement, then the scene settles from this event.
 */
using Logic;

public class SC_SceneSettlement : CEvent
{
    public override bool _DoEvent()
    {
        if ((bool)get("IS_WIN"))
        {
            Character.Self.StopAI();
            Character.Self.StopMove(false, true);
        }

        GameScene.Self.Settlement(this);
        return true;
    }

};
