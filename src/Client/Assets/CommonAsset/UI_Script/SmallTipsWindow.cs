/*
 * Small tooltip popup for one resource. The int parameter is the resource type and the window's
 * INDEX value is the id. Items and equipment read their config rows for intro text, a quality
 * frame and a coloured detail line; any other type reads only its intro from the resource config.
 * Refresh then stacks the icon, an optional description and the intro text downward from the
 * icon's position and sizes center_background to that height. It then places the background beside
 * the current touch, left or right by screen half, and raises it if it would run past the bottom
 * edge.
 */
using UnityEngine;
using Logic;
/// <summary>
/// 小Tips弹出窗口
/// </summary>
public class SmallTipsWindow : tWindow
{
    public SmallTipsWindow()
    {
    }

    public override void Open(object param)
    {
        base.Open(param);
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        int iType = 1;
        int iIndex = 1;
        // A parameter that is not an int makes Refresh return false before anything is drawn.
        if (param.GetType() == typeof(int))
        {
            iType = (int)param;
        }
        else
        {
            return false;
        }
        // The id is read from a value set on the window, not from param, so INDEX has to be set on
        // the window before it opens.
        iIndex = (int)get("INDEX");

        RESOURCE_TYPE type = (RESOURCE_TYPE)iType;
        string desText = string.Empty;
        bool isNeedShowFrame = false;
        int quality = 1;
        bool isNeedShowTexture = false;
        string detailText = string.Empty;
        bool isNeedShowDes = false;
        string desTextDes = string.Empty;
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_ITEM:
                DataTable.DataRecord rec = DataCenter.mItemConfig.GetRecord(iIndex);
                if (rec != null)
                {
                    desText = (string)rec["INTRO"];
                    isNeedShowFrame = true;
                    quality = (int)rec["QUALITY"];
                    int type2 = (int)rec["TYPE"];
                    if (type2 == 10)//碎片
                    {
                        isNeedShowTexture = true;
                        // Detail text starts with a colour prefix string and has the text appended
                        // after it.
                        detailText = GameCommon.GetStrColorByRGB(200, 175, 220);
                        // Shows how many the player owns against the count needed in the first
                        // equip composition row whose ITEM_INDEX matches. If no row matches, 1000
                        // stays as the shown need. E.g. owning 12 with a row needing 30 shows 12 /
                        // 30.
                        int curNum = CharacterGameData.Self.mRoleItemData.GetItemCountByID(iIndex);
                        int needNum = 1000;
                        foreach (DataTable.DataRecord item in DataCenter.mEquipComposition.GetAllRecord().Values)
                        {
                            int needIndex = (int)item["ITEM_INDEX"];
                            if (needIndex == iIndex)
                            {
                                needNum = (int)item["ITEM_NUM"];
                                break;
                            }
                        }
                        detailText += string.Format("{0} / {1}", curNum, needNum);
                    }
                    else
                    {
                        detailText = GameCommon.GetStrColorByRGB(250, 230, 65);
                        detailText += (string)rec["DES_TYPE"];
                        isNeedShowDes = true;
                        int level = (int)rec["LEVEL"];
                        if (level < 1)
                        {
                            level = 1;
                        }
                    }
                }
                else
                {
                    LOG.logError("ItemConfig DataRecord is null >>> " + iIndex.ToString());
                }
                break;
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                DataTable.DataRecord record = DataCenter.mEquipConfig.GetRecord(iIndex);
                if (record != null)
                {
                    desText = (string)record["INTRO"];
                    isNeedShowFrame = true;
                    quality = (int)record["QUALITY"];
                    // Fashion equipment shows a gender line. When its GROUPID is non-zero and the
                    // group has a non-empty name, that name is shown as the description line.
                    bool isFashion = (bool)record["IS_FASHION"];
                    detailText = GameCommon.GetStrColorByRGB(200, 175, 220);
                    if (isFashion)
                    {
                        int gender = (int)record["GENDER"];
                        detailText += string.Format(GameCommon.Translate("性别: {0}"), UICommon.GetGenderByType(gender));
                        int groupID = (int)record["GROUPID"];
                        if (groupID != 0)
                        {
                            desTextDes = GameCommon.GetStrColorByRGB(250, 230, 65);
                            desTextDes = (string)DataCenter.mEquipGroup.GetData(groupID, "NAME");
                            if (!string.IsNullOrEmpty(desTextDes))
                            {
                                isNeedShowDes = true;
                            }
                        }
                    }
                    else
                    {
                        // Other equipment shows QUALITY_LEVEL, raised to at least 1, so a stored 0
                        // is shown as 1.
                        int level = (int)record["QUALITY_LEVEL"];
                        if (level < 1)
                        {
                            level = 1;
                        }
                        detailText += string.Format(GameCommon.Translate("品质: {0}"), level);
                    }
                }
                else
                {
                    LOG.logError("EquipRecord DataRecord is null >>> " + iIndex.ToString());
                }
                break;
            default:
                // Other resource types set only the intro, so the icon and description are hidden
                // and just the intro text is laid out.
                desText = (string)DataCenter.mResourceConfig.GetData(iType, "INTRO");
                break;
        }
        // fStartPosY walks downward from the icon's y; each shown block subtracts its scaled
        // height plus this 5-unit gap.
        float fSpaceHeight = 5;
        float fStartPosY = 0;

