/// <summary>
/// Ties this scene view to the window registered as "GreedyGamblingWindow". Showing the view points
/// the window back at this view and opens it. Server notices reach the window only while it is
/// open. Closing the view closes that window.
/// </summary>
public class GreedyGamblingRSPCompetView : SceneOperateView
{
    public override void ShowView(NiceData viewData)
    {
        base.ShowView(viewData);
        GreedyGamblingWindow window = UI.GetWindow("GreedyGamblingWindow") as GreedyGamblingWindow;
        if (window != null)
        {
            window.mSceneViewOperate = this;
            window.Open(null);
        }
    }

    public override void ServerNotify(NiceData viewData)
    {
        base.ServerNotify(viewData);
        GreedyGamblingWindow window = UI.GetWindow("GreedyGamblingWindow") as GreedyGamblingWindow;
        if (window != null && window.IsOpen())
        {
            window.OnServerViewNotify();
        }
    }

    public override void CloseView()
    {
        UI.CloseWindow("GreedyGamblingWindow");
    }
}
