/*
 * A stage scene that adds nothing to StageScene.
 */
using Logic;
using GameDefine;

class GuildScene : StageScene
{
	public GuildScene():base()
    {
	}
}