        GameObject icon = GetSub("icon");
        fStartPosY = icon.transform.localPosition.y;

        SetVisible(isNeedShowFrame, "icon");
        if (isNeedShowFrame)
        {
            UICommon.SetResSprite(icon, iType, iIndex);
            UICommon.SetResName(GetComponent<UILabel>("name"), type, iIndex);
            UICommon.SetResFrameSpriteWithQuality(mGameObjUI, "frame_icon", quality, isNeedShowTexture);
            SetText("info", detailText);
            // E.g. icon at y -20 with height 80 and scale 1 gives -20 - 80 - 5 = -105.
            fStartPosY -= icon.GetComponent<UISprite>().height * icon.transform.localScale.y;
            fStartPosY -= fSpaceHeight;
        }

        UILabel desLabel = GetComponent<UILabel>("des");
        if (desLabel != null)
        {
            desLabel.gameObject.SetActiveBetter(isNeedShowDes);
            if (isNeedShowDes)
            {
                desLabel.text = desTextDes;
                fStartPosY -= desLabel.height * desLabel.transform.localScale.y;
                fStartPosY -= fSpaceHeight;
            }
        }

        UILabel textDesLabel = GetComponent<UILabel>("des_text");
        if (textDesLabel != null)
        {
            textDesLabel.text = desText;
            Vector3 vPos = textDesLabel.gameObject.transform.localPosition;
            textDesLabel.gameObject.transform.localPosition = new Vector3(vPos.x, fStartPosY, 0);
            fStartPosY -= textDesLabel.height * textDesLabel.gameObject.transform.localScale.y;
            // The intro label's line spacing is added back after subtracting its height.
            fStartPosY += textDesLabel.effectiveSpacingY;
        }
        // Leaves a bottom margin as deep as the icon's offset from the origin; e.g. icon at -20
        // and a running value of -200 give -220, so the background becomes 220 high.
        fStartPosY -= Mathf.Abs(icon.transform.localPosition.y);

        UISprite bg = GetComponent<UISprite>("center_background");
        bg.height = (int)Mathf.Abs(fStartPosY);

        
        // Touch position in viewport terms, 0 to 1 on each axis.
        Vector2 vTouchPos = UICamera.mainCamera.ScreenToViewportPoint(UICamera.currentTouch.pos);
        Vector2 vScreenSize = NGUITools.screenSize;
        float fRate = vScreenSize.x / vScreenSize.y;

        // With no UI root, Refresh returns false after the background is sized but before it is
        // positioned.
        if(MainStart.msUIRoot == null)
            return false;

        float wightHeight = MainStart.msUIRoot.activeHeight;
        float wightWeidth = MainStart.msUIRoot.activeHeight * fRate;

        // Converts to UI units centred on zero, using the root's active height and that height
        // times the aspect ratio as width. E.g. height 640 and aspect 1.5 give width 960, and a
        // touch at (0.75, 0.5) maps to (240, 0).
        Vector3 vUseTouchPos = new Vector3(wightWeidth * (vTouchPos.x - 0.5f), wightHeight * (vTouchPos.y - 0.5f), 0);
        Vector3 vToPos = vUseTouchPos;
        float fOffsetPosX = 10;
        // On the right half the panel goes left of the touch by its width plus 10, otherwise 10 to
        // the right; continuing the example with a width of 300, x = 240 - 300 - 10 = -70.
        if (vTouchPos.x >= 0.5f)
        {           
            vToPos.x = vUseTouchPos.x - bg.width - fOffsetPosX;
        }
        else
        {
            vToPos.x = vUseTouchPos.x + fOffsetPosX;
        }
        // If the panel's bottom would fall below the lower edge, y is raised so the bottom sits on
        // it. E.g. touch y -250, height 220 and half-height 320 give -470 < -320, so y = -320 +
        // 220 = -100.
        if (vUseTouchPos.y - Mathf.Abs(fStartPosY) < -0.5f * wightHeight)
        {
            vToPos.y = -0.5f * wightHeight + Mathf.Abs(fStartPosY);
        }
        bg.gameObject.transform.localPosition = vToPos;
        return true;
    }
}
