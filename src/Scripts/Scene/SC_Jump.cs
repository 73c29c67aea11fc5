/*
 * Applies a jump: finds the object by ID, sets its walk ground to the line found by LINEID, and
 * starts a drop using its jump-drop speed, its move speed and JUMP_X.
 */
using Logic;

public class SC_Jump : Logic.CEvent
{
    public SC_Jump()
    {
    }

    /// <summary>
    // 角色Id
    /// </summary>
    public override bool _DoEvent()
    {
        ActiveObject pObj = ObjectManager.Self.GetObject((int)get("ID")) as ActiveObject;
        if (pObj != null)
        {
            float jumpX = (float)get("JUMP_X");
            float jumpY = (float)get("JUMP_Y");
            int lineId = (int)get("LINEID");

            // The walk ground is assigned before StartDrop, so the object and the drop use the
            // same line.
            LinePath walkLine = GameScene.Self.FindWalkLine(lineId);
            pObj.mWalkGround = walkLine;

            pObj.mMoveComponent.StartDrop(pObj, pObj.mJumpDropSpeed, walkLine, pObj.GetMoveSpeed(), jumpX);
        }
        
        return true;
    }
};
