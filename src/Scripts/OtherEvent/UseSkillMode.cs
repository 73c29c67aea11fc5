/// <summary>
/// Three values numbered 0 to 2, from eAlwaySkill to eMustExistAI.
/// </summary>
public enum UseSkillMode
{
	eAlwaySkill,
	eFreeSkill,
	eMustExistAI
}
