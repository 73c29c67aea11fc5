/// <summary>
/// 普通攻击的连招: 当前一击结束时, 玩家在其间又按了攻击 (mbContiueNext) 或按着攻击键 (mbAttackButton) 才接下一击
/// </summary>
public class AttackCombinationSkill : CombinationSkill
{
    public bool mbContiueNext = false;
    public bool mbAttackButton = false;

    public override void InitData()
    {
        base.InitData();
        mbContiueNext = false;
        mbAttackButton = false;
    }

    protected override bool CanNextPart()
    {
        bool bNext = mbContiueNext || mbAttackButton;
        // mbContiueNext is cleared on every check, so one press allows one more part.
        // mbAttackButton is left as it is, so holding the button keeps the chain going.
        mbContiueNext = false;
        return bNext;
    }
}
