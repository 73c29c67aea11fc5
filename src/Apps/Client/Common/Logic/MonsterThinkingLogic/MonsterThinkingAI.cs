/// <summary>
/// Registers the thinking AI events and two server messages by name, and maps animation type
/// numbers to animation names.
/// </summary>
public class MonsterThinkingAI
{
	
	public static void RegisterAI()
	{
		Logic.EventCenter.StaticRegister("AI_PlayStage" , new Logic.DefineFactory<AI_PlayStage>(0, true));
		Logic.EventCenter.StaticRegister("AI_PlayRandAnim" , new Logic.DefineFactory<AI_PlayRandAnim>(0, true));
		Logic.EventCenter.StaticRegister("AI_MonsterAmaze" , new Logic.DefineFactory<AI_MonsterAmaze>(0, true));
		
		Net.Register("SC_PlayStageAnim", new Logic.DefineFactory<SC_PlayStageAnim>(0, true));
		Net.Register("SC_SyncAIEvent", new Logic.DefineFactory<SC_SyncAIEvent>(0, true));
	}
	
	public static string ToAnimName(int animType)
	{
		string anim;
		// Idle uses the shared idle name, and any type not listed gives an empty string.
		switch((ANIM_TYPE)animType)
		{
		case ANIM_TYPE.eAnim_Idle: anim = CommonParam.IdleAnimName; break;
		case ANIM_TYPE.eAnim_Leisure: anim = "act"; break;
		case ANIM_TYPE.eAnim_Happy: anim = "proud"; break;
		case ANIM_TYPE.eAnim_Look: anim = "peep"; break;
		case ANIM_TYPE.eAnim_Molest: anim = "provoke"; break;
		case ANIM_TYPE.eAnim_Goback: anim = "back"; break;
		case ANIM_TYPE.eAnim_Angry: anim = "angry"; break;
		case ANIM_TYPE.eAnim_Attack: anim = "dead"; break;
		default: anim = string.Empty; break;
		}
		return anim;
	}
}
