/// <summary>
/// 宠物的 AI 节点
/// </summary>
public class Node_PetAINode : Node_DefaultAINode
{
}
