/*
 * Shows the world boss result screen. Refresh reads the kill flags and a DataBuffer of per-player
 * damage records from the tEvent. It adds zero-damage rows for troop members the server did not
 * list, or a single zero row for a solo player with no records, then fills one grid row per entry.
 * The return button is clickable only for solo players or the troop leader. BackTown clears the
 * town goto-window index, reports settlement to the server, closes the window and opens
 * LoadingWindow.
 */
using System.Collections.Generic;
using Logic;



/// <summary>
/// 世界领主结算界面
/// </summary>
public class WorldBossSettlementWindow : tWindow
{
    //! 构造
    public WorldBossSettlementWindow()
    {
    }

    /// <summary>
    /// 世界领主结算界面 数据结构
    /// </summary>
    struct WorldBossSettlementData
    {
        /// <summary>
        /// Fields are read from the buffer in the order DBID, name, level, profession, damage,
        /// award count, which is not the order declared here.
        /// </summary>
        public int mDBID;
        public string mName;
        public int mLevel;
        public int mDamage;
        public int mProfession;
        public int mAwardCount;
    }

    public override void Init()
    {
        // Clicks on this button event name are routed to BackTown by method name.
        EventCenter.StaticRegister("Button_world_boss_back_town_button", new WindowEventFactory(this, "BackTown"));
    }

    public override void Open(object param)
    {
        base.Open(param);
        Refresh(param);
    }

