/*
 * Walks the character to the NPC whose id is in NPCID_TARGET. Run picks a spot 100 units on the
 * character's side of the NPC and starts AI_AutoMovePath toward it. Next faces the NPC, sends
 * eMoveStop for a Character, and hands over to Node_CharDefault.
 */
using UnityEngine;

/// <summary>
/// 主角自动寻路到 NPC (NPCID_TARGET): 沿主城的阻挡格子走到 NPC 身前, 到达后面向 NPC, 告诉服务器所在位置
/// </summary>
public class Node_CharacterAuto : AINode
{
    BaseObject mTargetNpc;

    public Node_CharacterAuto()
    {
    }

    public override void Run()
    {
        mTargetNpc = ObjectManager.Self.GetObject(getInt("NPCID_TARGET"));
        if (mTargetNpc == null)
        {
            // Nothing moves when the NPC is missing.
            LOG.logError("No exist npc >" + getInt("NPCID_TARGET").ToString());
            return;
        }

        // 站到 NPC 身前一步
        Vector3 npcPos = mTargetNpc.GetPosition();
        // An NPC to the right is approached from 100 to its left, otherwise from 100 to its right:
        // NPC at 500 with the character at 200 gives 400.
        float targetX = npcPos.x > GetOwner().GetPosition().x ? npcPos.x - 100 : npcPos.x + 100;
        AI_AutoMovePath moveAi = StartAI("AI_AutoMovePath") as AI_AutoMovePath;
        if (moveAi != null)
        {
            moveAi.SetTargetPosition(targetX, npcPos.y, 0);
            moveAi.DoEvent();
        }
    }

    public override void Next()
    {
        if (mTargetNpc != null)
        {
            GetOwner().SetDirection(mTargetNpc.GetPosition().x - GetOwner().GetPosition().x);
            mTargetNpc = null;
        }
        Character character = GetOwner() as Character;
        if (character != null)
        {
            character.SendMoveState(ActionState.eMoveStop);
        }
        GetOwner().StartAINode("Node_CharDefault").DoEvent();
    }
}
