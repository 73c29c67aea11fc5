/// <summary>
/// Starts the Node_MonsterRunAlway AI node on the object named by ID: a positive NOW_PATH first
/// resets its walk path, while zero or negative keeps the current one, and RIGHT is set on the node
/// before DoEvent runs it. Nothing happens if the object is missing or StartAINode returns null.
/// </summary>
public class SC_MonsterRunAlway : Logic.CEvent
{
    public SC_MonsterRunAlway()
    { 
          
    }

    /// <summary>
    // 生物ID	int
    // 当前路径	int
    /// </summary>
    public override bool _DoEvent()
    {
        int nObjID = (int)get("ID");
        ActiveObject pObj = ObjectManager.Self.GetObject(nObjID) as ActiveObject;
        if (pObj != null)
        {
            int nNowPath = (int)get("NOW_PATH");
            if(nNowPath > 0)
            {
                pObj.ResetWalkPath(nNowPath, true);
            }

            bool bRight = (bool)get("RIGHT");

            Logic.tEvent eNode = pObj.StartAINode("Node_MonsterRunAlway");
            if (eNode != null)
            {
                eNode.set("RIGHT", bRight);
                eNode.DoEvent();
            }
        }

        return true;
    }
};
