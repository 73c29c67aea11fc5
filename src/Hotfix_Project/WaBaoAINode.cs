/*
 * AI node that sends the owner walking toward a target and reports the move to the server. It then
 * opens the main and WaBao windows and, after 2.2 seconds, requests a daily activity run and hands
 * control to Node_RoleAINode. Run stores the target and activity ID in fields that Next and
 * _OnTimeOver read later, so Run must come first.
 */
using UnityEngine;

/// <summary>
/// 指挥方向角色运动
/// </summary>
public class WaBaoAINode : AINode
{
    int posX;
    int posY;
    int posZ;
    int activityID;

    public WaBaoAINode()
    {
    }

    public override void Run()
    {
        posX = getInt("TARGET_POS_X");
        posY = getInt("TARGET_POS_Y");
        posZ = getInt("TARGET_POS_Z");
        activityID = getInt("ACTIVITY_ID");


        //角色当前的坐标
        Vector3 rolePos = GetOwner().GetPosition();
        // The move stops 100 units short on the side the role comes from: with target x 500, a
        // role at 200 aims for 400 and a role at 800 aims for 600.
        float pos = posX - rolePos.x;
        float newPos = 0;
        if (pos > 0)
        {
            newPos = posX - 100;
        }
        else
        {
            newPos = posX + 100;
        }
        AI_AutoMovePath moveAi = GetOwner().StartAI("AI_AutoMovePath") as AI_AutoMovePath;
        moveAi.SetTargetPosition(newPos, posY, posZ);
        moveAi.DoEvent();

        // The server receives the shortened X and posY; Z is not sent.
        Logic.tEvent autoSearchPath = Net.StartEvent("CS_AutoSearchPath");
        autoSearchPath.set("ID", Character.Self.mDBID);
        autoSearchPath.set("X", newPos);
        autoSearchPath.set("Y", posY);
        autoSearchPath.Start();
    }

    public override void Next()
    {
        //如果处在任务引导过程中，那么波宝就不要出现了。
        if(Guide.msMainGuide.mbNowOpen)
        {
            return;
        }

        UI.CloseAllWindowExceptHostWindow();

        //主界面打开
        MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
        if (mainWindow != null && !mainWindow.IsOpen())
        {
            mainWindow.Open(true);
        }

        WaBaoWindow wabao = UI.GetWindow("WaBaoWindow") as WaBaoWindow;
        if (wabao != null)
        {
            ACTIVITY_TYPE type = DailyActivity.GetActivityTypeFromId(activityID);

            // For a team WaBao activity, the window is marked as team-operated and copies whether
            // this character leads the troop.
            if (type == ACTIVITY_TYPE.WABAO_TEAM)
            {
                wabao.mIsOperateByTeam = true;
                wabao.mIsLeader = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
            }
            //打开波宝窗口
            wabao.Open(null);
        }
        //等待2.2秒后,再开始运行后续节点
        WaitTime(2.2f);
    }

    public override void _OnTimeOver()
    {
        // Auto-task is silenced before the run request goes out.
        AdjustAutoDoTask.SetAutoDoTaskSilent();
        NetRequest req = Net.StartEvent("CS_RequestDailyActivityRunOnce") as NetRequest;
        // The original target X is sent here, not the shortened one used for walking.
        req.set("X", posX);
        req.set("Y", posY);
        req.set("ACTIVITY_ID", activityID);
        req.Start();

        //开始运行下一个AI节点
        GetOwner().StartAINode("Node_RoleAINode");
    }
}
