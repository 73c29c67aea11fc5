/// <summary>
/// Scene view that drives MusicSelectionWindow. Showing the view opens the window with a link back
/// to this view. Server notifications reach the window only while it is open, and closing the view
/// closes the window.
/// </summary>
public class ChopinMusicWorldSelectionView : SceneOperateView
{
    public override void ShowView(NiceData viewData)
    {
        base.ShowView(viewData);
        MusicSelectionWindow window = UI.GetWindow("MusicSelectionWindow") as MusicSelectionWindow;
        if (window != null)
        {
            window.mSceneViewOperate = this;
            window.Open(null);
        }
    }

    public override void ServerNotify(NiceData viewData)
    {
        base.ServerNotify(viewData);
        MusicSelectionWindow window = UI.GetWindow("MusicSelectionWindow") as MusicSelectionWindow;
        if (window != null && window.IsOpen())
        {
            window.OnServerViewNotify();
        }
    }

    public override void CloseView()
    {
        UI.CloseWindow("MusicSelectionWindow");
    }
}
