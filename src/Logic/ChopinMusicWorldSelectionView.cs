public class ChopinMusicWorldSelectionView : SceneOperateView
{
}
