/*
 * Holds the main character's per-module data objects plus the skill window data. InitSkillList
 * rebuilds the static mPerOpenWinData from the server's learned list, then adds the current
 * occupation's unlearned skills, skipping any whose ID or skill group is already present. Level-up
 * and occupation transfer both learn every listed skill that has reached its learn level: each one
 * is appended to mRoleSkill.mSkillList and re-added through AddList, so a later rebuild keeps it.
 * Because mPerOpenWinData is static, it is shared by all instances and by ResetAllSlots.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 主角的游戏数据 各模块数据的总入口 (DataCenter.StartInitGame 里创建)
/// </summary>
public class CharacterGameData
{
    /// <summary>
    /// Static instance that RoleTroopData reads for the character's DBID.
    /// </summary>
    static public CharacterGameData Self;

    // 技能界面用到的技能数据 技能ID -> 数据
    static public Dictionary<int, SingleSkillDatas> mPerOpenWinData = new Dictionary<int, SingleSkillDatas>();

    // 服务器下发的属性表结构
    static public NiceTable msAttrsTable;

    // 连击的间隔时间 超过后连击重新计算
    static public float mSpaceTime = 3.0f;
    // 上一次连击的时间
    static public float mNowTime = 0.0f;

    public RoleBaseData mRoleBaseData = new RoleBaseData();
    public RoleGuildData mRoleGuildData = new RoleGuildData();
    public RoleTroopData mRoleTroopData = new RoleTroopData();
    public RoleEquipData mRoleEquipData = new RoleEquipData();
    public RoleItemData mRoleItemData = new RoleItemData();
    public RolePetData mRolePetData = new RolePetData();
    public RoleStageData mRoleStageData = new RoleStageData();
    public RoleTalentData mRoleTalentData = new RoleTalentData();
    public RoleTitleData mRoleTitleData = new RoleTitleData();
    public RoleLuckDrawData mRoleLuckDrawData = new RoleLuckDrawData();
    public RoleSkillData mRoleSkill = new RoleSkillData();
    public ActivityData mActivityData = new ActivityData();
    public WelfareData mWelfareData = new WelfareData();
    public RolePeriodQuotas mPeriodQuotas = new RolePeriodQuotas();
    public ClientTaskData mClientTaskData = new ClientTaskData();
    public DailyMissionData mDailyMission = new DailyMissionData();
    public PhysicalPower mPhysicalPower = new PhysicalPower();
    public OnlineAward mOnline = new OnlineAward();
    public FriendData mFriendData = new FriendData();
    public FriendApplierData mFriendApplierData = new FriendApplierData();
    public MailData mMailData = new MailData();
    public RecentData mRecentData = new RecentData();

    // 拥有的时装头像
    public List<int> mFashionHeadList = new List<int>();

    // 场景里的活动NPC
    public List<NpcObject> mActivityNpcList;

    // 回到主城后要打开的界面
    public eGotoWindowIndex meTownSceneGotoWindowIndex = eGotoWindowIndex.eNone;

    // 是否在自动寻路
    public bool mbAutoMoving = false;

    // 是否组队模式进入的场景
    public bool mIsTeamMode = false;

    /// <summary>
    /// 按服务器的技能数据重建技能界面数据 职业的技能没学的也列出
    /// </summary>
    public void InitSkillList()
    {
        // Cleared first, so the group check below sees only this rebuild's entries.
        mPerOpenWinData.Clear();

        // Learned skills go in first, so their groups block unlearned entries of the same group.
        foreach (SmartSkillData skill in mRoleSkill.mSkillList)
        {
            AddList(skill);
        }

        // Only transfer rows whose PROFESSION matches the current occupation are used.
        foreach (DataRecord lRecord in DataCenter.mOccupationTransfer.GetAllRecord().Values)
        {
            if ((int)lRecord["PROFESSION"] != mRoleBaseData.mOccupation)
                continue;

            // Reads columns SKILL_1 to SKILL_9; an ID of 0 or less is an empty column.
            for (int i = 1; i < 10; i++)
            {
                int skillid = (int)lRecord[string.Format("SKILL_{0}", i)];
                // Example: a learned skill 1002 in group 7 makes a listed 1001 in group 7 get
                // skipped, so each group appears once.
                if (skillid <= 0 || HaveSkillGroup(skillid))
                    continue;

                SingleSkillDatas lData = NewSkillData(skillid);
                if (lData != null)
                {
                    // Level 0 and no server data mark the entry as not yet learned.
                    lData.mLevel = 0;
                    mPerOpenWinData[skillid] = lData;
                }
            }
        }
    }

    /// <summary>
    /// 加入一个已学会的技能
    /// </summary>
    public SingleSkillDatas AddList(SmartSkillData skill)
    {
        // Logs and returns null when the skill has no config row; otherwise it replaces any
        // existing entry for that ID.
        SingleSkillDatas lData = NewSkillData(skill.mId);
        if (lData == null)
        {
            LOG.logError("SkillConfigTable DataRecord is null >>> " + skill.mId);
            return null;
        }

        lData.mLevel = skill.mLevel;
        lData.mSlot = skill.mSlot;
        lData.mLearned = true;
        // Holds the same object as in mRoleSkill.mSkillList, so slot changes written here reach
        // that list.
        lData.mServerData = skill;
        mPerOpenWinData[skill.mId] = lData;
        return lData;
    }

    SingleSkillDatas NewSkillData(int skillid)
    {
        // Returns null when the skill config has no row for this ID.
        DataRecord lRecord = DataCenter.mSkillConfigTable.GetRecord(skillid);
        if (lRecord == null)
            return null;

        SingleSkillDatas lData = new SingleSkillDatas();
        lData.mId = skillid;
        lData.mGroupID = (int)lRecord["SKILL_GROUP"];
        lData.mMaxLevel = (int)lRecord["MAX_LEVEL"];
        lData.mCd = (float)lRecord["CD_TIME"];
        lData.mLearnLevel = (int)lRecord["LEARN_LEVEL"];
        lData.mGrowLevel = (int)lRecord["LEARN_LEVEL_UP"];
        lData.mAttribute = (int)lRecord["ATTRIBUTE"];
        lData.mProfession = (int)lRecord["PROFESSION"];
        lData.mUpgradeInfo = (string)lRecord["DESCRIBE"];
        lData.mSkillType = (SKILL_TYPE)(int)lRecord["SKILL_TYPE"];
        lData.mSkillParts = (string)lRecord["SKILL_PARTS"];
        lData.InitGroupList();
        return lData;
    }

    bool HaveSkillGroup(int skillid)
    {
        // Group 0 means no group, so only an exact ID match counts.
        int groupID = (int)DataCenter.mSkillConfigTable.GetData(skillid, "SKILL_GROUP");
        foreach (SingleSkillDatas lData in mPerOpenWinData.Values)
        {
            if (lData.mId == skillid || (groupID != 0 && lData.mGroupID == groupID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 服务器确认的技能槽位 技能ID -> 槽位序号(从0开始)
    /// </summary>
    static public void ResetAllSlots(Dictionary<int, int> slot)
    {
        foreach (SingleSkillDatas lData in mPerOpenWinData.Values)
        {
            int index;
            // Server slots are 0-based and are stored 1-based. Skills missing from the map get -1;
            // for example {1002: 0} gives skill 1002 slot 1.
            lData.mSlot = slot.TryGetValue(lData.mId, out index) ? index + 1 : -1;
            // Copies the slot to the server record so mRoleSkill.mSkillList agrees.
            if (lData.mServerData != null)
                lData.mServerData.mSlot = lData.mSlot;
        }
    }

    /// <summary>
    /// 升级后 到了学习等级的技能学会
    /// </summary>
    public void OnCharacterLevelUp()
    {
        LearnSkillsByLevel();
    }

    /// <summary>
    /// 转职后 新职业的技能到了学习等级的学会
    /// </summary>
    public void OnCharacterOccupationTransfered()
    {
        LearnSkillsByLevel();
    }

    void LearnSkillsByLevel()
    {
        // Candidates are collected first because AddList writes to mPerOpenWinData, and changing a
        // Dictionary while enumerating it throws.
        List<SingleSkillDatas> learnList = new List<SingleSkillDatas>();
        foreach (SingleSkillDatas lData in mPerOpenWinData.Values)
        {
            // The entry must be unlearned, at or below the character level, and pass HaveTransfer.
            if (!lData.mLearned && lData.mLearnLevel <= mRoleBaseData.mLevel && lData.HaveTransfer())
                learnList.Add(lData);
        }

        foreach (SingleSkillDatas lData in learnList)
        {
            SmartSkillData skill = new SmartSkillData();
            skill.mId = lData.mId;
            // Newly learned skills start at level 1.
            skill.mLevel = 1;
            // eBISHA_SKILL skills take the first free slot; all others keep the slot already on
            // their entry.
            skill.mSlot = lData.mSkillType == SKILL_TYPE.eBISHA_SKILL ? FreeSkillSlot() : lData.mSlot;
            // Appending to the server list lets a later InitSkillList rebuild include the skill.
            mRoleSkill.mSkillList.Add(skill);
            AddList(skill);
        }
    }

    /// <summary>
    /// 新学会的主动技能放到第一个空的技能槽 (1 至 4), 没有时为 -1 (服务器也这样放)
    /// </summary>
    int FreeSkillSlot()
    {
        // A slot counts as taken if any learned entry holds it. For example, learned skills in
        // slots 1 and 3 make this return 2.
        for (int slot = 1; slot <= 4; slot++)
        {
            bool taken = false;
            foreach (SingleSkillDatas lData in mPerOpenWinData.Values)
            {
                taken = taken || (lData.mLearned && lData.mSlot == slot);
            }
            if (!taken)
                return slot;
        }
        return -1;
    }
}
