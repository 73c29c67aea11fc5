/*
 * Stage scene that adds a wave total field and keeps StageScene's UI setup unchanged.
 */
using UnityEngine;


public class DefenceScene : StageScene 
{
    public int mTotalWaves = 0;
    public override void InitUI()
    {
        base.InitUI();
    }
}
