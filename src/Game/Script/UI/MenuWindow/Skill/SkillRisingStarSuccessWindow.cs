/*
 * Compares a skill before and after rising a star. old_info shows the previous icon, one star
 * fewer and the previous damage text. now_info shows the current icon, stars and damage text. Both
 * texts come from SkillNumberical at levels offset by the skill's coefficients.
 */
using UnityEngine;
using System;
using Logic;

public class SkillRisingStarSuccessWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenScaleAnim(mWinPrefabName);
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        SingleSkillDatas skillData = param as SingleSkillDatas;
        if (skillData == null)
        {
            LOG.logError("SingleSKillDatas is null");
            return false;
        }

        float fHurt = 0f,fCrit = 0f;
        // The old figures use the level below mLevel, shifted by GetBeforeCoefficent.
        int curLevel = skillData.mLevel - 1 + skillData.GetBeforeCoefficent();
        skillData.SkillNumberical(curLevel, ref fHurt, ref fCrit);
        bool bFlag = !(fHurt == 0f);
        // When hurt is zero, the flat part is left out and only the crit percent shows. With hurt
        // 120.7 and crit 15.3, the text starts "120+15%", because the int casts truncate.
        string strHurt = bFlag ? String.Format("{0}+",(int)fHurt) : string.Empty;
        string strFinal = string.Format(GameCommon.Translate("{0}{1}%[-]角色攻击"), strHurt, (int)fCrit);

        GameObject oldObj = GetSub("old_info");
        GameCommon.SetUISprite(oldObj, "beford_icon", "SkillAtlas", skillData.GetIcon(skillData.mLevel - 1));
        UIGrid gridComponenet = GameCommon.FindComponent<UIGrid>(oldObj, "star_grid");
        // Clamped at 0, so a skill with no stars does not give -1.
        gridComponenet.MaxCount = Mathf.Max(0, skillData.GetStarLevel() - 1);
        GameCommon.SetUIText(oldObj, "des", strFinal);

        // Both outputs are reset so the second computation starts from zero, as the first did.
        fHurt = 0f;
        fCrit = 0f;
        curLevel = skillData.mLevel + skillData.GetCoefficent();
        skillData.SkillNumberical(curLevel, ref fHurt, ref fCrit);

        string strColor = GameCommon.GetStrColorByRGB(90, 205, 85);
        bFlag = !(fHurt == 0f);
        // The green color code goes in before the "+", so the new figure is colored up to the
        // template's [-]. With zero hurt, only the color code is kept.
        strHurt = bFlag ? String.Format("{0}{1}+", (int)fHurt, strColor) : strColor;
        strFinal = string.Format(GameCommon.Translate("{0}{1}%[-]角色攻击"), strHurt, (int)fCrit);

        GameObject nowObj = GetSub("now_info");
        GameCommon.SetUISprite(nowObj, "icon", "SkillAtlas", skillData.GetIcon());
        gridComponenet = GameCommon.FindComponent<UIGrid>(nowObj, "star_grid");
        gridComponenet.MaxCount = skillData.GetStarLevel(); 
        GameCommon.SetUIText(nowObj, "des", strFinal);

        return true;
    }

}
