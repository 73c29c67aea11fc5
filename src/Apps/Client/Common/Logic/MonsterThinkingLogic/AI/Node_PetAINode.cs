/// <summary>
/// 宠物的 AI 节点: 跟随主人, 主城里按路径跟随 (AI_PetFollow), 关卡里走到主人身边 (AI_PetMove)
/// </summary>
public class Node_PetAINode : Node_DefaultAINode
{
    public override void Run()
    {
        Next();
    }

    public override void Next()
    {
        // Without a pet or a pet owner nothing is started, and the node stays idle.
        PetObject pet = GetOwner() as PetObject;
        if (pet == null || pet.GetOwner() == null)
            return;

        // The scene is checked on every call, so a restart after the wait picks the AI that
        // matches the current scene.
        if (GameScene.Self is TownScene)
        {
            AI_PetFollow follow = StartAI("AI_PetFollow") as AI_PetFollow;
            if (follow != null)
            {
                follow.SetFollowObj(pet.GetOwner());
                follow.DoEvent();
            }
        }
        else
        {
            AI_PetMove move = StartAI("AI_PetMove") as AI_PetMove;
            if (move != null)
            {
                move.SetTarget(pet.GetOwner());
                move.DoEvent();
            }
        }
    }

    // 跟随结束 (主人停下后的动作播完等) 过一会儿再跟
    public override void OnAIFinish(ObjectAI aiEvent)
    {
        base.OnAIFinish(aiEvent);
        // The node waits 0.5 s only when the finished AI is the current one and the node is not
        // stopping; _OnTimeOver then calls Next to start following again.
        if (!IsStoping() && aiEvent.IsNowAI())
            WaitTime(0.5f);
    }

    public override void _OnTimeOver()
    {
        Next();
    }
}