    /// <summary>
    /// 结算界面刷新数据
    /// </summary>
    /// <param name="param"></param>
    public override bool Refresh(object param)
    {
        SetAllLabels(GetSub("world_boss_back_town_button"), GameCommon.Translate("返回城镇"));

        Logic.tEvent ne = param as Logic.tEvent;

        // 设置击杀信息
        bool bKilled = (bool)ne.get("BOSS_DIE");
        bool bKiller = (bool)ne.get("IS_KILLER");
        
        // The kill icon shows only for the killer, and the prompt only when the boss died to
        // someone else.
        SetVisible(bKiller, "kill_icon");
        UILabel prompt = GetComponent<UILabel>("kill_prompt");
        prompt.gameObject.SetActiveBetter(bKilled && !bKiller);
        
        if (bKilled && !bKiller) {
            prompt.text = GameCommon.Translate("很遗憾,世界领主已被其他玩家先一步击杀");
        }

        // 解数据
        DataBuffer dataBuf = ne.getObject("DAMAGE_DATA") as DataBuffer;
        if (dataBuf == null) {
			LOG.logError("DataBuffer is null");
            return false;
        }

        List<WorldBossSettlementData> dataList = new List<WorldBossSettlementData>();
        int count = 0;
        // The buffer is rewound so every Refresh reads from the start: first an int record count,
        // then that many records.
        dataBuf.seek(0);
        dataBuf.read(out count);
        for (int i = 0; i < count; ++i) {
            WorldBossSettlementData data = new WorldBossSettlementData();

            dataBuf.read(out data.mDBID);
            dataBuf.readString(out data.mName);
            dataBuf.read(out data.mLevel);
            dataBuf.read(out data.mProfession);
            dataBuf.read(out data.mDamage);
            dataBuf.read(out data.mAwardCount);

            dataList.Add(data);
        }

        // 解决AOI没发现的角色
        // 修正打死boss显示空白的tips，原因是如果玩家没进入队伍UI就会显示AWARD_COUNT_TOTAL个空白
        bool bHaveTroop = CharacterGameData.Self.mRoleTroopData.HaveTroop();
        // Troop members with no server record get a row with zero damage and awards, so every
        // member appears. Example: a troop of three with two records gives three rows.
        if (bHaveTroop) {
            foreach (TroopMemberData member in CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberList) {
                bool bAdd = false;
                foreach (var data in dataList) {
                    if(member.mDBID == data.mDBID) {
                        bAdd = true;
                        break;
                    }
                }

                if (bAdd) {
                    continue;
                }

                WorldBossSettlementData newData = new WorldBossSettlementData();
                newData.mDBID       = member.mDBID;
                newData.mName       = member.mName;
                newData.mLevel      = member.mLevel;
                newData.mProfession = (int)member.mProfession;
                newData.mDamage     = 0;
                newData.mAwardCount = 0;

                dataList.Add(newData);
            }
        }
        else {
            // A solo player with zero records gets one zero row built from their own role data, so
            // the grid is never empty.
            bool bTempCheck = count == 0;
            if (bTempCheck) {
                WorldBossSettlementData newData = new WorldBossSettlementData();
                newData.mDBID       = CharacterGameData.Self.mRoleBaseData.mDBID;
                newData.mName       = CharacterGameData.Self.mRoleBaseData.mName;
                newData.mLevel      = CharacterGameData.Self.mRoleBaseData.mLevel;
                newData.mProfession = CharacterGameData.Self.mRoleBaseData.mProfession;
                newData.mDamage     = 0;
                newData.mAwardCount = 0;

                dataList.Add(newData);
            }
        }

        // 刷新界面
        bool bCanClick = true;
        // Solo players can always click, while in a troop only the leader can.
        if (bHaveTroop) {
            bCanClick = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
        }

        UnavailableReturnButton(bCanClick);

        // 武林榜
        UnityEngine.GameObject wuLinBang = GetSub("info");
        // Without a troop the info panel moves down 50 units.
        wuLinBang.transform.localPosition = new UnityEngine.Vector3(0, (float)(bHaveTroop ? 0 : -50), 0);

        // 更新人数
        int activeCount = dataList.Count;

        // 设置显示个数
        UIGrid grid = GetComponent<UIGrid>("grid");
        grid.MaxCount = activeCount;

        List<UnityEngine.Transform> list = grid.GetChildList();
        for (int i = 0; i < activeCount; ++i) {
            UnityEngine.GameObject go = list[i].gameObject;
            WorldBossSettlementData data = dataList[i];

            bool isSelf = 
                    CharacterGameData.Self.mRoleBaseData.mDBID == data.mDBID;
            // The self highlight is used only in a troop; a solo player's row uses the common
            // background.
            isSelf = isSelf && bHaveTroop;
            GameCommon.SetUIVisiable(go, isSelf, "self_bg");
            GameCommon.SetUIVisiable(go, !isSelf, "common_bg");

            UnityEngine.GameObject dataObj = GameCommon.FindObject(go, isSelf ? "self_bg" : "common_bg");

            GameCommon.SetUIText(dataObj, "level", string.Format("Lv.{0}", data.mLevel));
            GameCommon.SetUIText(dataObj, "damage_num", data.mDamage.ToString());
            GameCommon.SetUIText(dataObj, "award_num", data.mAwardCount.ToString());

            // In a troop, head icons come from troop member data, so rows whose DBID is not a
            // troop member get no icon set here. A solo player gets the self head icon on every
            // row.
            if (bHaveTroop) {
                TroopMemberData member = CharacterGameData.Self.mRoleTroopData.mTroopData.GetMemberData(data.mDBID);
                if (member != null) {
                    UICommon.SetRoleHeadIcon(go, "head_icon", member.mProfession, member.GetUsingFashionHeadIndex());
                }
            }
            else {
                UICommon.SetRoleSelfHeadIcon(go, "head_icon");
            }

            // 角色名字
            if (!string.IsNullOrEmpty(data.mName)) {
                GameCommon.SetUIText(go, "name", data.mName);
            }

            // 设置奖励信息
            UICommon.SetResSprite(go, "award_icon", RESOURCE_TYPE.RESOURCE_GOLD, 0);

            // The troop bonus line needs a troop and more than one row. Its value is 20% of the
            // award count, truncated: 12 awards gives 2.4, shown as +2.
            bool bTroopInfo = bHaveTroop && activeCount > 1;
            UnityEngine.GameObject troopInfo = GameCommon.FindObject(go, "troop_info");
            troopInfo.SetActiveBetter(bTroopInfo);

            if (bTroopInfo) {
                GameCommon.SetUIText(troopInfo, string.Format(GameCommon.Translate("+{0}(组队)"), (int)(data.mAwardCount * 0.2f)));
            }
        }

        return true;
    }



    public void UnavailableReturnButton(bool bCanClick)
    {
        // Clickable buttons get a yellow label outline and blocked ones gray.
        eButtonLabelOutlineColor eColor = bCanClick ?
            eButtonLabelOutlineColor.eYellow :
            eButtonLabelOutlineColor.eGray
            ;

        UnityEngine.GameObject button = GetSub("world_boss_back_town_button");
        UICommon.SetButtonInfo(button, eColor, bCanClick);
    }

    public void BackTown(NiceData data)
    {
        // The goto-window index is reset to eNone before leaving, so the town scene gets no target
        // window from it.
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eNone;

        // This sends the same settlement-done event with IS_RETURN true, then closes the window
        // and shows the loading window.
        tEvent settlementDone = Net.StartEvent("CS_SceneSettlementDone");
        settlementDone.set("IS_RETURN", true);
        settlementDone.Start();

        Close();
        
        UI.OpenWindow("LoadingWindow");
    }
}
