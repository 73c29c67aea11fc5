/// <summary>
/// Plain data record for a music world entry with its level and stage-access flags.
/// </summary>
public class MusicWorldViewDataEntry
{
    public string mWorldName;
    public int mNeedLevel;
    public int mSceneIndex;
    public int mStageOrder;
    public bool mIsCanSweep;
    public bool mIsCanEnterStage;
}
