using Logic;
using GameDefine;
using ClientServerCommon;

class GuildScene : StageScene
{
	public GuildScene():base()
    {
	}
}
