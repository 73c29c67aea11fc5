using Xunit;

// The start: MainStart in the Player's start scene loads the game (tables, events, Lua, factories), then begins the
// login: it connects the login server named by the server list and asks it for the game's servers; the login window
// comes up (the screens are kept by GameFixture, which runs the start once).
[Collection("Game")]
public class StartTests
{
    readonly GameFixture mGame;

    public StartTests(GameFixture game)
    {
        mGame = game;
    }

    [Fact]
    public void StartBeginsTheLoginAndTheLoginWindowComesUp()
    {
        // The fixture runs the start once and keeps these screens as text, so the asserts read
        // saved screens.
        Assert.NotNull(mGame.mLoginBegunScreen);
        Assert.Contains("common_background_panel texture", mGame.mLoginBegunScreen);
        Assert.Contains("no_pic_text label \"开始连接登陆服务器>\"", mGame.mLoginBegunScreen);

        Assert.NotNull(mGame.mLoginWindowScreen);
        Assert.Contains("login_button sprite", mGame.mLoginWindowScreen);
        // The login window's screen no longer shows the background panel of the connecting step.
        Assert.DoesNotContain("common_background_panel", mGame.mLoginWindowScreen);
    }
}
