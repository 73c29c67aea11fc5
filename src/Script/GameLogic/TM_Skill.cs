/*
 * A timed event that finishes itself as soon as its wait runs out.
 */
using UnityEngine;
using DataTable;
using Utility;

public class TM_SkillCD : Logic.CEvent
{
    public TM_SkillCD() : base()
    {

    }

    public override void _OnTimeOver()
    {
        Finish();
    }
}
