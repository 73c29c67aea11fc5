/*
 * When the AI finishes, moves the shake camera to y 1000 at its stored depth and stops the owner.
 * It snaps the owner's model back to the owner's origin and turns it toward negative x before
 * resetting its animation.
 */
using UnityEngine;

public class Node_FakeRoleDefault : Node_DefaultAINode
{
    public override void OnAIFinish(ObjectAI aiEvent)
    {
        base.OnAIFinish(aiEvent);
        Effect_ShakeCamera.Self.mCameraObject.transform.position = new Vector3(0, 1000, Effect_ShakeCamera.Self.mCameraPos.z);
        GetOwner().StopMove(true, true);
        GetOwner().mMainObject.transform.localPosition = Vector3.zero;
        GetOwner().SetPosition(GetOwner().mMainObject.transform.position);
        GetOwner().SetLookDirection(new Vector3(-1000, GetOwner().mMainObject.transform.position.y, GetOwner().mMainObject.transform.position.z), false);
        GetOwner().ResetAnim();
    }
}
