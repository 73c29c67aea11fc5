/// <summary>
/// Acts as a story-line event object. Received data supplies STORY_LINE_ID, which selects an
/// action-guide record whose LOCK_MOVE flag is cached. StoryStart and StoryStop both set
/// mIsTriggered; they lock and unlock character movement under that same flag, so the two calls
/// stay balanced.
/// </summary>
public class StoryLineObject : EventObject
{
    public bool mIsTriggered;

    public int mStoryLineId;

    private bool mLockMovement;


    public StoryLineObject()
    {
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        SetCamp(2);
        mMainObject.name = GetID().ToString() + "_StoryLine";
    }

    public override void SetReceievedData(NiceData data)
    {
        base.SetReceievedData(data);

        mStoryLineId = (int)data.get("STORY_LINE_ID");
        // The record is assumed to exist; a missing id would fail when LOCK_MOVE is read.
        DataTable.DataRecord record = DataCenter.mActionGuideConfig.GetRecord(mStoryLineId);
        InitActionConfig(record);
    }

    private void InitActionConfig(DataTable.DataRecord config)
    {
        DataTable.DataRecord record = config;

        mLockMovement = (bool)record["LOCK_MOVE"];
    }

    public override void OnTrigger()
    {
        if (mIsTriggered)
        {
            return;
        }
    }

    public void StoryStart()
    {
        mIsTriggered = true;

        // The "as" cast gives null when the current scene is not a StageScene, so the scene
        // notification is skipped.
        StageScene stageScene = GameScene.Self as StageScene;
        if (stageScene != null)
        {
            stageScene.OnStoryLineStart(this);
        }

        if (mLockMovement)
        {
            UI.LockCharMovement(false);
        }
    }

    public void StoryStop()
    {
        mIsTriggered = true;
        if (mLockMovement)
        {
            UI.UnlockCharMovement(false);
        }
    }
}
