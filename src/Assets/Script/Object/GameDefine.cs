/*
 * Holds the NPC camp types; only the static peace value is declared.
 */
namespace GameDefine
{
	public enum eNpcCampType
	{
		Camp_StaticPeace
	}
}
