/*
 * Lets the player pick a guild icon from a scrolling grid and submit it. Refresh builds the icon
 * list and fills each wrap-content row with four icon cells, storing each icon number in its
 * button data. An icon click updates mCurIconIndex and moves the highlight through ShowSelectObj.
 * The OK handler sends CS_ModifyGuild and, when the response arrives, saves the choice locally,
 * tells an open MyGuildBaseInfoWindow and closes this window after a scale tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class GuildSelectIconWindow : tWindow
{
    /// <summary>
    /// Icon number currently chosen. OnOpen seeds it from the guild's saved icon, and the OK
    /// handler compares it against that saved icon.
    /// </summary>
    private int       mCurIconIndex;
    /// <summary>
    /// Cell whose select_bg is showing, kept so that ShowSelectObj can hide it when the highlight
    /// moves.
    /// </summary>
    private GameObject  mSelectObj;

    public GuildSelectIconWindow()
    {
    }

    public override void Init()
    {
        // Routes the icon and OK button events to the public handlers below, which are named by
        // string.
        EventCenter.StaticRegister("Button_guild_select_icon_button", new WindowEventFactory(this, "GuildSelectIconButton"));
        EventCenter.StaticRegister("Button_guild_select_icon_ok_button", new WindowEventFactory(this, "GuildSelectIconOKButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        mCurIconIndex = CharacterGameData.Self.mRoleGuildData.mIconIndex;

        Refresh(null);
    }

    public override void OnClose()
    {
        // Drops the cell reference so that a later opening does not try to hide the highlight on a
        // stale cell.
        mCurIconIndex   = 0;
        mSelectObj  = null;
    }

    public override bool Refresh(object param)
    {
        SetAllLabels(GetSub("guild_select_icon_ok_button"), GameCommon.Translate("确定"));
        SetAllLabels(GetSub("guild_select_icon_cancel_button"), GameCommon.Translate("取消"));

        // Icons 1 to 3 are always listed, even without the atlas. The loop below skips them so
        // they are not added twice.
        List<int>   iconList = new List<int> { 1, 2, 3 };

        // 有多少个限量的图标
        UIAtlas  atlas = GameCommon.LoadUIAtlas("GuildIconAtlas");
        if (atlas != null)
        {
            int picCount = 50;
            // Tests the numbers 1 to 49 against the atlas sprite names in ascending order. For
            // example, a sprite named "7" adds icon 7.
            for ( int i = 1; i < picCount; ++i)
            {
                if (iconList.Contains(i))
                {
                    continue;
                }
                foreach ( UISpriteData data in atlas.spriteList)
                {
                    if (data.name == i.ToString())
                    {
                        iconList.Add(i);
                        break;
                    }

                }
            }
        }

        // Four icons per row, with at least three rows. For example, 10 icons gives ceil(2.5) = 3
        // rows and 14 icons gives 4 rows.
        int rowCount    = Mathf.CeilToInt(iconList.Count / 4.0f);
        int maxRowCount = Mathf.Max(3, rowCount);

        UIWrapContent w_c   = GetComponent<UIWrapContent>("wrap_content");

        w_c.cullContent     = false;
        // Row r uses real index -r, so the range runs from -(maxRowCount-1) to 0. For example,
        // with 4 rows minIndex is -3.
        w_c.minIndex        = -(maxRowCount - 1);
        w_c.maxIndex        = 0;
        w_c.onInitializeItem = (GameObject go, int wrapIndex, int realIndex) =>
            {
                if (-realIndex >= 0 && -realIndex < maxRowCount)
                {
                    go.SetActiveBetter(true);
                    int iconsPerRow = 4;

                    UIGrid u_g      = GameCommon.FindComponent<UIGrid>(go, "bag_grid");
                    u_g.MaxCount    = iconsPerRow;
                    List<Transform>     child           = u_g.GetChildList();

                    for (int i = 0 ; i < iconsPerRow; ++i)
                    {
                        GameObject  node            = child[i].gameObject;
                        // For example, row 2, slot 1 maps to list index 1 + 2*4 = 9.
                        int         index           = i + (-realIndex) * iconsPerRow;

                        // Slots past the end of the list, including those in padding rows, hide
                        // their button.
                        bool        hasData         = (index < iconList.Count);

                        GameObject  BUTTON          = GameCommon.FindObject(node, "guild_select_icon_button");
                        BUTTON.SetActiveBetter(hasData);

                        if (hasData)
                        {
                            int     data    = iconList[index];
                            // Cells are reused as rows wrap, so the highlight is cleared first and
                            // reapplied only for the current icon.
                            GameCommon.SetUIVisiable(node, false, "select_bg");

                            bool    isCur   = (data == mCurIconIndex);
                            if (isCur)
                            {
                                ShowSelectObj(node);
                            }
                                    
                            GameCommon.SetUISprite(node, "guild_icon", data.ToString());

                            NiceData    button_data = GameCommon.GetButtonData(BUTTON);
                            // GuildSelectIconButton reads this value back when the icon is
                            // clicked.
                            button_data.set("ICON_INDEX", data);
                        }
                    }
                }
                else
                {
                    go.SetActiveBetter(false);
                }
            };
        w_c.SortAlphabetically();

        UIScrollView s_v = NGUITools.FindInParents<UIScrollView>(w_c.transform);

        
        if (s_v != null)
        {
            // Returns the scroll view to its start after the content is reconfigured.
            s_v.ResetPosition();
        }

        return true;
    }


    /// <summary>
    /// Moves the select_bg highlight from the previous cell to obj. A null obj only hides the
    /// current highlight.
    /// </summary>
    void ShowSelectObj(GameObject obj)
    {
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, false, "select_bg");
        }

        if (obj != null)
        {
            mSelectObj = obj;
            GameCommon.SetUIVisiable(mSelectObj, true, "select_bg");
        }
    }

    public void GuildSelectIconButton(NiceData data)
    {
        int icon = (int)data.get("ICON_INDEX");

        // Clicking the icon that is already selected changes nothing.
        if (mCurIconIndex == icon)
        {
            return;
        }

        mCurIconIndex  = icon;

        // The highlight goes on the object stored under BUTTON. If there is none, the selection
        // still changes but no highlight is shown.
        GameObject  BUTTON  = data.getObject("BUTTON") as GameObject;
        if (BUTTON != null)
        {
            ShowSelectObj(BUTTON);
        }
    }

    //点击确定按钮
    public void GuildSelectIconOKButton( NiceData data )
    {
        // Refuses to submit the icon that is already saved.
        if (mCurIconIndex == CharacterGameData.Self.mRoleGuildData.mIconIndex)
        {
            UI.ShowTopMessage(GameCommon.Translate("请选择新的公会图标"));
            return;
        }

        tNetEvent evt = Net.StartEvent("CS_ModifyGuild") as tNetEvent;
        evt.set("ICON", mCurIconIndex);
        evt.mOnResponseCallBack = delegate(tEvent sender, tEvent resp)
            {
                // Local guild data changes only once the server responds.
                CharacterGameData.Self.mRoleGuildData.mIconIndex = mCurIconIndex;
                UI.ShowTopMessage(GameCommon.Translate("修改成功"));

                MyGuildBaseInfoWindow   window  = UI.GetWindow("MyGuildBaseInfoWindow") as MyGuildBaseInfoWindow;
                if (window != null && window.IsOpen())
                {
                    window.ChangeGuildIconSuccess();
                }

                // The window closes only after the scale-out tween finishes.
                PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(delegate()
                    {
                        Close();
                    }));
            };
        evt.Start();

    }

}
