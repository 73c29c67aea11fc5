/// <summary>
/// Factory for eSceneAIObject that builds SceneAIObject instances configured from
/// DataCenter.mMonsterConfigTable.
/// </summary>
public class SceneAIObjectFactory : ObjectFactory
{
    public SceneAIObjectFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eSceneAIObject;
    }

    public override BaseObject NewObject()
    {
        return new SceneAIObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mMonsterConfigTable;
    }
}
