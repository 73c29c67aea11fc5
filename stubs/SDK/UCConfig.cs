// Stands in for the UC SDK's settings, handed to UCGameSdk.initSDK; the stand-in needs none of them set.
public class UCConfig
{
    public static bool debugMode;
    public static int logLevel;
    public static int gameid;
    public static int serverid;
    public static int orientation;
    public static bool enablePayHistory;
    public static bool enableLogout;
}
