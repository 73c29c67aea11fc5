/// <summary>
/// The window to open on returning to town; eNone is the default in CharacterGameData.
/// </summary>
public enum eGotoWindowIndex
{
	eNone,
	eEquipStrengthen,
	eSKillUpgrate,
	ePet,
	eFashion,
	eGuildStage,
	eGuildBattle,
	eClimbTower,
	ePVP
}
