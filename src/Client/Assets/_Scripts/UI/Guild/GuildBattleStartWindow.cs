/*
 * Shows the pre-battle screen comparing the player's guild with the enemy guild, built from a
 * server response event. Open stores that event, builds a GuildEnemyBattleData from its ENEMY_INFO
 * table and enemy fields, and only then opens and refreshes the window. The stored event is later
 * passed unchanged to GuildBattleWindow when the player enters battle. OnClose drops both
 * references, so each open rebuilds them.
 */
using UnityEngine;
using Logic;
using DataTable;

/// <summary>
/// 公会战开始窗口
/// </summary>
public class GuildBattleStartWindow : tWindow
{
    private GuildEnemyBattleData mEnemyBattleData;
    private tEvent mRespEvt;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_battle_enter_battle_button", new WindowEventFactory(this, "EnterBattleButton"));
    }

    public override void Open(object param)
    {
        // If either check fails, a top message is shown and base.Open is skipped, so the window
        // never appears.
        mRespEvt = param as tEvent; 
        if (mRespEvt == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("初始数据失败"));
            return;
        }

        if (!InitEnemyData(param))
        {
            UI.ShowTopMessage(GameCommon.Translate("初始数据失败"));
            return;
        }

        base.Open(param);
        
        Refresh(param);
    }

    public override void OnClose()
    {
        mEnemyBattleData = null;
        mRespEvt = null;
    }

    public override bool Refresh(object param)
    {
        // 己方
        int iconIndex = CharacterGameData.Self.mRoleGuildData.mIconIndex;
        GameCommon.SetUISprite(mGameObjUI, "self_guild_icon", iconIndex.ToString());
        string guildName = CharacterGameData.Self.mRoleGuildData.mName;
        int guildLevel = CharacterGameData.Self.mRoleGuildData.mLevel;
        GameObject mObj = GetSub("self_info");
        GameCommon.SetUIText(mObj, "name", guildName);
        GameCommon.SetUIText(mObj, "level", string.Format(GameCommon.Translate("公会等级  {0}"), guildLevel));

        // 敌方
        if (mEnemyBattleData != null)
        {
            iconIndex = mEnemyBattleData.mGuildIconIndex;
            // Icon index and level are clamped to at least 1 before display. An enemy level of 0
            // shows as level 1.
            iconIndex = Mathf.Max(1, iconIndex);
            GameCommon.SetUISprite(mGameObjUI, "enemy_guild_icon", iconIndex.ToString());
            guildName = mEnemyBattleData.mGuildName;
            guildLevel = mEnemyBattleData.mGuildLevel;
            guildLevel = Mathf.Max(1, guildLevel);
            mObj = GetSub("enemy_info");
            GameCommon.SetUIText(mObj, "name", guildName);
            GameCommon.SetUIText(mObj, "level", string.Format(GameCommon.Translate("公会等级  {0}"), guildLevel));
        }
        else
        {
            LOG.logError("GuildEnemyBattleData is null");
        }

        return true;
    }

    private bool InitEnemyData(object param)
    {
        // A missing ENEMY_INFO table makes Open abort. An existing data object is cleared and
        // refilled rather than replaced.
        NiceTable tower = mRespEvt.getTable("ENEMY_INFO");
        if (tower == null)
        {
            LOG.logError("NiceTable is null >>> InitEnemyBattleData()");
            return false;
        }

        if (mEnemyBattleData == null)
        {
            mEnemyBattleData = new GuildEnemyBattleData();
        }
        else
        {
            mEnemyBattleData.Clear();
        }

        mEnemyBattleData.InitEnemyTowerList(tower);
        mEnemyBattleData.InitInfo(mRespEvt);
        return true;
    }

    public void EnterBattleButton(NiceData data)
    {
        // 开始战斗
        if (UI.OpenWindow("GuildBattleWindow", mRespEvt) != null)
        { 
            Close();
        }
    }
}
