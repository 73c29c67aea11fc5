// Stands in for the ReYun analytics SDK: the game reports to it, and it records nothing.
public class ReYunGame
{
    public enum Gender
    {
        reyun_m,
    }

    public static readonly ReYunGame Instance = new ReYunGame();

    public void Game_Init(string appKey, string channelID)
    {
    }

    public void Game_Register(string account, Gender gender, string age, string serverID, string accountType, string role)
    {
    }

    public void Game_Login(string account, Gender gender, string age, string serverID, int level, string role)
    {
    }
}
