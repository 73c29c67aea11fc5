/// <summary>
/// Keeps the battle window showing one monster and a predicted hp that drops by each reported hit.
/// A hit on a different monster takes over the display only while mbSpaceOver is true, and the
/// switch clears that flag until _OnTimeOver sets it again. ValidateMonsterHp overwrites the
/// prediction with a given value. If Init was never called, the window is null, only the fields
/// update, and nothing is shown.
/// </summary>
public class CollectAttackedMonstersEvent : Logic.CEvent
{
    GameMonster mCurMonster;
    int mTargetHp;
    BattleWindow mBattleWindow;
    float mSpaceTime = 0.5f;
    /// <summary>
    /// Starts true, so the first hit from any monster can take over the display.
    /// </summary>
    bool mbSpaceOver = true;

    public void Init()
    {
        mBattleWindow = UI.GetWindow("BattleWindow") as BattleWindow;
    }

    public GameMonster GetCurrentMonster()
    {
        return mCurMonster;
    }

    public void SetCurrentMonster(GameMonster monster, bool isInitCurrentHp = true)
    {
        mCurMonster = monster;
        mTargetHp = isInitCurrentHp ? mCurMonster.GetMaxHp() : mCurMonster.GetHp();

        if (mBattleWindow != null)
        {
            mBattleWindow.SetMonsterInfos(mCurMonster);

            if (isInitCurrentHp)
            {
                mBattleWindow.SetMonsterCurHp(mCurMonster.GetMaxHp());
            }
        }
    }

    public void SetAttackMonster(GameMonster monster, int totalDamage)
    {
        if (mCurMonster != null && mCurMonster.mID == monster.mID)
        {
            // The target hp 100 with 30 damage shows 70.
            mTargetHp -= totalDamage;

            if (mBattleWindow != null)
            {
                mBattleWindow.SetMonsterCurHp(mTargetHp);
            }
        }
        else if (mbSpaceOver)
        {
            mCurMonster = monster;

            // A monster with hp 80 hit for 30 shows 50.
            mTargetHp = mCurMonster.GetHp() - totalDamage;

            if (mBattleWindow != null)
            {
                mBattleWindow.SetMonsterInfos(mCurMonster);
                mBattleWindow.SetMonsterCurHp(mTargetHp);
            }

            // Until the flag is reset, hits on other monsters change nothing.
            mbSpaceOver = false;
            WaitTime(mSpaceTime);
        }
    }

    public void ValidateMonsterHp(GameMonster monster, int nowHp)
    {
        if (mCurMonster != null && monster.mID == mCurMonster.mID)
        {
            mTargetHp = nowHp;

            if (mBattleWindow != null)
            {
                mBattleWindow.SetMonsterCurHp(mTargetHp);
            }
        }
    }

    public override void _OnTimeOver()
    {
        mbSpaceOver = true;
    }
}
