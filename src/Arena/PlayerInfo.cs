/// <summary>
/// Plain data record for a player; the name starts empty and the level starts at 1.
/// </summary>
public class PlayerInfo
{
	public int id;
	
	public byte gender;
	
	public int fightPower;

	public int ranking;
	
	public int maxRanking;
	
	public int[] equipList;
	
	public string name = string.Empty;
	
	public int level = 1;
	
	public short occupation;
	
	public PlayerInfo()
	{
	}
}
