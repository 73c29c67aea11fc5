/// <summary>
/// 俘虏开始时的 AI
/// </summary>
public class AI_CaptiveStart : ObjectAI
{
}
