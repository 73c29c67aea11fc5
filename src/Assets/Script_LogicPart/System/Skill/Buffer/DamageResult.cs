/// <summary>
/// 一次技能打击的伤害结果 (由 FightDamage 计算, 伤害修改器 DamageAlter 修改)
/// </summary>
public class DamageResult
{
    public int mAttackerId;
    public bool mIsMiss;
    public bool mIsCritical;
    public bool mIsHeadKill;

    public int mOriginTotalDamage;          // 修改前的伤害
    public int mActualOriginTotalDamage;    // 修改前实际造成的伤害
    public int mTotalDamage;                // 最终的伤害
    public int mExtraDamage;                // 修改器附加的伤害
    /// <summary>
    /// One entry per abnormal state, indexed by the state's value, so the array length is
    /// ABS_MAX_COUNT.
    /// </summary>
    public int[] mAdditionDamages = new int[(int)ABNORMAL_STATE.ABS_MAX_COUNT];    // 各异常状态附加的伤害
    public int mCompensate;                 // 护盾吸收的伤害
    public int mSelfDamage;                 // 反弹给攻击者的伤害
    public int mSelfHpAlter;                // 攻击者恢复的血量

    /// <summary>
    /// 异常状态附加伤害的飘字提示
    /// </summary>
    static public PAOTEXT_HINT DamageHintFromABState(ABNORMAL_STATE state)
    {
        // Maps each abnormal state that has a damage hint to its floating text; electrified uses
        // the shock hint, and every other state gets HINT_NONE.
        switch (state)
        {
            case ABNORMAL_STATE.eABS_Bleed:
                return PAOTEXT_HINT.BLEED;
            case ABNORMAL_STATE.eABS_Frozen:
                return PAOTEXT_HINT.FROZEN;
            case ABNORMAL_STATE.eABS_Dizziness:
                return PAOTEXT_HINT.DIZZINESS;
            case ABNORMAL_STATE.eABS_Burn:
                return PAOTEXT_HINT.BURN;
            case ABNORMAL_STATE.eABS_Electrified:
                return PAOTEXT_HINT.SHOCK;
            case ABNORMAL_STATE.eABS_Weakness:
                return PAOTEXT_HINT.WEAKNESS;
            case ABNORMAL_STATE.eABS_Poison:
                return PAOTEXT_HINT.POISON;
            default:
                return PAOTEXT_HINT.HINT_NONE;
        }
    }
}
