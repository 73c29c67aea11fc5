/*
 * Shows a pet's icon, name, stars and skills in a tips panel placed next to the current touch
 * point. Open accepts only a PetData param and passes it to Refresh. Refresh fills the widgets and
 * then positions the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;
using DataTable;

public class PetTipsWindow : tWindow
{
    public PetTipsWindow()
    {
    }
    public override void Open(object param)
    {
        // Any param that is not a PetData leaves the window unopened.
        if (param.GetType() != typeof(PetData))
        {
            return;
        }
	    base.Open(param);
	    PlayTweenAlphaAnim("black_background", true, null, null);
	    PlayTweenScaleAnim(mWinPrefabName, true, null, null);
	    Refresh(param);
    }
    public override bool Refresh(object param)
    {
        PetData petData = param as PetData;

        UICommon.SetResSprite(mGameObjUI, "icon", RESOURCE_TYPE.RESOURCE_PET, petData.mEvolveIndex);
        UICommon.SetResFrameSprite(mGameObjUI, "frame_icon", RESOURCE_TYPE.RESOURCE_PET, petData.mIndex);
        GameCommon.SetUIText(mGameObjUI, "pet_level", string.Format("Lv.{0}", petData.mLevel));

        UILabel petNameLabel = GameCommon.FindComponent<UILabel>(mGameObjUI, "pet_name");
        DataRecord evoleRecord = petData.GetPetEvolveRecord();
        int iQuality = (int)evoleRecord["QUALITY"];
        int iQualityLevel = (int)evoleRecord["QUALITY_LEVEL"];
        string name =petData.mName;
        // The name gets a "+N" suffix where N is QUALITY_LEVEL minus 1. A level of 3 gives " +2",
        // and a level of 1 adds nothing.
        if (iQualityLevel - 1 > 0)
        {
            name += string.Format(" +{0}", iQualityLevel - 1);
        }
        UICommon.SetLabelWithQuality(petNameLabel, name, iQuality);

        //星级
        UIGrid starGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "star_grid");
        starGrid.MaxCount = petData.mStar;

        //技能
        UIGrid skillGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "skill_grid");
        int iSkillCount = petData.mSkillList.Count;
        skillGrid.MaxCount = iSkillCount;
        List<Transform> skillObjList = skillGrid.GetChildList();
        // The grid is sized to the skill count first, so its child list has one entry per skill.
        // The level list is indexed in step with the skill list.
        for (int i = 0; i < iSkillCount; i++)
        {
            GameObject skillUIObj = skillObjList[i].gameObject;
            int iSkillLevel = petData.mSkillLevelLsit[i];
            int iSkillIndex = petData.mSkillList[i];
            DataRecord skillRd = DataCenter.mGeniusConfig.GetRecord(iSkillIndex);
            if (skillRd == null)
            {
                LOG.logError("GeniusConfig DataRecord is null >>> " + iSkillIndex.ToString());
                continue;
            }
            UISprite skillIconSprite = GameCommon.FindComponent<UISprite>(skillUIObj, "icon");
            GameCommon.SetSprite(skillIconSprite.gameObject, (string)skillRd["SKILL_ATLAS_NAME"],
                (string)skillRd["SKILL_SPRITE_NAME"], false);
            // A skill at level 0 or below is grayed out and its level label is hidden.
            UICommon.SetUISpriteGrayState(skillIconSprite, iSkillLevel <= 0);

            GameCommon.SetUIText(skillUIObj, "level_label", "Lv." + iSkillLevel.ToString());
            GameCommon.SetUIVisiable(skillUIObj, iSkillLevel > 0, "level_label");
        }

        // The touch point is turned into UI coordinates centred on the origin. With an active
        // height of 640 on a 1136x640 screen, the width is 1136, and a touch at viewport (0.75,
        // 0.5) maps to (284, 0).
        Vector2 mousePos = UICamera.mainCamera.ScreenToViewportPoint(UICamera.currentTouch.pos);
        //根据比例计算当前虚拟的UIpos
        Vector2 activeResolution = NGUITools.screenSize;
        float ratio = activeResolution.x / activeResolution.y;
        if (MainStart.msUIRoot == null)
            return false;
        float realHeight = MainStart.msUIRoot.activeHeight;
        float realWidth = MainStart.msUIRoot.activeHeight * ratio;
        
        Vector3 currentPos = new Vector3(realWidth * (mousePos.x - 0.5f), realHeight * (mousePos.y - 0.5f), 0);

        UISprite backSprite = GameCommon.FindComponent<UISprite>(mGameObjUI, "background");
        Vector3 destPos = currentPos;
        float offx = 10;
        // The panel opens on the side of the touch that faces the screen centre, with a 10 unit
        // horizontal gap. A touch at x of 0.5 or more places the panel to its left, and a touch at
        // y of 0.5 or more places it below.
        if (mousePos.x >= 0.5f)
        {
            destPos.x = currentPos.x - backSprite.width / 2f - offx;
        }
        else
        {
            destPos.x = currentPos.x + backSprite.width / 2f+offx;
        }
        if (mousePos.y >= 0.5f)
        {
            destPos.y = currentPos.y - backSprite.height / 2f;
        }
        else
        {
            destPos.y = currentPos.y + backSprite.height / 2f;
        }
        mGameObjUI.transform.localPosition = destPos;  
        return true;
    }
}
