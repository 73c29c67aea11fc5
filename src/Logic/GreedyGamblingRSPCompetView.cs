public class GreedyGamblingRSPCompetView : SceneOperateView
{
}
