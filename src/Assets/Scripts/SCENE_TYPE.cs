/// <summary>
/// Scene types tied to eSceneType numbers; JIEQIZU is one past eOpActStageScene.
/// </summary>
public enum SCENE_TYPE
{
	eARENA = (int)eSceneType.eArenaScene,
	eWORLD_BATTLE = (int)eSceneType.eWorldBattleScene,
	JIEQIZU = (int)eSceneType.eOpActStageScene + 1
}
