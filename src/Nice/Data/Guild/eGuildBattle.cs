/// <summary>
/// Enumerations for the guild battle: tower slots and tower states, garrison states and the codes
/// taken from them, and UI monster positions and states.
/// </summary>
public enum eGuildBattleArrangementTowerIndex
{
	eNone,
	eMainTowerIndex,
	eInsideTowerIndex,
	eMiddleTowerUpIndex,
	eMiddleTowerDownIndex,
	eOutsideTowerUpIndex,
	eOutsideTowerDownIndex,
	eBoxTower
}

public enum eGuildBattleTowerState
{
	eCommon,
	eFighting,
	eDestroy
}

public enum eGuildBattleGarrisonState
{
	eNone,
	eCommon,
	eFighting,
	eDead
}

// the garrison state the server answers with (NOW_STATE)
public enum eGuildBattleGarrisonErrorCode
{
	/// <summary>
	/// Each code equals its garrison state, so a NOW_STATE value casts to either enum: eNoExist is
	/// 0, eAttacking 2, eDied 3; eCommon (1) has no code.
	/// </summary>
	eNoExist = (int)eGuildBattleGarrisonState.eNone,
	eAttacking = (int)eGuildBattleGarrisonState.eFighting,
	eDied = (int)eGuildBattleGarrisonState.eDead
}

public enum eGuildBattleUIMonsterPos
{
	eNone,
	eMiddleUp,
	eMiddle,
	eMiddleDown,
	eSelfUp,
	eSelfDown,
	eOtherUp,
	eOtherDown
}

public enum eGuildBattleUIMonsterState
{
	eNone,
	eCommon,
	eFighting,
	eDead
}
