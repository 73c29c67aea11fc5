/*
 * Lets the player pick gems from the bag grid and decompose them into gem forge points. Selection
 * happens one gem per click, all at once, or is undone one at a time with a reduce button. Each
 * icon and reduce button carries NiceData (DATA, SELECT_COUNT, TYPE, INDEX) that the click
 * handlers read and keep in step. mSelecteGemData keeps one entry per selected gem id, and
 * mSelectForgePoint is rebuilt from it through the gem config's DECOMPOSE column.
 * DecomposeOkButton sends the list as CS_GemDecomposeOnly; on success the response adds the points
 * and calls GemDecomposeResult, which clears the selection and redraws the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataTable;
using Logic;

/// <summary>
/// Response handler for a decompose request. On success it adds ADD_POINT to the player's forge
/// points and forwards the response to GemDescomposeWindow.GemDecomposeResult; on failure it shows
/// the error code.
/// </summary>
internal class CS_GemDecomposeOnly : tNetEvent
{
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result =	(ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // Read from this event, where DecomposeOkButton stored the client-computed total, not
            // from the response.
            int addPoint = (int)get("ADD_POINT");
            CharacterGameData.Self.mRoleBaseData.mForgePoint += addPoint;
            UI.RunActive("GemDescomposeWindow", "GemDecomposeResult", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

public class GemDescomposeWindow : tWindow {

    /// <summary>
    /// One entry per selected gem id, with mNum holding how many of that gem are selected.
    /// </summary>
    private List<ItemData> mSelecteGemData = new List<ItemData>();
    /// <summary>
    /// Forge points the current selection would give; SetSelectForgePoint rebuilds it.
    /// </summary>
    private int mSelectForgePoint = 0;
    private UILabel mForgePointNumLabel = null;
    /// <summary>
    /// Run on every successful decompose result, even if the window has closed; OnClose clears it.
    /// </summary>
    public Action mDescomposeCallBack = null;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_decompose_ok_button", new WindowEventFactory(this, "DecomposeOkButton"));
        EventCenter.StaticRegister("Button_gem_select_all_button", new WindowEventFactory(this, "GemSelectAllButton"));
        EventCenter.StaticRegister("Button_descompose_gem_icon_button", new WindowEventFactory(this, "DescomposeGemIconButton"));
        EventCenter.StaticRegister("Button_reduce_gem_count_button", new WindowEventFactory(this, "ReduceGemCountButton"));
        Net.Register("CS_GemDecomposeOnly", new DefineFactory<CS_GemDecomposeOnly>());
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
               
        VisibleEffect(false);

        Refresh(null);
    }

    public override void OnClose()
    {
        mSelectForgePoint = 0;
        mForgePointNumLabel = null;
        mSelecteGemData.Clear();
        mDescomposeCallBack = null;
    }

    /// <summary>
    /// InitInfo sets mSelectForgePoint to 0 before SetForgePointNum draws it, so this order
    /// matters.
    /// </summary>
    public override bool Refresh(object param)
    {       
        GetComponent<UIScrollView>("scroll_view").ResetPosition();
        InitInfo();       
        SetForgePointNum();
        SetAllGemInfos();
        EffectiveUpgratedOkButton(true);
        return true;
    }

    void InitInfo()
    {  
        mSelectForgePoint = 0;
        // Cached so that SetForgePointNum can update the label without looking it up again.
        mForgePointNumLabel = GetComponent<UILabel>("forge_point_num");
        SetAllLabels(GetSub("decompose_ok_button"), GameCommon.Translate("确定"));
        SetAllLabels(GetSub("gem_select_all_button"), GameCommon.Translate("一键全选"));       
        SetText("gem_descompose_text", GameCommon.Translate("宝石锻造值"));
        UICommon.SetResSprite(mGameObjUI, "forge_point_icon", RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT, 0);
    }

    void SetForgePointNum()
    {
        if (mForgePointNumLabel != null)
        {              
            string whiteColor = GameCommon.GetStrColorByRGB(255, 225, 30);
            string greenColor = GameCommon.GetStrColorByRGB(80, 205, 255);            
            var ownForgePoint = CharacterGameData.Self.mRoleBaseData.mForgePoint;           
            // "[-]" ends the first colour before the second starts, e.g. owning 500 with 120
            // selected draws 500 followed by +120 in the second colour; with nothing selected only
            // the owned value appears.
            string surplusColor = mSelectForgePoint > 0 ? string.Format("[-]{0}+{1}", greenColor, mSelectForgePoint) : string.Empty;
            mForgePointNumLabel.text = string.Format("{0}{1}{2}", whiteColor, ownForgePoint, surplusColor);
        }
    }

    void SetAllGemInfos(bool bSelectAll = false)
    {        
        var gemData = CharacterGameData.Self.mRoleItemData.GetGemData();
        // The grid always has at least 16 cells, e.g. 5 gems give 16 cells with 11 empty, while 20
        // gems give 20.
        int maxIconCount = Math.Max(gemData.Count, 16);
        var grid = GetComponent<UIGrid>("bag_grid");
        grid.MaxCount = maxIconCount;
        var childTransList = grid.GetChildList();
        for (int i = 0; i < maxIconCount; i++)
        {
            var gameObj = childTransList[i].gameObject;
            var iconButton = GameCommon.FindObject(gameObj, "descompose_gem_icon_button");
            var bValid = i < gemData.Count;
            iconButton.SetActiveBetter(bValid);
            if (bValid)
            {
                // The reduce button is shown only after select-all, because otherwise every cell
                // starts with nothing selected.
                GameCommon.SetUIVisiable(gameObj, "reduce_gem_count_button", bSelectAll);

                var itemData = gemData[i];
                var index = itemData.mIndex;

                var record = DataCenter.mItemConfig.GetRecord(index);
                if (record == null)
                {
                    LOG.logError("ItemConfig DataRecord is null >>> " + index);
                    // A missing item row stops the loop, so later cells are left as they were.
                    break;
                }
                int quality = (int)record["QUALITY"];
                string name = (string)record["NAME"];
                UICommon.SetResSprite(iconButton, 5, index);
                UICommon.SetResFrameSpriteWithQuality(iconButton, "frame_icon", quality);
                UICommon.SetLabelWithQuality(iconButton, "name", name, quality);                
                // The label shows how many of the gem are not selected: all of them normally, 0
                // after select-all.
                GameCommon.SetUIText(gameObj, "count", bSelectAll ? "0" : itemData.mNum.ToString());

                var iconData = gemData[i];
                NiceData btnData = GameCommon.GetButtonData(iconButton);
                btnData.set("DATA", iconData);
                // Icon and reduce button get the same SELECT_COUNT, and the click handlers keep
                // the two equal.
                btnData.set("SELECT_COUNT", bSelectAll ? itemData.mNum : 0);
                btnData.set("TYPE", 5);
                btnData.set("INDEX", index);

                NiceData reduceData = GameCommon.GetButtonData(gameObj, "reduce_gem_count_button");
                reduceData.set("DATA", gemData[i]);
                reduceData.set("SELECT_COUNT", bSelectAll ? itemData.mNum : 0);
                reduceData.set("TYPE", 5);
                reduceData.set("INDEX", index);               
            }
        }
    }

    /// <summary>
    /// Adding merges into an existing entry or creates one holding gemCount. Removing lowers the
    /// count and drops the entry at exactly zero; an id that is not selected is ignored.
    /// </summary>
    void AddOrRemoveSelectGemData(int gemID, int gemCount, bool bAdd)
    {
        if (bAdd)
        {
            foreach (var item in mSelecteGemData)
            {
                if (item.mIndex == gemID)
                {
                    item.mNum += gemCount;
                    return;
                }
            }
            var gemData = CharacterGameData.Self.mRoleItemData.InitItemData(gemID);
            gemData.mNum = gemCount;
            mSelecteGemData.Add(gemData);                       
        }
        else
        {
            foreach (var item in mSelecteGemData)
            {
                if (item.mIndex == gemID)
                {
                    item.mNum -= gemCount;
                    if (item.mNum == 0)
                    {
                        // Returning right after Remove keeps the foreach from continuing over the
                        // list it just changed.
                        mSelecteGemData.Remove(item);
                    }
                    return;
                }
            }
        }
    }

    bool bHaveSelectGems()
    {
        foreach (var item in mSelecteGemData)
        {
            if (item.mNum > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Total is the sum of DECOMPOSE times count, e.g. 3 gems at 10 plus 2 at 25 gives 80.
    /// </summary>
    void SetSelectForgePoint()
    {
        mSelectForgePoint = 0;
        foreach (var item in mSelecteGemData)
        {
            int forgePoint = (int)DataCenter.mGemConfig.GetData(item.mIndex, "DECOMPOSE");
            forgePoint = forgePoint * item.mNum;
            mSelectForgePoint += forgePoint;
        }
    }

    /// <summary>
    /// Turns off the button's event component so clicks are ignored while a request is pending;
    /// Refresh and GemDecomposeResult turn it back on.
    /// </summary>
    void EffectiveUpgratedOkButton(bool bEffective)
    {
        GetComponent<UIButtonEvent>("decompose_ok_button").enabled = bEffective;
    }

    public void GemDecomposeResult(object param)
    {
        // The callback runs before the IsOpen check, so its owner is told about the decompose even
        // if this window has closed.
        if (mDescomposeCallBack != null)
        {
            mDescomposeCallBack();
        }

        if (!IsOpen())
        {
            return;
        }

        this.StartCoroutine(GemDecomposeSuccessEffect());
        // Shows mSelectForgePoint before it is reset below, so this line must stay ahead of the
        // reset.
        UI.ShowTopMessage(string.Format(GameCommon.Translate("获得 {0} 锻造点"), mSelectForgePoint));

        SetAllGemInfos();
        EffectiveUpgratedOkButton(true);
        mSelecteGemData.Clear();
        mSelectForgePoint = 0;
        SetForgePointNum();
    }

    /// <summary>
    /// Shows effect_1036 for one second, then returns to effect_1035.
    /// </summary>
    IEnumerator GemDecomposeSuccessEffect()
    {
        VisibleEffect(true);
        yield return new WaitForSeconds(1);
        VisibleEffect();
    }

    /// <summary>
    /// Exactly one of the two effects is visible at a time.
    /// </summary>
    void VisibleEffect(bool decomposed = false)
    {
        SetVisible("effect_1035", !decomposed);
        SetVisible("effect_1036", decomposed);
    }

    #region button

    public void DecomposeOkButton(NiceData data)
    {
        if (bHaveSelectGems())
        {
            EffectiveUpgratedOkButton(false);
            DataBuffer db = new DataBuffer(64);
            // Buffer layout: the number of entries, then an index and a count for each entry, e.g.
            // two gem kinds write 5 ints.
            db.write(mSelecteGemData.Count);
            foreach (var item in mSelecteGemData)
            {
                db.write(item.mIndex);
                db.write(item.mNum);
            }
            var evt = Net.StartEvent("CS_GemDecomposeOnly");
            evt.set("GEM_LIST", db);
            // The client-computed total goes with the request and is what the response handler
            // adds to the player.
            evt.set("ADD_POINT", mSelectForgePoint);
            evt.Start();
        }
        else
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_NEED_SELECT_GEM_FOR_DECOMPOSE);
        }
    }

    /// <summary>
    /// Replaces any earlier selection with one entry per bag gem at its full count, then updates
    /// the total, the label and every cell.
    /// </summary>
    public void GemSelectAllButton(NiceData data)
    {        
        var gemData = CharacterGameData.Self.mRoleItemData.GetGemData();
        mSelecteGemData.Clear();
        foreach (var item in gemData)
        {
            var gemData2 = CharacterGameData.Self.mRoleItemData.InitItemData(item.mIndex);
            gemData2.mNum = item.mNum;
            mSelecteGemData.Add(gemData2); 
        }

        SetSelectForgePoint();     
        SetForgePointNum();
        SetAllGemInfos(true);
    }

    public void DescomposeGemIconButton(NiceData data)
    {
        var itemData = data.getObject("DATA") as ItemData;
        GameObject button = data.getObject("BUTTON") as GameObject;
        int selectCount = (int)data.getObject("SELECT_COUNT");

        // A click adds one gem only if some remain unselected, e.g. 3 owned with 3 selected does
        // nothing.
        if (itemData.mNum - selectCount > 0)
        {
            AddOrRemoveSelectGemData(itemData.mIndex, 1, true);
            SetSelectForgePoint();
            SetForgePointNum();

            selectCount++;
            button.GetComponent<UIButtonEvent>().mData.set("SELECT_COUNT", selectCount);
            // The count label shows the remaining unselected gems after this click.
            GameCommon.SetUIText(button, "count", (itemData.mNum - selectCount).ToString());
            GameCommon.SetUIVisiable(button, "reduce_gem_count_button", true);
            GameCommon.GetButtonData(button, "reduce_gem_count_button").set("SELECT_COUNT", selectCount);
        }
    }

    /// <summary>
    /// Removes one gem from the selection. The reduce button's parent is the icon button, so both
    /// buttons' SELECT_COUNT and the parent's count label are updated, and the reduce button hides
    /// when the count reaches 0.
    /// </summary>
    public void ReduceGemCountButton(NiceData data)
    {
        var itemData = data.getObject("DATA") as ItemData;
        GameObject button = data.getObject("BUTTON") as GameObject;
        GameObject gameObj = button.transform.parent.gameObject;
        int selectCount = (int)data.getObject("SELECT_COUNT");

        AddOrRemoveSelectGemData(itemData.mIndex, 1, false);
        SetSelectForgePoint();
        SetForgePointNum();

        selectCount--;
        button.GetComponent<UIButtonEvent>().mData.set("SELECT_COUNT", selectCount);
        gameObj.GetComponent<UIButtonEvent>().mData.set("SELECT_COUNT", selectCount);
        // e.g. 5 owned with 2 selected becomes 1 selected, and the label shows 4.
        GameCommon.SetUIText(gameObj, "count", (itemData.mNum - selectCount).ToString());
        button.SetActiveBetter(selectCount != 0);
    }
    #endregion
}
