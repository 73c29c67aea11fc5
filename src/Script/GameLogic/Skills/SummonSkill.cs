/*
 * Summons monsters: _DoEvent runs the start stage, and when its wait ends, _OnTimeOver creates
 * DAMAGE_COUNT monsters of config DAMAGE_TYPE_PARAM at level 1 in the owner's camp. Each is placed
 * at a random ground spot within DAMAGE_RANGE of the owner, then the skill applies its finish and
 * ends.
 */
using UnityEngine;
using DataTable;
using Utility;


public class SummonSkill : Skill
{
    /// <summary>
    /// Shared id counter for summoned monsters, starting at 10000; each creation attempt takes the
    /// next value, even when it fails.
    /// </summary>
    static private int msBeginID = 10000;

    public SummonSkill() : base()
    {

    }

    public override bool _DoEvent()
    {
        _StartStage();
        return true;
    }

    override public void _OnTimeOver()
    {
        Vector3 pos = GetOwner().GetPosition();

        int damageCount = (int)GetConfig("DAMAGE_COUNT");
        int damageTypeParam = (int)GetConfig("DAMAGE_TYPE_PARAM");
        float damageRange = (float)GetConfig("DAMAGE_RANGE");
        for (int i = 0; i < damageCount; ++i)
        {
            BaseObject obj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, msBeginID++);
            if (obj != null )
            {
                obj.Init(damageTypeParam, 1);
                obj.SetCamp(GetOwner().GetCamp());
                obj.InitPosition(GameCommon.RandInCircularGround(pos, damageRange));
                obj.Start();
            }
        }

        _ApplyFinish();
        Finish();
    }
}
