/*
 * Shows the result of a skill evolution. Open plays the fade and scale animations, then calls
 * Refresh with the same param. Refresh looks up the skill's id in the skill config table and shows
 * that row's advance name sprite, icon texture and enhancement text.
 */
using UnityEngine;
using Logic;

public class SkillEvolveSuccessWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);


        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        // The heading is set before the param check, so it shows even when Refresh fails.
        SetText("des_text", GameCommon.Translate("获得效果"));

        SingleSkillDatas skillData = param as SingleSkillDatas;
        // A param that is not SingleSkillDatas logs and returns false.
        if (skillData == null) {
            LOG.logError("SingleSKillDatas is null");
            return false;
        }

        DataTable.DataRecord curData = DataCenter.mSkillConfigTable.GetRecord(skillData.mId);
        if (curData != null) {

            SetUISprite("name_icon", (string)curData["ATLAS_SKILL_ADVANCE"],(string)curData["ICON_NAME_SKILL_ADVANCE"], false);

            UITexture irc = GetComponent<UITexture>("icon");
            if (irc != null) {
                irc.mainTexture = GameCommon.LoadTexture((string)curData["ICON_SKILL_ADVANCE"],LOAD_MODE.RESOURCE);
            }

            string txtDes = (string)curData["INF_ENHANCE"];

            SetText("des",txtDes);

        } else {
            // A missing config row is logged, but Refresh still returns true.
            LOG.logError("SkillConfigTable DataRecord is null >>> " + skillData.mId.ToString());
        }
        
        return true;
    }

}
